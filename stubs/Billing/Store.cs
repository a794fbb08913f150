// Stand-in for the device's app store billing service behind IAPManager (Google Play Billing / Amazon Appstore IAP):
// it answers unpaid. Every purchase fails as cancelled (not paid) and nothing is owned. Only a test's own call to
// Store.pay_next_purchase() makes the one next purchase go through as paid; that product is then owned until consumed.
using System;
using System.Collections.Generic;

public static class Store
{
    public const string PURCHASE_NOT_PAID = "Purchase cancelled: not paid";
    public const string ALREADY_OWNED = "Item already owned";

    private static bool s_pay_next_purchase;
    private static readonly List<string> s_owned_products = new List<string>();

    // Test hook: the next purchase, and only that one, is paid.
    public static void pay_next_purchase()
    {
        s_pay_next_purchase = true;
    }

    // Answers at once: on_result(paid, error).
    public static void purchase(string product_id, Action<bool, string> on_result)
    {
        if (s_owned_products.Contains(product_id))
        {
            Console.WriteLine("[Store] purchase " + product_id + ": " + ALREADY_OWNED);
            on_result(false, ALREADY_OWNED);
            return;
        }

        if (!s_pay_next_purchase)
        {
            Console.WriteLine("[Store] purchase " + product_id + ": " + PURCHASE_NOT_PAID);
            on_result(false, PURCHASE_NOT_PAID);
            return;
        }

        s_pay_next_purchase = false;
        s_owned_products.Add(product_id);
        Console.WriteLine("[Store] purchase " + product_id + ": paid");
        on_result(true, string.Empty);
    }

    // The products bought and not consumed (what a restore of purchases returns).
    public static List<string> get_owned_products()
    {
        return new List<string>(s_owned_products);
    }

    // A consumable is consumed once delivered, so that it can be bought again.
    public static bool consume(string product_id)
    {
        return s_owned_products.Remove(product_id);
    }
}
