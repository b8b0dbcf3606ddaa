/*
 * Connects the Unibill store to the game's message bus and to server receipt verification. From
 * start it caches every completed purchase in PlayerPrefs under the user's name. After a
 * successful login it attaches the other purchase handlers, initialises Unibill if needed, and
 * resubmits any cached purchase for verification. Completed purchases go to IAPXtHandler, and the
 * "Network.yiv" reply records the def ID, clears the cache and broadcasts "OnIAP". Failures are
 * mapped to IAPFailureReason and broadcast as "OnIAP" with success false.
 */
using System.Collections.Generic;
using Unibill;

public class IAPManager : SingletonManagerBase<IAPManager>
{
	public const string EXAMPLE_RECEIPT = "EXAMPLE_RECEIPT_PLACEHOLDER";
	public const string ANDROID_EXAMPLE = "{\"json\":\"{\\\"orderId\\\":\\\"ORDER_ID_PLACEHOLDER\\\",\\\"packageName\\\":\\\"com.example.game\\\",\\\"productId\\\":\\\"com.example.game.gems.gems10000\\\",\\\"purchaseTime\\\":1447872644551,\\\"purchaseState\\\":0,\\\"purchaseToken\\\":\\\"PURCHASE_TOKEN_PLACEHOLDER\\\"}\",\"signature\":\"SIGNATURE_PLACEHOLDER\",\"developerPayload\":\"\"}";

	public IAPManager()
	{

	}

	public override void MStart()
	{
		base.MStart();

		MessageDispatcher.AddListener("OnLogin", OnLogin);
		// The cache handler is attached here, before login, whereas OnPurchaseComplete is attached
		// only in OnLogin.
		Unibiller.onPurchaseCompleteEvent += CachePurchaseInfo;
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		// Removing a handler that was never added leaves a delegate unchanged, so these lines also
		// run cleanly when no login ever happened.
		Unibiller.onPurchaseCompleteEvent -= OnPurchaseComplete;
		Unibiller.onPurchaseCompleteEvent -= CachePurchaseInfo;
		Unibiller.onPurchaseFailed -= OnPurchaseFailed;
		Unibiller.onPurchaseRefunded -= OnPurchaseRefunded;
		Unibiller.onPurchaseDeferred -= OnPurchaseDeffered;
		Unibiller.onTransactionsRestored -= OnTransactionsRestored;
		MessageDispatcher.RemoveListener("OnLogin", OnLogin);
		MessageDispatcher.RemoveListener("Network.yiv", OnVerificationComplete);
	}

	public void Purchase(PurchasableItem inItem)
	{
		Unibiller.initiatePurchase(inItem, string.Empty);
	}

	public void RestoreTransactions()
	{
		Unibiller.restoreTransactions();
	}

	private void OnLogin(IMessage inMsg)
	{
		DictionaryMessage response = inMsg as DictionaryMessage;

		// The boxed status must be an int: it is unboxed to int, then cast to the enum.
		LoginStatus status = (LoginStatus)(int)response["status"];

		if (status == LoginStatus.Success)
		{
			// The listener is removed only on success, so failed logins keep waiting for the next
			// "OnLogin".
			MessageDispatcher.RemoveListener("OnLogin", OnLogin);
			MessageDispatcher.AddListener("Network.yiv", OnVerificationComplete);

			// Removing each handler before adding it keeps it attached at most once.
			Unibiller.onPurchaseCompleteEvent -= OnPurchaseComplete;
			Unibiller.onPurchaseFailed -= OnPurchaseFailed;
			Unibiller.onPurchaseRefunded -= OnPurchaseRefunded;
			Unibiller.onPurchaseDeferred -= OnPurchaseDeffered;
			Unibiller.onTransactionsRestored -= OnTransactionsRestored;

			Unibiller.onPurchaseCompleteEvent += OnPurchaseComplete;
			Unibiller.onPurchaseFailed += OnPurchaseFailed;
			Unibiller.onPurchaseRefunded += OnPurchaseRefunded;
			Unibiller.onPurchaseDeferred += OnPurchaseDeffered;
			Unibiller.onTransactionsRestored += OnTransactionsRestored;

			// Initialisation runs only when Unibill is not yet initialised, so a later login skips
			// both calls.
			if (!Unibiller.Initialised)
			{
			    Unibiller.Initialise((List<ProductDefinition>)null);
				Unibiller.clearTransactions();
			}

			//Attempt to flush out our cache of in flight purchases, if there are any.
			//They will actuall be verified on the server.
			string[] lCachedPruchaseInfo = PlayerPrefsX.GetStringArray(UserInfo.Me.UserName);
			// CachePurchaseInfo writes exactly three entries: local ID, price text and currency
			// symbol. Any other length, such as an empty array when nothing is cached, skips the
			// resubmission. decimal.Parse reads the price back with the current culture that
			// ToString used.
			if (lCachedPruchaseInfo.Length == 3)
			{
				IAPXtHandler.RequestReceiptVerification(lCachedPruchaseInfo[0], decimal.Parse(lCachedPruchaseInfo[1]), lCachedPruchaseInfo[2], UnityEngine.PlayerPrefs.GetString(UserInfo.Me.UserName + "receipt"), false);
			}
		}
	}

