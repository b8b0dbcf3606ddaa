using System;
using System.Collections.Generic;

/// <summary>
/// An in-app purchase offer: the billing product it sells, its name, details picture, optional
/// movie, and the bundle packs it grants.
/// </summary>
[Serializable]
public class IAPDef : BaseDef
{
	public string productID;
	public string localizedNameID;
	public string detailsImageRef;
	public string movieRef;
	public List<string> bundlePackRefArray = new List<string>();

	/// <summary>
	/// The billing service's item for productID; null when billing does not know it.
	/// </summary>
	public PurchasableItem purchaseableItem
	{
		get { return Unibill.Unibiller.GetPurchasableItemById(productID); }
	}

	public override void LoadEntry()
	{
		base.LoadEntry();
		productID = LoadString("ProductID");
		localizedNameID = LoadString("LocalizedName");
		detailsImageRef = LoadString("DetailsImageRef");
		movieRef = LoadString("MovieRef");
		bundlePackRefArray = LoadStringList("BundlePackRefArray");
	}
}

/// <summary>
/// The in-app purchase offers.
/// </summary>
public class IAPChartData : ChartDataObject<IAPDef, IAPChartData>
{
}
