/*
 * Read-only view of a purchase transaction: status, offer, error and attached metric data.
 */
using System.Collections.Generic;

public interface ITransactionInfo
{
	TransactionResult Status { get; }
	IAPOffer Offer { get; }
	string Error { get; }
	Dictionary<string, string> AdditionalMetrics { get; }
	Dictionary<string, object> BackendAdditionalData { get; }
}
