// Stand-in for the billing library's Unibiller and ProductDefinition: written from the game's calls,
// not from the library's source. There is no store on this machine: initialisation works, items are
// the products the game names, and every purchase fails. Only a test's own call,
// Unibiller.TestCompletePurchase, completes one; nothing in the game calls it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unibill
{
	/// <summary>A product the game configures, by its id.</summary>
	public class ProductDefinition
	{
		public string Id { get; private set; }
		public ProductDefinition(string id) { Id = id; }
	}

	/// <summary>The billing entry point: initialisation, the items, purchases and their events.</summary>
	public static class Unibiller
	{
		static readonly Dictionary<string, PurchasableItem> _items = new Dictionary<string, PurchasableItem>();

		public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
		public static event Action<PurchaseFailedEvent> onPurchaseFailed;
#pragma warning disable CS0067 // never raised: with no store, nothing is refunded or deferred
		public static event Action<PurchasableItem> onPurchaseRefunded;
		public static event Action<PurchasableItem> onPurchaseDeferred;
#pragma warning restore CS0067
		public static event Action<bool> onTransactionsRestored;

		public static bool Initialised { get; private set; }

		/// <summary>Registers the given products; null keeps the items the game asks for by id.</summary>
		public static void Initialise(List<ProductDefinition> products)
		{
			if (products != null)
				foreach (ProductDefinition p in products) GetPurchasableItemById(p.Id);
			Initialised = true;
		}

		/// <summary>The item for a product id, made on first request.</summary>
		public static PurchasableItem GetPurchasableItemById(string id)
		{
			if (!_items.TryGetValue(id, out PurchasableItem item)) _items[id] = item = new PurchasableItem(id);
			return item;
		}

		/// <summary>Nothing to clear: no store, so no transaction is ever pending.</summary>
		public static void clearTransactions() { }

		/// <summary>Fails at once: BillerNotReady before Initialise, BillingUnavailable after.</summary>
		public static void initiatePurchase(PurchasableItem item, string developerPayload)
		{
			PurchaseFailedEvent failed = Initialised
				? new PurchaseFailedEvent(item, PurchaseFailureReason.BillingUnavailable, "No store on this machine: purchases are not taken.")
				: new PurchaseFailedEvent(item, PurchaseFailureReason.BillerNotReady, "Billing is not initialised.");
			UnityEngine.Debug.Log("Unibiller: purchase of " + item.Id + " failed: " + failed.Reason);
			onPurchaseFailed?.Invoke(failed);
		}

		/// <summary>Nothing was ever bought, so nothing comes back; reports success once initialised.</summary>
		public static void restoreTransactions() { onTransactionsRestored?.Invoke(Initialised); }

		/// <summary>For tests only: completes a purchase of the item with the given receipt, as a store would.</summary>
		public static void TestCompletePurchase(PurchasableItem item, string receipt)
		{
			onPurchaseCompleteEvent?.Invoke(new PurchaseEvent(item, receipt));
		}
	}

	/// <summary>A completed purchase: the item and the store's receipt.</summary>
	public class PurchaseEvent
	{
		public PurchasableItem PurchasedItem { get; private set; }
		public string Receipt { get; private set; }
		internal PurchaseEvent(PurchasableItem item, string receipt) { PurchasedItem = item; Receipt = receipt; }
	}

	/// <summary>A failed purchase: the item, why, and a message.</summary>
	public class PurchaseFailedEvent
	{
		public PurchasableItem PurchasedItem { get; private set; }
		public PurchaseFailureReason Reason { get; private set; }
		public string Message { get; private set; }
		internal PurchaseFailedEvent(PurchasableItem item, PurchaseFailureReason reason, string message)
		{
			PurchasedItem = item; Reason = reason; Message = message;
		}
	}

	public enum PurchaseFailureReason
	{
		BillerNotReady,
		BillingUnavailable,
		CannotRepurchaseNonConsumable,
		ItemUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined
	}
}
