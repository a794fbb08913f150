using SimpleJson;
using UnityEngine;
using LitJson;

[IAPOfferActionNameAttribute("NoAds")]
public class IAPOffer_NoAds : IAPOfferActionEntitlement
{
    #region Implementation of IAPOfferAction

    /// <summary>
    /// The value is ignored and setup always succeeds.
    /// </summary>
    public override bool initialize(string val)
    {
        //no val for "no ads" but if we had data to initialize, we'd do that here
        return true;
    }

    public override void unlock_from_purchase()
    {
        //what do do when "just purchased" goes here
        unlock_internal();
    }

    public override bool unlock_from_update()
    {
        //what do do when "is already purchased" goes here
        unlock_internal();

        // Written after unlock_internal. It is the flag is_entitlement_unlocked reads back.
        // Nothing here turns ads off directly.
        SaveSystem.set_int("ADS_DISABLED_PURCHASED", 1);

        return true;
    }

    protected override bool is_entitlement_unlocked()
    {
        return SaveSystem.get_int("ADS_DISABLED_PURCHASED", 0) != 0;
    }

    public override string get_entitlement_description()
    {
        return "No Ads";
    }

    #endregion

    private void unlock_internal()
    {
        //we could do other things here like send out events to update UI, but this particular one doesn't need it
    }
}
