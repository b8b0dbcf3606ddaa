/*
 * Describes an item the store sells, with its store status and currency as enums. LoadEntry fills
 * every field from the def's chart columns after the base def has loaded, and LoadDate turns the
 * add and remove date cells into DateTime values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public enum PurchasableDefStatus
{
	None,
	Normal,
	New,
	OnSale,
	Clearance,
	Endangered,
	Dev
}

public enum CurrencyType
{
	Gems,
	Sapphires
}

/// <summary>
/// A def that the store sells: its price, currency, status, calendar or add/remove dates, and
/// whether it can be traded or recycled.
/// </summary>
[Serializable]
public class PurchasableDef : BundledDef
{
	public string localizedNameID;
	public string calendarRef;
	public int storeCost;
	public CurrencyType storeCurrencyType;
	public PurchasableDefStatus storeStatus;
	public int storeRecycleValue;
	public bool isIAP;
	public List<string> iapRefArray = new List<string>();
	public bool useDateAddRemove;
	public DateTime dateAdd;
	public DateTime dateRemove;
	public bool cantTrade;
	public bool cantRecycle;

	/// <summary>
	/// The only trade rule here is the CantTrade column inverted; subclasses may override it.
	/// </summary>
	public virtual bool canTrade { get { return !cantTrade; } }
	public virtual bool canRecycle { get { return !cantRecycle; } }

	public override void LoadEntry()
	{
		base.LoadEntry();
		localizedNameID = LoadString("LocalizedName");
		calendarRef = LoadString("CalendarRef");
		storeCost = LoadInt("StoreCost");
		// The column's integer is cast straight to the enum in declaration order, so 0 gives Gems
		// and 1 gives Sapphires.
		storeCurrencyType = (CurrencyType)LoadInt("StoreCurrencyType");
		storeStatus = (PurchasableDefStatus)LoadInt("StoreStatus");
		storeRecycleValue = LoadInt("StoreRecycleValue");
		isIAP = LoadBool("IsIAP", false);
		iapRefArray = LoadStringList("IAPRefArray");
		useDateAddRemove = LoadBool("UseDateAddRemove", false);
		// An empty or unparsable cell becomes DateTime.MinValue rather than failing the load.
		dateAdd = LoadDate("DateAdd");
		dateRemove = LoadDate("DateRemove");
		cantTrade = LoadBool("CantTrade", false);
		cantRecycle = LoadBool("CantRecycle", false);
	}

	/// <summary>
	/// A date written yyyy-MM-dd; an empty cell gives DateTime.MinValue.
	/// </summary>
	private DateTime LoadDate(string inColumn)
	{
		DateTime date;
		// Surrounding spaces are trimmed first; any cell that is not exactly year-month-day, such
		// as one with a time part, gives MinValue.
		return DateTime.TryParseExact(LoadString(inColumn).Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : DateTime.MinValue;
	}
}
