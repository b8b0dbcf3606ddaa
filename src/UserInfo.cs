using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The state of a player's user name, as the server numbers it. Names that are not yet approved
/// show a placeholder instead of the name.
/// </summary>
public enum UserNameStatus
{
	NewJammer = 0,
	DiscoveringJamaa,
	Moderated
}

/// <summary>
/// The kind of a player's account, as the server numbers it.
/// </summary>
public enum AccountType
{
	NonMember = 0
}

/// <summary>
/// A player known to the client; Me is the one playing on this device.
/// </summary>
/// <remarks>
/// Every player the client hears of is kept by user name. Me holds the account of the player on
/// this device and, once logged in, is also the entry kept under its own user name, so Me.User is
/// Me then (and null before).
/// </remarks>
public partial class UserInfo
{
	private static UserInfo _me = new UserInfo();

	public static UserInfo Me
	{
		get { return _me; }
	}

	public LanguageId AccountLanguageId;

	private static readonly Dictionary<string, UserInfo> _usersByName = new Dictionary<string, UserInfo>(StringComparer.OrdinalIgnoreCase);

	#region Users

	/// <summary>
	/// The user kept under inUserName, made and kept first if there is none. An existing user is
	/// returned as it is.
	/// </summary>
	public static UserInfo Create(string inUserName, UserNameStatus inUserNameStatus, int inSfsUserId = -1)
	{
		UserInfo user = GetByUserName(inUserName);
		if (user == null)
		{
			user = new UserInfo();
			user.UserName = inUserName;
			user.userNameStatus = inUserNameStatus;
			user.sfsUserId = inSfsUserId;
			_usersByName[inUserName] = user;
		}
		return user;
	}

	public static UserInfo GetByUserName(string inUserName)
	{
		UserInfo user;
		if (inUserName != null && _usersByName.TryGetValue(inUserName, out user))
		{
			return user;
		}
		return null;
	}

	public static UserInfo GetBySfsUserId(int inSfsUserId)
	{
		foreach (UserInfo user in _usersByName.Values)
		{
			if (user.sfsUserId == inSfsUserId)
			{
				return user;
			}
		}
		return null;
	}

	/// <summary>
	/// Forgets every user, Me included: Me starts over empty.
	/// </summary>
	public static void Clear()
	{
		_usersByName.Clear();
		_me = new UserInfo();
	}

	/// <summary>
	/// This player's entry in the users kept by name; null while the name is unknown.
	/// </summary>
	public UserInfo User
	{
		get { return GetByUserName(UserName); }
	}

	public string UserName { get; private set; }

	public int sfsUserId = -1;
	public UserNameStatus userNameStatus;
	public AccountType accountType;
	public bool isGuide;
	public int nameBarData;

	/// <summary>
	/// The name to use for the player. inForDisplay gives the placeholder text in place of a name
	/// that is not yet approved, as everyone else sees it.
	/// </summary>
	public string GetUserName(bool inForDisplay = false)
	{
		if (inForDisplay)
		{
			if (userNameStatus == UserNameStatus.DiscoveringJamaa)
			{
				return LocalizationChartData.GetString("20970");
			}
			if (userNameStatus == UserNameStatus.NewJammer)
			{
				return LocalizationChartData.GetString("2525");
			}
		}
		return UserName;
	}

	#endregion

	#region Avatars

	public List<AvatarInfo> AvatarList = new List<AvatarInfo>();

	private AvatarInfo _currentAvInfo;

	/// <summary>
	/// The avatar the player is using: the one set last, else the one with AvatarInvId, else the
	/// first of AvatarList.
	/// </summary>
	public AvatarInfo CurrentAvInfo
	{
		get
		{
			if (_currentAvInfo != null)
			{
				return _currentAvInfo;
			}
			AvatarInfo avInfo = GetAvatarByInvId(AvatarInvId);
			if (avInfo == null && AvatarList.Count > 0)
			{
				avInfo = AvatarList[0];
			}
			return avInfo;
		}
		set { _currentAvInfo = value; }
	}

	/// <summary>
	/// The actor built for CurrentAvInfo, while one exists.
	/// </summary>
	public ActorBase CurrentAvatar;

	public void AddAvatar(AvatarInfo inAvInfo)
	{
		if (!AvatarList.Contains(inAvInfo))
		{
			AvatarList.Add(inAvInfo);
		}
	}

