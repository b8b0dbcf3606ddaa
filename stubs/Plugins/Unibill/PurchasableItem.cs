// Stand-in for the billing library's PurchasableItem: written from the game's calls, not from the
// library's source. The store never answers here, so an item has no price: zero, in US dollars.
using System.Globalization;

/// <summary>A product that can be bought, as the store lists it.</summary>
public class PurchasableItem
{
	/// <summary>The product id.</summary>
	public string Id { get; private set; }
	/// <summary>The id on the store; the same as Id here.</summary>
	public string LocalId { get { return Id; } }
	public decimal priceInLocalCurrency { get { return 0m; } }
	public string isoCurrencySymbol { get { return "USD"; } }
	public string localizedPriceString { get { return "$" + priceInLocalCurrency.ToString("0.00", CultureInfo.InvariantCulture); } }

	internal PurchasableItem(string id) { Id = id; }
}
