// Stand-in for the Amazon IAP v2 plug-in's response and exception types (namespace com.amazon.device.iap.cpt) that
// 001_Assets/src/Scripts/AmazonIAP/AmazonIapDelegates.cs names; nothing reads their members, and the store behind
// IAPManager is Store (Store.cs), so they carry no data.
using System;

namespace com.amazon.device.iap.cpt
{
    public sealed class GetProductDataResponse
    {
    }

    public sealed class GetPurchaseUpdatesResponse
    {
    }

    public sealed class GetUserDataResponse
    {
    }

    public sealed class PurchaseResponse
    {
    }

    public class AmazonException : Exception
    {
    }
}
