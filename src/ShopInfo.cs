/// <summary>
/// Describes one item offered in a trade, built directly or from a purchased inventory item.
/// </summary>
public class TradeItem
{
	public TradeItemType type;
	public string defId;
	public int invId;
	public string color1DefID;
	public string color2DefID;
	public string color3DefID;
	public string color4DefID;

	public TradeItem()
	{
	}

	public TradeItem(TradeItemType inType, string inDefID, int inInvId, string inColor1DefID, string inColor2DefID, string inColor3DefID, string inColor4DefID)
	{
		type = inType;
		defId = inDefID;
		invId = inInvId;
		color1DefID = inColor1DefID;
		color2DefID = inColor2DefID;
		color3DefID = inColor3DefID;
		color4DefID = inColor4DefID;
	}

	/// <summary>
	/// Requires inInfo.def to be set. Only avatar and den accessories get a type and colors; any
	/// other item keeps the default TradeItemType and null colors.
	/// </summary>
	public static TradeItem CreateFromInfo(PurchasedItemInfo inInfo)
	{
		TradeItem item = new TradeItem();
		item.defId = inInfo.def.defID;
		item.invId = inInfo.invId;
		// Neither accessory class derives from the other, so the order of these checks does not
		// change the result.
		AvatarAccessoryInfo avatarAccInfo = inInfo as AvatarAccessoryInfo;
		if (avatarAccInfo != null)
		{
			item.type = TradeItemType.AvatarAccessory;
			item.color1DefID = avatarAccInfo.color1DefID;
			item.color2DefID = avatarAccInfo.color2DefID;
			item.color3DefID = avatarAccInfo.color3DefID;
			item.color4DefID = avatarAccInfo.color4DefID;
		}
		else
		{
			DenAccessoryInfo denAccInfo = inInfo as DenAccessoryInfo;
			if (denAccInfo != null)
			{
				item.type = TradeItemType.DenAccessory;
				item.color1DefID = denAccInfo.color1DefID;
				item.color2DefID = denAccInfo.color2DefID;
				item.color3DefID = denAccInfo.color3DefID;
				item.color4DefID = denAccInfo.color4DefID;
			}
		}
		return item;
	}
}

/// <summary>
/// Unlike the string def IDs used elsewhere, this one is an int.
/// </summary>
public class ShopItem
{
	public int defId;
}
