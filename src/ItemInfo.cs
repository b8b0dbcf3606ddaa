/*
 * Plain data holders for catalog and inventory items, layered so that each class adds fields: a
 * def, then an inventory ID, then a price and currency. AvatarAccessoryInfo also records, for each
 * environment, which avatar inventory IDs wear it.
 */
using System;
using System.Collections.Generic;

public class ItemInfo
{
	public BaseDef def;
}

public class InventoryItemInfo : ItemInfo
{
	public int invId;
}

public class PurchasedItemInfo : InventoryItemInfo
{
	public CurrencyType currency;
	public int cost;
}

public class UserVarInfo : ItemInfo
{
	public string value;
	public double timeStamp;
}

public class DenAccessoryInfo : PurchasedItemInfo
{
	public string color1DefID;
	public string color2DefID;
	public string color3DefID;
	public string color4DefID;
}

public class AvatarAccessoryInfo : PurchasedItemInfo
{
	/// <summary>
	/// Only the Land and Ocean keys exist, so any other environment type throws
	/// KeyNotFoundException in the methods below.
	/// </summary>
	private Dictionary<EnvironmentType, HashSet<int>> _avatarsEquippedOnByEnviroType;
	
	public string color1DefID;
	public string color2DefID;
	public string color3DefID;
	public string color4DefID;
	
	public AvatarAccessoryInfo()
	{
		_avatarsEquippedOnByEnviroType = new Dictionary<EnvironmentType, HashSet<int>>();
		_avatarsEquippedOnByEnviroType.Add(EnvironmentType.Land, new HashSet<int>());
		_avatarsEquippedOnByEnviroType.Add(EnvironmentType.Ocean, new HashSet<int>());
	}
	
	/// <summary>
	/// Adding an avatar twice, or removing one that is not present, changes nothing.
	/// </summary>
	public void SetEquipped(int inAvatarInvId, EnvironmentType inEnvType, bool inSet)
	{
		if (inSet)
		{
			_avatarsEquippedOnByEnviroType[inEnvType].Add(inAvatarInvId);
		}
		else
		{
			_avatarsEquippedOnByEnviroType[inEnvType].Remove(inAvatarInvId);
		}
	}
	
	public bool IsEquipped(int inAvatarInvId, EnvironmentType inEnvType)
	{
		return _avatarsEquippedOnByEnviroType[inEnvType].Contains(inAvatarInvId);
	}
	
	/// <summary>
	/// Stores the given sets themselves, so later changes the caller makes to them show up here; a
	/// null set makes later calls for that environment throw.
	/// </summary>
	public void SetEquippedOnSets(HashSet<int> inLandAvatarsEquippedOn, HashSet<int> inOceanAvatarsEquippedOn)
	{
		_avatarsEquippedOnByEnviroType[EnvironmentType.Land] = inLandAvatarsEquippedOn;
		_avatarsEquippedOnByEnviroType[EnvironmentType.Ocean] = inOceanAvatarsEquippedOn;
	}
}

public class EyeAndPatternItemInfo : PurchasedItemInfo
{
}

public class DenRoomItemInfo : PurchasedItemInfo
{
}

public class AvatarItemInfo : PurchasedItemInfo
{
}

public class AchievementInfo : ItemInfo
{
	public int progress;
}
