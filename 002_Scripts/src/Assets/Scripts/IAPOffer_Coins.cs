/*
 * Consumable offer action whose value string is parsed as a coin count and reported by
 * get_num_consumables; it has no unlock logic of its own.
 */
using SimpleJson;
using UnityEngine;
using LitJson;

[IAPOfferActionNameAttribute("Coins")]
public class IAPOffer_Coins : IAPOfferActionConsumable
{
    //----------------------------------
    #region Member Variables
    //----------------------------------

    [SerializeField]
    private int m_num_coins;

    #endregion // Member Variables

    #region Implementation of IAPOfferAction

    public override bool initialize(string val)
    {
        // Example: "500" gives 500 and true; "abc" gives false and leaves the count at 0.
        return int.TryParse(val, out m_num_coins);
    }

    public override void unlock_from_purchase()
    {
        //this is unlocked with the public version of unlock_from_purchase in the parent class IAPOfferActionConsumable
    }

    public override int get_num_consumables()
    {
        return m_num_coins;
    }

    #endregion
}
