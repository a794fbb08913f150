/*
 * Builds the offers from the fixed table into m_offers, restores the entitlements the store
 * reports as owned, and runs at most one store purchase at a time. initialize must run first:
 * until it ends, ReadyForPurchases is false and make_purchase refuses every offer. make_purchase
 * hands its Transaction back at once and either finishes it on the spot, when a check refuses it,
 * or finishes it in the callback of Store.purchase. finish_purchase is the single place where
 * actions unlock, the status and error are set, the metric is tracked and the success or failure
 * event is raised.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In-app purchases: builds the offers from the offer list, restores on start the entitlements the store says are
/// owned, and buys an offer through the store; a paid purchase runs the offer's actions, then
/// on_purchase_successful_event; any other outcome raises on_purchase_failed_event with the reason.
/// </summary>
public class IAPManager : Singleton<IAPManager>
{
    // The offer list: offer name (also the store's product id), price, action name, action value.
    // Rows with the same offer name add their actions to that one offer.
    private static readonly string[,] OFFER_LIST =
    {
        { "25_grabs",   "$0.99", "Grabs",   "25" },
        { "75_grabs",   "$1.99", "Grabs",   "75" },
        { "200_grabs",  "$4.99", "Grabs",   "200" },
        { "500_coins",  "$0.99", "Coins",   "500" },
        { "1200_coins", "$1.99", "Coins",   "1200" },
        { "3500_coins", "$4.99", "Coins",   "3500" },
        { "remove_ads", "$2.99", "NoAds",   "" },
        { "space",      "$1.99", "Machine", "Space" },
    };

    /// <summary>
    /// The object make_purchase returns to its caller; finish_purchase sets its Status and Error in
    /// place, so a caller holding it sees the outcome once that runs.
    /// </summary>
    private class Transaction : ITransactionInfo
    {
        public TransactionResult Status { get; set; }
        public IAPOffer Offer { get; set; }
        public string Error { get; set; }
        public Dictionary<string, string> AdditionalMetrics { get; set; }
        public Dictionary<string, object> BackendAdditionalData { get; set; }
    }

    public static event Action on_initialized_event;
    public static event Action<IAPOffer> on_purchase_successful_event;
    public static event Action<string> on_purchase_failed_event;

    private readonly Dictionary<string, IAPOffer> m_offers = new Dictionary<string, IAPOffer>();
    /// <summary>
    /// Non-null only while Store.purchase has not called back; while it is set, every other
    /// make_purchase fails at once.
    /// </summary>
    private Transaction m_ongoing_transaction;

    public bool ReadyForPurchases { get; private set; }

    /// <summary>
    /// Builds the offers and restores owned entitlements; once ready, a later call does nothing unless reinitialize.
    /// </summary>
    public void initialize(bool reinitialize)
    {
        if (ReadyForPurchases && !reinitialize)
        {
            return;
        }

        // The offers are cleared before being rebuilt, so a reinitialize does not add each row's
        // action to the old offers a second time.
        ReadyForPurchases = false;
        m_offers.Clear();

        // Each row either makes a new offer or adds its action to the offer of the same name,
        // which keeps the price of its first row; the table here has eight distinct names, so
        // eight offers with one action each.
        for (int row = 0; row < OFFER_LIST.GetLength(0); ++row)
        {
            string offer_name = OFFER_LIST[row, 0];

            IAPOffer offer;
            if (!m_offers.TryGetValue(offer_name, out offer))
            {
                offer = new IAPOffer(offer_name, OFFER_LIST[row, 1]);
                m_offers[offer_name] = offer;
            }

            // create logs an error and returns null for an unknown action name or a value its
            // class rejects; the offer is then kept, only without that row's action.
            IAPOfferAction action = IAPOfferAction.create(OFFER_LIST[row, 2], OFFER_LIST[row, 3]);
            if (action != null)
            {
                offer.add_action(action);
            }
        }

        // Runs after every offer exists, since it looks up the owned product ids in m_offers; ids
        // with no offer are skipped.
        restore_entitlements();

        ReadyForPurchases = true;

        if (on_initialized_event != null)
        {
            on_initialized_event();
        }
    }

    public IAPOffer get_offer_by_name(string offer_name)
    {
        IAPOffer offer;
        // The null test comes first because Dictionary.TryGetValue throws on a null key.
        if (offer_name == null || !m_offers.TryGetValue(offer_name, out offer))
        {
            return null;
        }

        return offer;
    }

    public ITransactionInfo make_purchase(IAPOffer offer, Dictionary<string, string> extra_metrics, Dictionary<string, object> backend_additional_data)
    {
        // The transaction is built before any check, so even a refusal is reported through it, the
        // metric and the failure event; null metric dictionaries become empty ones because
        // finish_purchase copies AdditionalMetrics.
        var transaction = new Transaction
        {
            Status = TransactionResult.Ongoing,
            Offer = offer,
            Error = string.Empty,
            AdditionalMetrics = extra_metrics ?? new Dictionary<string, string>(),
            BackendAdditionalData = backend_additional_data ?? new Dictionary<string, object>(),
        };

        if (!ReadyForPurchases)
        {
            finish_purchase(transaction, false, "IAP is not initialized");
        }
        else if (m_ongoing_transaction != null)
        {
            finish_purchase(transaction, false, "Another purchase is in progress");
        }
        else if (!can_purchase(offer))
        {
            finish_purchase(transaction, false, "Already owned: " + offer.Name);
        }
        else
        {
            // Set before calling the store so that a second purchase fails while this one waits;
            // the callback clears it before finish_purchase, so a handler of the purchase events
            // can start a new purchase.
            m_ongoing_transaction = transaction;
            Store.purchase(offer.Name, (bool paid, string error) =>
            {
                m_ongoing_transaction = null;
                finish_purchase(transaction, paid, error);
            });
        }

        return transaction;
    }

    /// <summary>
    /// Only an entitlement that is already unlocked blocks the offer; consumable actions never do,
    /// so an offer that mixes both is refused once its entitlement is owned.
    /// </summary>
    private static bool can_purchase(IAPOffer offer)
    {
        foreach (IAPOfferAction action in offer.OfferActions)
        {
            var entitlement = action as IAPOfferActionEntitlement;
            if (entitlement != null && !entitlement.can_purchase())
            {
                return false;
            }
        }

        return true;
    }

    private void finish_purchase(Transaction transaction, bool paid, string error)
    {
        IAPOffer offer = transaction.Offer;

        // Consumable actions use the overload that takes the offer, which consumes the purchase at
        // the store before unlocking; every other action unlocks directly.
        if (paid)
        {
            foreach (IAPOfferAction action in offer.OfferActions)
            {
                var consumable = action as IAPOfferActionConsumable;
                if (consumable != null)
                {
                    consumable.unlock_from_purchase(offer);
                }
                else
                {
                    action.unlock_from_purchase();
                }
            }

            transaction.Status = TransactionResult.Successful;
        }
        else
        {
            transaction.Status = TransactionResult.Failed;
            transaction.Error = error;
        }

        // The caller's metrics are copied into a new dictionary, so the added keys leave the
        // caller's dictionary unchanged; Offer, Price and Status overwrite any caller keys of the
        // same names.
        var data = new Dictionary<string, string>(transaction.AdditionalMetrics);
        data["Offer"] = offer.Name;
        data["Price"] = offer.Price;
        data["Status"] = transaction.Status.ToString();
        if (!paid)
        {
            data["Error"] = error;
        }
        Metrics.track_event(new MetricEventData("Purchase", "IAP", data), MetricsLevel.High);

        if (paid)
        {
            if (on_purchase_successful_event != null)
            {
                on_purchase_successful_event(offer);
            }
        }
        else
        {
            Debug.Log("IAPManager: purchase of " + offer.Name + " failed: " + error);

            if (on_purchase_failed_event != null)
            {
                on_purchase_failed_event(error);
            }
        }
    }

    private void restore_entitlements()
    {
        foreach (string product_id in Store.get_owned_products())
        {
            IAPOffer offer = get_offer_by_name(product_id);
            if (offer == null)
            {
                continue;
            }

            foreach (IAPOfferAction action in offer.OfferActions)
            {
                var entitlement = action as IAPOfferActionEntitlement;
                if (entitlement != null)
                {
                    entitlement.unlock_from_update();
                }
            }
        }
    }
}