	public void RemoveAvatar(int inInvId)
	{
		AvatarInfo avInfo = GetAvatarByInvId(inInvId);
		if (avInfo != null)
		{
			AvatarList.Remove(avInfo);
			if (_currentAvInfo == avInfo)
			{
				_currentAvInfo = null;
			}
		}
	}

	public AvatarInfo GetAvatarByInvId(int inInvId)
	{
		for (int i = 0; i < AvatarList.Count; i++)
		{
			if (AvatarList[i].invId == inInvId)
			{
				return AvatarList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Puts the avatar first in AvatarList and makes it the current one.
	/// </summary>
	public void MoveAvatarToFront(AvatarInfo inAvInfo)
	{
		AvatarList.Remove(inAvInfo);
		AvatarList.Insert(0, inAvInfo);
		CurrentAvInfo = inAvInfo;
		AvatarInvId = inAvInfo.invId;
	}

	public bool HasAvatarOfAnyType(IEnumerable<string> inAvatarDefIDs)
	{
		foreach (string defID in inAvatarDefIDs)
		{
			for (int i = 0; i < AvatarList.Count; i++)
			{
				if (AvatarList[i].defID == defID)
				{
					return true;
				}
			}
		}
		return false;
	}

	#endregion

	#region Pets

	private readonly List<PetInfo> _pets = new List<PetInfo>();
	private bool _testPetsCreated;

	/// <summary>
	/// Keeps the pet, in place of any kept pet with the same inventory id.
	/// </summary>
	public void AddPet(PetInfo inPetInfo)
	{
		PetInfo old = GetPetWithInvId(inPetInfo.invId);
		if (old != null)
		{
			_pets.Remove(old);
		}
		_pets.Add(inPetInfo);
	}

	public PetInfo GetPetWithInvId(int inInvId)
	{
		for (int i = 0; i < _pets.Count; i++)
		{
			if (_pets[i].invId == inInvId)
			{
				return _pets[i];
			}
		}
		return null;
	}

	/// <summary>
	/// In fake server mode a user without pets gets one random pet to try, once, as the current
	/// avatar's pet; nothing happens when the chart holds no pet.
	/// </summary>
	public void CreateTestPetsIfNeeded()
	{
		if (_testPetsCreated || !NetworkManager.IsFakeServerMode || _pets.Count > 0)
		{
			return;
		}
		_testPetsCreated = true;
		if (ChartDataObject<AvatarDef, AvatarChartData>.instance.AvailablePetDefs.Count > 0)
		{
			PetInfo pet = PetInfo.CreateRandom();
			AddPet(pet);
			CurrentAvInfo.SetCurrentPetWithID(pet.invId);
		}
	}

	#endregion

	#region Inventory

	public List<AvatarAccessoryInfo> avatarAccessories = new List<AvatarAccessoryInfo>();
	public List<DenAccessoryInfo> denAccessories = new List<DenAccessoryInfo>();
	public List<DenRoomItemInfo> denRooms = new List<DenRoomItemInfo>();

	public int MaxAvatars;
	public int MaxDenRooms;
	public int MaxDenItems;
	public int MaxClothingItems;

	public AvatarAccessoryInfo GetAvatarAccessoryByInvId(int inInvId)
	{
		return avatarAccessories.Find(item => item.invId == inInvId);
	}

	public DenAccessoryInfo GetDenAccessoryByInvId(int inInvId)
	{
		return denAccessories.Find(item => item.invId == inInvId);
	}

	/// <summary>
	/// Whether one more item of the def's kind fits under its limit; kinds without a limit (or no
	/// def, as for currency) always fit.
	/// </summary>
	public bool CanFitInInventory(PurchasableDef inDef)
	{
		if (inDef is AvatarAccessoryDef)
		{
			return avatarAccessories.Count < MaxClothingItems;
		}
		if (inDef is DenAccessoryDef)
		{
			return denAccessories.Count < MaxDenItems;
		}
		if (inDef is DenDef)
		{
			return denRooms.Count < MaxDenRooms;
		}
		if (inDef is AvatarDef)
		{
			return AvatarList.Count < MaxAvatars;
		}
		return true;
	}

	/// <summary>
	/// Adds a bought clothing item, den item or den with the server's inventory id, coloured with
	/// the def's colour set at inColorIndex (the first set when out of range), and tells the
	/// listeners ("OnInventoryUpdate"). Other defs add nothing and give null.
	/// </summary>
	public PurchasedItemInfo AddItemToInventory(PurchasableDef inDef, int inColorIndex, int inInvId)
	{
		AvatarAccessoryDef accDef = inDef as AvatarAccessoryDef;
		if (accDef != null)
		{
			AvatarAccessoryInfo info = new AvatarAccessoryInfo();
			List<string> colors = GetColorSet(accDef.colorDefIDs, inColorIndex);
			info.color1DefID = GetColor(colors, 0);
			info.color2DefID = GetColor(colors, 1);
			info.color3DefID = GetColor(colors, 2);
			info.color4DefID = GetColor(colors, 3);
			avatarAccessories.Add(info);
			return SetBought(info, inDef, inInvId);
		}
		DenAccessoryDef denAccDef = inDef as DenAccessoryDef;
		if (denAccDef != null)
		{
			DenAccessoryInfo info = new DenAccessoryInfo();
			List<string> colors = GetColorSet(denAccDef.colorDefIDs, inColorIndex);
			info.color1DefID = GetColor(colors, 0);
			info.color2DefID = GetColor(colors, 1);
			info.color3DefID = GetColor(colors, 2);
			info.color4DefID = GetColor(colors, 3);
			denAccessories.Add(info);
			return SetBought(info, inDef, inInvId);
		}
		if (inDef is DenDef)
		{
			DenRoomItemInfo info = new DenRoomItemInfo();
			denRooms.Add(info);
			return SetBought(info, inDef, inInvId);
		}
		return null;
	}

	private static PurchasedItemInfo SetBought(PurchasedItemInfo inInfo, PurchasableDef inDef, int inInvId)
	{
		inInfo.def = inDef;
		inInfo.invId = inInvId;
		inInfo.currency = inDef.storeCurrencyType;
		inInfo.cost = inDef.storeCost;
		MessageDispatcher.SendMessage("OnInventoryUpdate");
		return inInfo;
	}

	private static List<string> GetColorSet(List<List<string>> inColorSets, int inIndex)
	{
		if (inColorSets.Count == 0)
		{
			return new List<string>();
		}
		return inColorSets[(inIndex >= 0 && inIndex < inColorSets.Count) ? inIndex : 0];
	}

	/// <summary>
	/// A missing colour is "0", so the item still saves as numbers.
	/// </summary>
	private static string GetColor(List<string> inColors, int inIndex)
	{
		return inIndex < inColors.Count ? inColors[inIndex] : "0";
	}

	public void RemoveAvatarAccessoryFromInventory(int inInvId)
	{
		avatarAccessories.RemoveAll(item => item.invId == inInvId);
	}

	public void RemoveDenAccessoryFromInventory(int inInvId)
	{
		denAccessories.RemoveAll(item => item.invId == inInvId);
	}

	public void RemoveDenRoomFromInventory(int inInvId)
	{
		denRooms.RemoveAll(item => item.invId == inInvId);
	}

	#endregion

	#region Account

	public int DbUserId;
	public bool IsGuest;
	/// <summary>
	/// The account has no avatar yet, so login goes on to avatar creation.
	/// </summary>
	public bool NeedsFastPass;
	public string ParentEmail;
	/// <summary>
	/// Days until the account expires, from the web login; negative once expired, 0 when unknown.
	/// </summary>
	public int AccountExpirationDaysLeft;
	public int NumLogins;
	public int NumUnreadJags;
	public int Shard;
	/// <summary>
	/// The inventory id of the avatar the server has the player in.
	/// </summary>
	public int AvatarInvId;
	public int ActiveDenRoomInvId;
	public bool IsMyDenPrivate;
	public bool IsTradeAndGiftingSuspended;
	public bool CanTypeChat;

	public int Gems;
	public int Sapphires;

	public List<string> UnlockedAvatarDefIds = new List<string>();
	public List<string> UnlockedDenRoomDefIds = new List<string>();
	public List<string> PurchasedIAPDefIds = new List<string>();
	private List<string> _redeemedDailyGiftDefIds = new List<string>();

	/// <summary>
	/// The gifts waiting for the player, by gift id.
	/// </summary>
	public Dictionary<int, GiftInfo> gifts = new Dictionary<int, GiftInfo>();

	public void UpdateCurrency(int inBalance, CurrencyType inType)
	{
		if (inType == CurrencyType.Sapphires)
		{
			Sapphires = inBalance;
		}
		else
		{
			Gems = inBalance;
		}
	}

	public bool CanAfford(PurchasableDef inDef)
	{
		int balance = (inDef.storeCurrencyType == CurrencyType.Sapphires) ? Sapphires : Gems;
		return balance >= inDef.storeCost;
	}

	public bool HasRedeemedDailyGift(DailyGiftDef inDef)
	{
		return _redeemedDailyGiftDefIds.Contains(inDef.defID);
	}

	/// <summary>
	/// Takes the account from the game server's login parameters and keeps Me under its user name.
	/// Keys (a missing one leaves its default): userName, sfsUserId, dbUserId, isGuest,
	/// needsFastPass, accountType, userNameStatus, accountLanguageId, gems, sapphires, numLogins,
	/// numUnreadJags, shard, avatarInvId, activeDenRoomInvId, denPrivate, tradeAndGiftingSuspended,
	/// canTypeChat, maxAvatars, maxDenRooms, maxDenItems, maxClothingItems (numbers or bools);
	/// userVars (an object of user var def id to value); unlockedAvatarDefIds,
	/// unlockedDenRoomDefIds, purchasedIAPDefIds, redeemedDailyGiftDefIds (arrays of def ids);
	/// gifts (an array of strings: the gifts' fields one gift after another, as GiftInfo.Create
	/// reads them).
	/// </summary>
	public void Load(JsonData inParams)
	{
		UserName = ReadString(inParams, "userName", UserName);
		sfsUserId = ReadInt(inParams, "sfsUserId", sfsUserId);
		DbUserId = ReadInt(inParams, "dbUserId", DbUserId);
		IsGuest = ReadBool(inParams, "isGuest", IsGuest);
		NeedsFastPass = ReadBool(inParams, "needsFastPass", NeedsFastPass);
		accountType = (AccountType)ReadInt(inParams, "accountType", (int)accountType);
		userNameStatus = (UserNameStatus)ReadInt(inParams, "userNameStatus", (int)userNameStatus);
		AccountLanguageId = (LanguageId)ReadInt(inParams, "accountLanguageId", (int)AccountLanguageId);
		Gems = ReadInt(inParams, "gems", Gems);
		Sapphires = ReadInt(inParams, "sapphires", Sapphires);
		NumLogins = ReadInt(inParams, "numLogins", NumLogins);
		NumUnreadJags = ReadInt(inParams, "numUnreadJags", NumUnreadJags);
		Shard = ReadInt(inParams, "shard", Shard);
		AvatarInvId = ReadInt(inParams, "avatarInvId", AvatarInvId);
		ActiveDenRoomInvId = ReadInt(inParams, "activeDenRoomInvId", ActiveDenRoomInvId);
		IsMyDenPrivate = ReadBool(inParams, "denPrivate", IsMyDenPrivate);
		IsTradeAndGiftingSuspended = ReadBool(inParams, "tradeAndGiftingSuspended", IsTradeAndGiftingSuspended);
		CanTypeChat = ReadBool(inParams, "canTypeChat", CanTypeChat);
		MaxAvatars = ReadInt(inParams, "maxAvatars", MaxAvatars);
		MaxDenRooms = ReadInt(inParams, "maxDenRooms", MaxDenRooms);
		MaxDenItems = ReadInt(inParams, "maxDenItems", MaxDenItems);
		MaxClothingItems = ReadInt(inParams, "maxClothingItems", MaxClothingItems);

		if (inParams.Contains("userVars"))
		{
			JsonData vars = inParams["userVars"];
			foreach (string defID in vars.Keys)
			{
				_userVars[defID] = (int)vars[defID];
			}
		}
		UnlockedAvatarDefIds = ReadStringList(inParams, "unlockedAvatarDefIds", UnlockedAvatarDefIds);
		UnlockedDenRoomDefIds = ReadStringList(inParams, "unlockedDenRoomDefIds", UnlockedDenRoomDefIds);
		PurchasedIAPDefIds = ReadStringList(inParams, "purchasedIAPDefIds", PurchasedIAPDefIds);
		_redeemedDailyGiftDefIds = ReadStringList(inParams, "redeemedDailyGiftDefIds", _redeemedDailyGiftDefIds);

		if (inParams.Contains("gifts"))
		{
			string[] fields = ReadStringList(inParams, "gifts", null).ToArray();
			gifts.Clear();
			int index = 0;
			while (index < fields.Length)
			{
				GiftInfo gift = GiftInfo.Create(fields, ref index);
				gifts[gift.id] = gift;
			}
		}

		_usersByName[UserName] = this;
	}

	private static int ReadInt(JsonData inData, string inKey, int inDefault)
	{
		return inData.Contains(inKey) ? (int)inData[inKey] : inDefault;
	}

	private static bool ReadBool(JsonData inData, string inKey, bool inDefault)
	{
		return inData.Contains(inKey) ? (bool)inData[inKey] : inDefault;
	}

	private static string ReadString(JsonData inData, string inKey, string inDefault)
	{
		return inData.Contains(inKey) ? (string)inData[inKey] : inDefault;
	}

	private static List<string> ReadStringList(JsonData inData, string inKey, List<string> inDefault)
	{
		if (!inData.Contains(inKey))
		{
			return inDefault;
		}
		JsonData array = inData[inKey];
		List<string> list = new List<string>();
		for (int i = 0; i < array.Count; i++)
		{
			list.Add((string)array[i]);
		}
		return list;
	}

	#endregion

	#region User Vars

	private readonly Dictionary<string, int> _userVars = new Dictionary<string, int>();

	/// <summary>
	/// The value of the user var; 0 when the server has sent none.
	/// </summary>
	public int GetUserVar(string inDefID)
	{
		int value;
		return _userVars.TryGetValue(inDefID, out value) ? value : 0;
	}

	public bool GetUserVarBit(string inDefID, int inBit)
	{
		return (GetUserVar(inDefID) & (1 << inBit)) != 0;
	}

	/// <summary>
	/// Updates a user var. A change (inIsServerValue false) is applied by the var's update rule
	/// (see ApplyUserVarUpdate: for a bit field inValue is the bit to set); a value from the server
	/// is stored as it is. inSendToServer sends the change to the server, which applies the same
	/// rule and answers with the value.
	/// </summary>
	public void SetUserVar(string inDefID, int inValue, bool inSendToServer = true, bool inIsServerValue = false)
	{
		_userVars[inDefID] = inIsServerValue ? inValue : ApplyUserVarUpdate(inDefID, GetUserVar(inDefID), inValue);
		if (inSendToServer)
		{
			UserVarHandler.SetUserVar(inDefID, inValue);
		}
	}

	/// <summary>
	/// A var's value after a change of inValue, by its def's type: any value replaces, a counter
	/// adds, a bit field sets bit inValue, a highest score keeps the higher. A var without a def
	/// takes any value.
	/// </summary>
	public static int ApplyUserVarUpdate(string inDefID, int inCurrent, int inValue)
	{
		UserVarDef def = ChartDataObject<UserVarDef, UserVarsChartData>.GetDefWithDefID(inDefID, false);
		UserVarDef.EVarType type = (def != null) ? def.type : UserVarDef.EVarType.ANY_VALUE;
		switch (type)
		{
			case UserVarDef.EVarType.COUNTER:
				return inCurrent + inValue;
			case UserVarDef.EVarType.BIT_FIELD:
				return inCurrent | (1 << inValue);
			case UserVarDef.EVarType.HIGHEST_SCORE:
				return Math.Max(inCurrent, inValue);
			default:
				return inValue;
		}
	}

	#endregion

	#region Settings

	/// <summary>
	/// The player's display settings, kept on this device for each user name.
	/// </summary>
	public bool BadgeIsUserName
	{
		get { return LocalSaveManager.GetBool(SettingKey("BadgeIsUserName"), false); }
		set { LocalSaveManager.SetBool(SettingKey("BadgeIsUserName"), value); }
	}

	public bool AllowBuddyRequests
	{
		get { return LocalSaveManager.GetBool(SettingKey("AllowBuddyRequests"), true); }
		set { LocalSaveManager.SetBool(SettingKey("AllowBuddyRequests"), value); }
	}

	public bool AllowGameInvites
	{
		get { return LocalSaveManager.GetBool(SettingKey("AllowGameInvites"), true); }
		set { LocalSaveManager.SetBool(SettingKey("AllowGameInvites"), value); }
	}

	public bool UserNameChatBubble
	{
		get { return LocalSaveManager.GetBool(SettingKey("UserNameChatBubble"), false); }
		set { LocalSaveManager.SetBool(SettingKey("UserNameChatBubble"), value); }
	}

	public bool FirstOpenWorld
	{
		get { return LocalSaveManager.GetBool(SettingKey("FirstOpenWorld"), false); }
		set { LocalSaveManager.SetBool(SettingKey("FirstOpenWorld"), value); }
	}

	private string SettingKey(string inName)
	{
		return UserName + "_" + inName;
	}

	#endregion
}
