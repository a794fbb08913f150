/*
 * Defines callback signatures for Amazon in-app purchase responses, each taking one response
 * object, plus an interface for reporting success or an error.
 */
using System.Collections.Generic;

namespace com.amazon.device.iap.cpt
{
    public delegate void GetProductDataResponseDelegate(GetProductDataResponse eventName);

    public delegate void GetPurchaseUpdatesResponseDelegate(GetPurchaseUpdatesResponse eventName);

    public delegate void GetUserDataResponseDelegate(GetUserDataResponse eventName);

    public delegate void PurchaseResponseDelegate(PurchaseResponse eventName);

    public interface IDelegator
    {
        void ExecuteSuccess();

        /// <summary>
        /// Success overload that also carries a string-keyed dictionary of values.
        /// </summary>
        void ExecuteSuccess(Dictionary<string, object> objDict);

        void ExecuteError(AmazonException e);
    }
}