	/// <summary>
	/// Stores the item under the user name and the receipt under the user name plus "receipt". Save
	/// writes both at once, so a purchase survives until OnVerificationComplete deletes both keys.
	/// </summary>
	private void CachePurchaseInfo(PurchaseEvent inPurchaseEvent)
	{
		PlayerPrefsX.SetStringArray(UserInfo.Me.UserName, new string[] { inPurchaseEvent.PurchasedItem.LocalId, inPurchaseEvent.PurchasedItem.priceInLocalCurrency.ToString(), inPurchaseEvent.PurchasedItem.isoCurrencySymbol});

		UnityEngine.PlayerPrefs.SetString(UserInfo.Me.UserName + "receipt", inPurchaseEvent.Receipt);

		UnityEngine.PlayerPrefs.Save();
	}		

	private void OnPurchaseComplete(PurchaseEvent inPurchaseEvent)
	{
		IAPXtHandler.RequestReceiptVerification(inPurchaseEvent.PurchasedItem.LocalId, inPurchaseEvent.PurchasedItem.priceInLocalCurrency, inPurchaseEvent.PurchasedItem.isoCurrencySymbol, inPurchaseEvent.Receipt, false);
	}		

	private void OnPurchaseFailed(PurchaseFailedEvent inPurchaseFailedEvent)
	{
		// Reasons without a case below keep UNKNOWN.
		IAPFailureReason lReason = IAPFailureReason.UNKNOWN;
		switch(inPurchaseFailedEvent.Reason)
		{
		case PurchaseFailureReason.BillerNotReady:
			{
				lReason = IAPFailureReason.BILLER_NOT_READY;
			}
			break;

		case PurchaseFailureReason.BillingUnavailable:
			{
				lReason = IAPFailureReason.BILLING_UNAVAILABLE;
			}
			break;
		case PurchaseFailureReason.CannotRepurchaseNonConsumable:
			{
				lReason = IAPFailureReason.CANNOT_REPURCHASE_NON_CONSUMABLE;
			}
			break;
		case PurchaseFailureReason.ItemUnavailable:
			{
				lReason = IAPFailureReason.ITEM_UNAVAILABLE;
			}
			break;
		case PurchaseFailureReason.SignatureInvalid:
			{
				lReason = IAPFailureReason.SIGNATURE_INVALID;
			}
			break;
		case PurchaseFailureReason.UserCancelled:
			{
				lReason = IAPFailureReason.USER_CANCELLED;
			}
			break;
		case PurchaseFailureReason.PaymentDeclined:
			{
				lReason = IAPFailureReason.PAYMENT_DECLINED;
			}
			break;
		}
			
		MessageDispatcher.SendDictionaryMessage("OnIAP", "success", false, "productID", inPurchaseFailedEvent.PurchasedItem.Id, "reason", lReason, "message", inPurchaseFailedEvent.Message);
	}

	private void OnPurchaseRefunded(PurchasableItem inPurchasableItem)
	{
		
	}

	private void OnPurchaseDeffered(PurchasableItem inPurchasableItem)
	{

	}

	private void OnTransactionsRestored(bool inSuccess)
	{
	}

	public void OnVerificationComplete(IMessage inMsg)
	{
		DictionaryMessage lDictMsg = inMsg as DictionaryMessage;

		// Each key must hold a value of the cast type, or the unboxing cast throws.
		bool lIsSuccess = (bool)lDictMsg["success"];
		string lProductID = (string)lDictMsg["productID"];
		string lDefId = (string)lDictMsg["defID"];

		if (lIsSuccess)
		{
			UserInfo.Me.PurchasedIAPDefIds.Add(lDefId);
		}

		// Both cached keys are deleted whether verification succeeded or failed. The broadcast
		// always carries SERVER_VERIFICATION as the reason, even with success true.
		UnityEngine.PlayerPrefs.DeleteKey(UserInfo.Me.UserName);
		UnityEngine.PlayerPrefs.DeleteKey(UserInfo.Me.UserName + "receipt");

		MessageDispatcher.SendDictionaryMessage("OnIAP", "success", lIsSuccess, "productID", lProductID, "defID", lDefId, "reason", IAPFailureReason.SERVER_VERIFICATION);
	}
}
