/*
 * Contract for storing and validating purchase receipts. create_and_validate_receipt takes the raw
 * receipt with its offer and metrics, and validation results arrive through the validated and
 * invalidated events. Stored receipts are queried by state and deleted by ID.
 */
using System;
using System.Collections.Generic;

public interface IIAPReceiptManager
{
	event Action<IAPReceipt, IAPOffer> on_receipt_validated_event;
	event Action<IAPReceipt> on_receipt_invalidated_event;

	void initialize(bool auto_consume_receipts);
	void uninitialize();
	IEnumerable<IAPReceipt> get_all_pending_receipts();
	IEnumerable<IAPReceipt> get_all_valid_unconsumed_receipts();
	IEnumerable<IAPReceipt> get_all_invalid_unconsumed_receipts();
	void delete_receipt(string receipt_id);
	void delete_receipts(IEnumerable<string> receipt_ids);
	IAPReceipt create_and_validate_receipt(string receipt, string sku, IAPOffer offer, Dictionary<string, string> additional_metrics, Dictionary<string, object> backend_additional_data, IAPReceiptValidator.Platforms platform);
}
