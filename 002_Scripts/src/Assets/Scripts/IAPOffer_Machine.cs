using SimpleJson;
using UnityEngine;
using LitJson;

[IAPOfferActionNameAttribute("Machine")]
public class IAPOffer_Machine : IAPOfferActionEntitlement
{
    //----------------------------------
    #region Member Variables
    //----------------------------------
    [SerializeField]
    private string m_machine_name = string.Empty;
    #endregion // Member Variables

    #region Implementation of IAPOfferAction

    public override bool initialize(string val)
    {
        // Accepts any string, empty included, so setup never fails.
        m_machine_name = val;
        return true;
    }

    /// <summary>
    /// Does not set the save flag; only unlock_from_update writes it.
    /// </summary>
    public override void unlock_from_purchase()
    {
        //what do do when "just purchased" goes here
        unlock_internal();
    }

    public override bool unlock_from_update()
    {
        // The key is fixed, so every Machine offer writes and reads this same flag whatever name
        // it was given.
        SaveSystem.set_int("machine_two_unlocked", 1);

        //what do do when "is already purchased" goes here
        unlock_internal();

        return true;
    }

    protected override bool is_entitlement_unlocked()
    {
        return SaveSystem.get_int("machine_two_unlocked", 0) != 0;
    }

    public override string get_entitlement_description()
    {
        return m_machine_name;
    }

    #endregion

    private void unlock_internal()
    {
        //we could do other things here like send out events to update UI, but this particular one doesn't need it
    }
}
