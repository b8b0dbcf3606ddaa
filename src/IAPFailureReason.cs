/// <summary>
/// Why an in-app purchase failed: the billing service's reasons, or the server's rejection of the
/// receipt (SERVER_VERIFICATION, also sent with a verification that passed).
/// </summary>
public enum IAPFailureReason
{
	UNKNOWN,
	BILLER_NOT_READY,
	BILLING_UNAVAILABLE,
	CANNOT_REPURCHASE_NON_CONSUMABLE,
	ITEM_UNAVAILABLE,
	SIGNATURE_INVALID,
	USER_CANCELLED,
	PAYMENT_DECLINED,
	SERVER_VERIFICATION
}
