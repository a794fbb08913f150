using System.Collections.Generic;

/// <summary>
/// An offer of the store: its name (also the store's product id), its price and its actions.
/// consumable_info maps each consumable action's name to the amount it gives; entitlement_info maps each
/// entitlement action's name to what it unlocks (e.g. "Machine" -> ["Space"]).
/// </summary>
public class IAPOffer
{
    private readonly List<IAPOfferAction> m_offer_actions = new List<IAPOfferAction>();
    private readonly Dictionary<string, int> m_consumable_info = new Dictionary<string, int>();
    private readonly Dictionary<string, List<string>> m_entitlement_info = new Dictionary<string, List<string>>();

    public string Name { get; private set; }

    public string Price { get; private set; }

    public IEnumerable<IAPOfferAction> OfferActions
    {
        get { return m_offer_actions; }
    }

    public Dictionary<string, int> consumable_info
    {
        get { return m_consumable_info; }
    }

    public Dictionary<string, List<string>> entitlement_info
    {
        get { return m_entitlement_info; }
    }

    public IAPOffer(string name, string price)
    {
        Name = name;
        Price = price;
    }

    public void add_action(IAPOfferAction action)
    {
        m_offer_actions.Add(action);

        var consumable = action as IAPOfferActionConsumable;
        if (consumable != null)
        {
            int amount;
            m_consumable_info.TryGetValue(action.Name, out amount);
            m_consumable_info[action.Name] = amount + consumable.get_num_consumables();
        }

        var entitlement = action as IAPOfferActionEntitlement;
        if (entitlement != null)
        {
            List<string> unlocks;
            if (!m_entitlement_info.TryGetValue(action.Name, out unlocks))
            {
                unlocks = new List<string>();
                m_entitlement_info[action.Name] = unlocks;
            }

            unlocks.Add(entitlement.get_entitlement_description());
        }
    }

    public bool has_entitlements()
    {
        return m_entitlement_info.Count > 0;
    }

    public ITransactionInfo purchase(Dictionary<string, string> extra_metrics = null, Dictionary<string, object> backend_additional_data = null)
    {
        return IAPManager.Instance.make_purchase(this, extra_metrics, backend_additional_data);
    }
}
