/*
 * Parses gifts from a flat array of string fields. Create reads the inventory type, picks a
 * subclass for clothing, den items or currency, and calls the virtual Read. Read consumes the
 * shared fields and then any subclass fields, advancing the shared index as it goes, and caches
 * the chart def that matches the item type. CurrencyGiftInfo.CreateLocal builds a gift locally
 * with no field data.
 */
using UnityEngine;

public class GiftInfo
{
	public GiftInfo()
	{
		
	}
	
	/// <summary>
	/// Reads one gift from a flat field array and leaves inStartIndex just past it, so the caller
	/// can read the next gift. A clothing or den item gift uses 1 + 5 + 4 = 10 fields, currency uses 7,
	/// and other types use 6.
	/// </summary>
	public static GiftInfo Create( string[] inData, ref int inStartIndex )
	{
		GiftInfo gift = null;
		// The type field comes first and is consumed here, so Read starts at the item def ID. For
		// example, a currency gift starting at index 0 ends at 7, and a plain gift after it is
		// read from 7 to 13.
		InventoryType invType = (InventoryType)int.Parse( inData[ inStartIndex++ ] );
		
		switch( invType )
		{
			case InventoryType.AvatarAccessory:	gift = new ClothingGiftInfo(); break;
			case InventoryType.DenAccessory:	gift = new DenItemGiftInfo(); break;
			case InventoryType.Currency:		gift = new CurrencyGiftInfo(); break;
			default:							gift = new GiftInfo();  break;
		}
		
		if( gift != null )
		{
			// Must be set before Read, because Read chooses the chart for the def by this type.
			gift.itemInvType = invType;
			gift.Read( inData, ref inStartIndex );
		}
		return gift;
	}
	
	/// <summary>
	/// Reads without setting itemInvType first, so the def lookup uses the type's default value.
	/// </summary>
	public GiftInfo( string[] inData, ref int inStartIndex )
	{
		Read( inData, ref inStartIndex );
	}

	public virtual void Read( string[] inData, ref int inStartIndex )
	{
		// Field order after the type: def ID, gift id, sender type, sender id, item inventory ID.
		// A non-numeric field throws FormatException, and an array that is too short throws
		// IndexOutOfRangeException.
		itemDefId = inData[ inStartIndex++ ];
		id = int.Parse( inData[ inStartIndex++ ] );
		fromType = (GiftFromType)int.Parse( inData[ inStartIndex++ ] );
		fromId = int.Parse( inData[ inStartIndex++ ] );
		itemInvId = int.Parse( inData[ inStartIndex++ ] );
		
		// cache def
		switch( itemInvType )
		{
			case InventoryType.DenAccessory:	itemDef = ChartDataObject<DenAccessoryDef,	DenAccessoryChartData>	.GetDefWithDefID( itemDefId ); break;
			case InventoryType.AvatarAccessory:	itemDef = ChartDataObject<AvatarAccessoryDef,AvatarAccessoryChartData>.GetDefWithDefID( itemDefId ); break;
			case InventoryType.DenRoom:			itemDef = ChartDataObject<DenDef, 			DenChartData>			.GetDefWithDefID( itemDefId ); break;
			case InventoryType.Avatar:			itemDef = ChartDataObject<AvatarDef,		AvatarChartData>		.GetDefWithDefID( itemDefId ); break;
			case InventoryType.EBook:			itemDef = ChartDataObject<EBookDef,			EBookChartData>			.GetDefWithDefID( itemDefId ); break;	
			// Currency and other types have no chart def.
			default:							itemDef = null; break;
		}
	}
	
	
	public InventoryType	itemInvType { get; protected set; }
	public string			itemDefId 	{ get; protected set; }
	
	public int 				id 			{ get; protected set; }
	
	public GiftFromType		fromType 	{ get; protected set; }
	public int	 			fromId 		{ get; protected set; }
	public int	 			itemInvId	{ get; protected set; }
	
	/// <summary>
	/// An inventory ID above zero counts as redeemed; zero or a negative value does not.
	/// </summary>
	public bool				isRedeemed	{ get { return itemInvId > 0; } }

	// invtype specific data
	public string	 		color1DefId	{ get; protected set; }
	public string	 		color2DefId	{ get; protected set; }
	public string	 		color3DefId	{ get; protected set; }
	public string	 		color4DefId	{ get; protected set; }

	// cached def
	public BaseDef 			itemDef		{ get; protected set; }
}
	
//--------------------------------	
// Clothing
//--------------------------------
	
public class ClothingGiftInfo : GiftInfo
{
	public ClothingGiftInfo()
	{
		
	}
	
	/// <summary>
	/// Four color IDs follow the shared fields.
	/// </summary>
	public override void Read (string[] inData, ref int inStartIndex)
	{
		base.Read (inData, ref inStartIndex);
		
		color1DefId = inData[ inStartIndex++ ];
		color2DefId = inData[ inStartIndex++ ];
		color3DefId = inData[ inStartIndex++ ];
		color4DefId = inData[ inStartIndex++ ];
	}
}


//--------------------------------	
// Den Items
//--------------------------------


public class DenItemGiftInfo : GiftInfo
{
	public DenItemGiftInfo()
	{
		
	}
	
	/// <summary>
	/// Reads the same four color fields as clothing.
	/// </summary>
	public override void Read (string[] inData, ref int inStartIndex)
	{
		base.Read (inData, ref inStartIndex);
		
		color1DefId = inData[ inStartIndex++ ];
		color2DefId = inData[ inStartIndex++ ];
		color3DefId = inData[ inStartIndex++ ];
		color4DefId = inData[ inStartIndex++ ];
	}
}
	
//--------------------------------	
// Currency
//--------------------------------


public class CurrencyGiftInfo : GiftInfo
{
	public CurrencyGiftInfo()
	{
		
	}
	
	public int amount { get; protected set; }
	
	
	// local overrrides
	public static CurrencyGiftInfo CreateLocal( int inAmount, GiftFromType inFrom = GiftFromType.Minigame )
	{
		return new CurrencyGiftInfo()
		{
			id = -1,
			fromType = inFrom,
			amount = inAmount,
			itemInvType = InventoryType.Currency,
		};
	}
	
	/// <summary>
	/// The amount is the single field after the shared ones.
	/// </summary>
	public override void Read (string[] inData, ref int inStartIndex)
	{
		base.Read (inData, ref inStartIndex);
		amount = int.Parse( inData[ inStartIndex++ ] );
	}
}
