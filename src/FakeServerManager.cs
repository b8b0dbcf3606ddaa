using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The game server for offline play, answering inside the game. Connect makes a local player (the
/// last avatar saved on this device, or a default one) and every answer reaches the handlers a
/// frame later, as a real server's would, in the field layout that their HandleMessage reads.
/// </summary>
/// <remarks>
/// Answered: the login, the avatar list and data ("al", "ad"), the user vars ("zg", "zs"), room
/// joins ("rf", "rj") and the player's own den ("dj", with its items where "ds" placed them),
/// painting and switching avatars ("ap", "as"), wearing, buying and recycling items ("iu", "ib",
/// "ir"), the buddy, jag and party lists ("bl", "el", "sl"), mini-game joins, gem serials and
/// awards ("mj", "ml", "mg"), the den lock ("dl"), the player's own chat and emotes ("uc", "ue"),
/// which come back to the player as to a room, and buying and recycling avatars ("ab", "ak").
/// Anything else gets no answer; no other player is there to hear what the player does.
/// </remarks>
public class FakeServerManager : SingletonManagerBase<FakeServerManager>
{
	public const string OFFLINE_USER_NAME = "Offline";
	private const int LOCAL_SFS_USER_ID = 1;
	private const int LOCAL_AVATAR_INV_ID = 1;
	private const int ROOM_ID = 1;

	public bool IsConnected { get; private set; }
	public bool IsLoggedIn { get; private set; }

	private readonly Queue<Action> _answers = new Queue<Action>();
	/// <summary>
	/// The server's copy of the player's user vars. "19813" (the first five minutes are done) is
	/// set, so the offline login goes on to the world.
	/// </summary>
	private readonly Dictionary<string, int> _userVars = new Dictionary<string, int>() { { "19813", 1 } };
	private int _gemSerial = 1;
	/// <summary>
	/// Where the player's den items stand: inventory id to the packed x, y, z and rotation.
	/// </summary>
	private readonly Dictionary<int, string[]> _denPlaces = new Dictionary<int, string[]>();
	/// <summary>
	/// The gem serial last issued (-1: none) and the gems the offline player has won.
	/// </summary>
	private int _issuedGemSerial = -1;
	private int _gems;

	#region Connection

	/// <summary>
	/// Connects at once and makes the local player, so UserInfo.Me.User exists on return;
	/// "Network.OnSfsConnected" follows a frame later.
	/// </summary>
	public void Connect()
	{
		IsConnected = true;
		if (UserInfo.Me.User == null)
		{
			CreateLocalUser();
		}
		Answer(() => MessageDispatcher.SendDictionaryMessage("Network.OnSfsConnected", "success", true));
	}

	/// <summary>
	/// Any name and password log in as the local player.
	/// </summary>
	public void Login(string inUserName, string inPassword)
	{
		Answer(() =>
		{
			IsLoggedIn = true;
			NetworkManager.instance.OnLoginParamsReceived(GetLoginParams());
		});
	}

	private void CreateLocalUser()
	{
		UserInfo.Me.Load(GetLoginParams());
		AvatarInfo avatar = AvatarInfo.CreateAvatar(UserInfo.Me, LOCAL_AVATAR_INV_ID);
		List<AvatarAccessoryInfo> accessories = null;
		string saved = (string)LocalSaveManager.GetString("last-avatar");
		if (!string.IsNullOrEmpty(saved))
		{
			AvatarInfo look = AvatarInfo.FromBase64String(saved, out accessories);
			avatar.LocalizedName = look.LocalizedName;
			avatar.defID = look.defID;
			avatar.colorBody1DefID = look.colorBody1DefID;
			avatar.colorBody2DefID = look.colorBody2DefID;
			avatar.colorPatternDefID = look.colorPatternDefID;
			avatar.colorEyeDefID = look.colorEyeDefID;
			avatar.eyeDefID = look.eyeDefID;
			avatar.patternDefID = look.patternDefID;
			avatar.hasEyelashes = look.hasEyelashes;
		}
		else
		{
			AvatarDef def = ChartDataObject<AvatarDef, AvatarChartData>.instance.GetRandomAvailableAvatarDef();
			if (def == null)
			{
				LogError("No saved avatar and no avatar def for the offline player");
				return;
			}
			avatar.DefaultLook(def);
			avatar.LocalizedName = LocalizationChartData.GetString(def.localizedNameID);
			accessories = new List<AvatarAccessoryInfo>();
		}
		// The saved accessories whose def is in the chart become the player's items, worn by the
		// avatar.
		accessories.RemoveAll(accessory => accessory.def == null);
		for (int i = 0; i < accessories.Count; i++)
		{
			accessories[i].invId = i + 1;
			accessories[i].SetEquipped(avatar.invId, EnvironmentType.Land, true);
		}
		UserInfo.Me.avatarAccessories = accessories;
		UserInfo.Me.CurrentAvInfo = avatar;
		// The player owns the first den of the chart, which its den shows.
		List<DenDef> dens = ChartDataObject<DenDef, DenChartData>.instance.defList;
		if (dens.Count > 0)
		{
			DenRoomItemInfo den = new DenRoomItemInfo();
			den.def = dens[0];
			den.invId = 1;
			UserInfo.Me.denRooms = new List<DenRoomItemInfo>() { den };
			UserInfo.Me.ActiveDenRoomInvId = den.invId;
		}
	}

	/// <summary>
	/// The local player's account, in the keys UserInfo.Load reads.
	/// </summary>
	private JsonData GetLoginParams()
	{
		JsonData data = new JsonData();
		data["jamaaTime"] = (long)(DateTime.UtcNow - new DateTime(2015, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		data["userName"] = OFFLINE_USER_NAME;
		data["sfsUserId"] = LOCAL_SFS_USER_ID;
		data["dbUserId"] = LOCAL_SFS_USER_ID;
		data["isGuest"] = false;
		data["needsFastPass"] = false;
		data["userNameStatus"] = (int)UserNameStatus.Moderated;
		data["accountLanguageId"] = (int)LocalizationChartData.SystemLanguageToLanguageId(SingletonManagerBase<GlobalSettingsManager>.instance.language);
		data["shard"] = 1;
		data["gems"] = _gems;
		data["avatarInvId"] = LOCAL_AVATAR_INV_ID;
		data["canTypeChat"] = true;
		data["maxAvatars"] = 10;
		data["maxDenRooms"] = 10;
		data["maxDenItems"] = 100;
		data["maxClothingItems"] = 100;
		JsonData vars = new JsonData();
		vars.SetJsonType(JsonType.Object);
		foreach (KeyValuePair<string, int> userVar in _userVars)
		{
			vars[userVar.Key] = userVar.Value;
		}
		data["userVars"] = vars;
		return data;
	}

	#endregion

	#region Requests

	public void MakeRequest(string inCmd, string[] inParams, bool inIsWorld, bool inUseSubRoom, bool inRestartKeepAlive)
	{
		UserInfo me = UserInfo.Me;
		switch (inCmd)
		{
			case "al":
				AnswerAvatarList(inParams[1]);
				break;
			case "ad":
				AnswerAvatarData(me.GetAvatarByInvId(int.Parse(inParams[1])));
				break;
			case "zg":
				List<string> fields = new List<string>();
				fields.Add(_userVars.Count.ToString());
				foreach (KeyValuePair<string, int> userVar in _userVars)
				{
					fields.Add(userVar.Key);
					fields.Add(userVar.Value.ToString());
				}
				Reply("zg", fields.ToArray());
				break;
			case "zs":
				int current;
				_userVars.TryGetValue(inParams[0], out current);
				_userVars[inParams[0]] = UserInfo.ApplyUserVarUpdate(inParams[0], current, int.Parse(inParams[1]));
				Reply("zs", inParams[0], _userVars[inParams[0]].ToString());
				break;
			case "rf":
				Reply("rf", "1");
				break;
			case "rj":
				AnswerJoinRoom(inParams[0]);
				break;
			case "ap":
				Reply("ap", "1");
				break;
			case "as":
				Reply("as", "1", me.sfsUserId.ToString(), inParams[0]);
				break;
			case "iu":
				Reply("iu", "1");
				string[] changed = new string[inParams.Length + 2];
				changed[0] = me.CurrentAvInfo.invId.ToString();
				changed[1] = me.UserName;
				inParams.CopyTo(changed, 2);
				Reply("ilc", changed);
				break;
			case "ib":
				AnswerBuy(ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(inParams[1], false));
				break;
			case "ir":
				AnswerRecycle(string.Join("%", inParams, 1, inParams.Length - 1).Split('%'));
				break;
			case "bl":
				Reply("bl", "0", "0", "0");
				break;
			case "el":
				Reply("el", "0");
				break;
			case "sl":
				Reply("sl");
				break;
			case "mj":
				Reply("mj", "1");
				IssueGemSerial();
				break;
			case "ml":
				Reply("ml");
				break;
			case "mg":
				CreditGems(inParams);
				IssueGemSerial();
				break;
			case "dl":
				Reply("dl", "1", inParams[0]);
				break;
			case "dj":
				AnswerJoinDen(inParams[0]);
				break;
			case "ds":
				SetDenPlaces(inParams);
				break;
			case "uc":
				Reply("uc", me.sfsUserId.ToString(), inParams[0], ((int)ChatSeverity.None).ToString());
				break;
			case "ue":
				Reply("ue", me.sfsUserId.ToString(), inParams[0], inParams[1]);
				break;
			case "ab":
				AnswerAvatarBuy(inParams);
				break;
			case "ak":
				AnswerAvatarRecycle(int.Parse(inParams[0]));
				break;
			default:
				if (debugVerbose) { Log("No answer for " + inCmd); }
				break;
		}
	}

	/// <summary>
	/// Raw messages are for other players, and there are none offline.
	/// </summary>
	public void SendMessage(string inMsg, int inRoomId, int inToUserId)
	{
		if (debugVerbose) { Log("Nobody to hear " + inMsg); }
	}

	/// <summary>
	/// The list of the user's avatars (inventory id and name). For the local player, the data of
	/// the current avatar follows, as that is what the login waits for.
	/// </summary>
	private void AnswerAvatarList(string inUserName)
	{
		UserInfo user = UserInfo.GetByUserName(inUserName);
		List<string> fields = new List<string>();
		fields.Add(inUserName);
		fields.Add(user.AvatarList.Count.ToString());
		for (int i = 0; i < user.AvatarList.Count; i++)
		{
			fields.Add(user.AvatarList[i].invId.ToString());
			fields.Add(user.AvatarList[i].LocalizedName);
		}
		Reply("al", fields.ToArray());
		if (user == UserInfo.Me)
		{
			AnswerAvatarData(user.CurrentAvInfo);
		}
	}

	private void AnswerAvatarData(AvatarInfo inAvInfo)
	{
		UserInfo user = inAvInfo.userInfo;
		Reply("ad", user.UserName, user.nameBarData.ToString(), ((int)inAvInfo.currEnviroType).ToString(), ((int)user.userNameStatus).ToString(),
			inAvInfo.invId.ToString(), inAvInfo.defID,
			inAvInfo.colorBody1DefID, inAvInfo.colorBody2DefID, inAvInfo.colorPatternDefID, inAvInfo.colorEyeDefID,
			inAvInfo.patternDefID, inAvInfo.eyeDefID, inAvInfo.hasEyelashes ? "1" : "0", inAvInfo.LocalizedName, string.Empty);
	}

	/// <summary>
	/// Joins the room of the level named in inRoomName ("a.b#shard" or "a.b|ffmName" for level
	/// "a/b"): a private room with the player alone in it. A den is named after its owner, the
	/// player. Every level of the chart but the login one has a room.
	/// </summary>
	private void AnswerJoinRoom(string inRoomName, LevelDef inLevelDef = null)
	{
		string levelName = inRoomName.Split('#', '|')[0].Replace('.', '/');
		LevelDef levelDef = inLevelDef ?? ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefName(levelName);
		if (levelDef == null || levelDef.levelType == ELevelType.MENU_LOGIN)
		{
			Reply("rj", "0", "No room " + inRoomName);
			return;
		}
		UserInfo me = UserInfo.Me;
		string localizedName = (levelDef.levelType == ELevelType.DEN) ? me.UserName : levelDef.defName;
		Reply("rj", "1", NetworkManager.ServerChartVersion.ToString(), inRoomName, levelDef.defID, ROOM_ID.ToString(),
			"1", "1", "0", "0",
			"1", (levelDef.levelType == ELevelType.MINIGAME) ? "1" : "0", "0", "0",
			localizedName, string.Empty,
			me.CurrentAvInfo.invId.ToString(), "1", "0", me.Shard.ToString());
	}

	/// <summary>
	/// A buy is paid from the player's balance in the def's currency (the gems this server keeps):
	/// the new balance and the new item's inventory id (the game adds the item itself); a def it
	/// can't pay gets a refusal.
	/// </summary>
	private void AnswerBuy(PurchasableDef inDef)
	{
		bool sapphires = inDef != null && inDef.storeCurrencyType == CurrencyType.Sapphires;
		int balance = sapphires ? UserInfo.Me.Sapphires : _gems;
		if (inDef == null || balance < inDef.storeCost)
		{
			Reply("ib", "0");
			return;
		}
		balance -= inDef.storeCost;
		_gems = sapphires ? _gems : balance;
		int invId = 0;
		UserInfo.Me.avatarAccessories.ForEach(item => invId = Math.Max(invId, item.invId));
		Reply("ib", "1", balance.ToString(), ((int)inDef.storeCurrencyType).ToString(), (invId + 1).ToString());
	}

	/// <summary>
	/// The recycle values of the player's items with those inventory ids that may be recycled are
	/// added to the gems (the game removes the items itself): the new gem balance.
	/// </summary>
	private void AnswerRecycle(string[] inInvIds)
	{
		foreach (string invId in inInvIds)
		{
			AvatarAccessoryInfo item = UserInfo.Me.GetAvatarAccessoryByInvId(int.Parse(invId));
			PurchasableDef def = item != null ? item.def as PurchasableDef : null;
			if (def != null && def.canRecycle)
			{
				_gems += def.storeRecycleValue;
			}
		}
		Reply("ir", _gems.ToString());
	}

	/// <summary>
	/// "ab" [name part 1, 2, 3, avatar def id]: an unlocked avatar that the player owns none of,
	/// with room for one more and the gems for it, gets the next inventory id and is named from its
	/// parts ("n1|n2|n3"); else 0.
	/// </summary>
	private void AnswerAvatarBuy(string[] inParams)
	{
		UserInfo me = UserInfo.Me;
		AvatarDef def = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(inParams[3]);
		if (def == null || !def.isUnlocked || me.AvatarList.Exists(owned => owned.defID == def.defID)
			|| !me.CanFitInInventory(def) || _gems < def.storeCost)
		{
			Reply("ab", "0");
			return;
		}
		_gems -= def.storeCost;
		int invId = 0;
		foreach (AvatarInfo owned in me.AvatarList)
		{
			invId = Math.Max(invId, owned.invId);
		}
		Reply("ab", "1", (invId + 1).ToString(), def.defID, inParams[0] + "|" + inParams[1] + "|" + inParams[2]);
	}

	/// <summary>
	/// "ak" [inventory id]: an avatar of the player's, not the current one, is recycled for its
	/// def's recycle value: 1, the gems after it and the inventory id; else 0.
	/// </summary>
	private void AnswerAvatarRecycle(int inInvId)
	{
		UserInfo me = UserInfo.Me;
		AvatarInfo avatar = me.GetAvatarByInvId(inInvId);
		if (avatar == null || avatar == me.CurrentAvInfo)
		{
			Reply("ak", "0");
			return;
		}
		AvatarDef def = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(avatar.defID);
		_gems += def != null ? def.storeRecycleValue : 0;
		Reply("ak", "1", _gems.ToString(), inInvId.ToString());
	}

	/// <summary>
	/// Joins the player's own den ("den" + the player's name): the level of its active den room,
	/// then the items placed in it ("ds"). Any other den: refused with "DJE".
	/// </summary>
	private void AnswerJoinDen(string inDenName)
	{
		UserInfo me = UserInfo.Me;
		DenRoomItemInfo den = me.denRooms.Find(room => room.invId == me.ActiveDenRoomInvId);
		if (den == null || !inDenName.Equals("den" + me.UserName, StringComparison.OrdinalIgnoreCase))
		{
			Reply("rj", "0", "DJE");
			return;
		}
		AnswerJoinRoom(inDenName, ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(((DenDef)den.def).levelRef, true));
		List<string> fields = new List<string>() { _denPlaces.Count.ToString() };
		foreach (KeyValuePair<int, string[]> place in _denPlaces)
		{
			DenAccessoryInfo item = me.GetDenAccessoryByInvId(place.Key);
			fields.AddRange(new string[] { place.Key.ToString(), "1", item.def.defID, item.color1DefID, item.color2DefID, item.color3DefID, item.color4DefID });
			fields.AddRange(place.Value);
		}
		Reply("ds", fields.ToArray());
	}

	/// <summary>
	/// Keeps where the den items sent ("ds": the count, then "0", inventory id, in use and, when in
	/// use, x, y, z, rotation and a spare field of each) stand; an item put away leaves.
	/// </summary>
	private void SetDenPlaces(string[] inParams)
	{
		int n = 1;
		for (int i = int.Parse(inParams[0]); i > 0; i--)
		{
			int invId = int.Parse(inParams[n + 1]);
			bool inUse = inParams[n + 2] == "1";
			n += 3;
			_denPlaces.Remove(invId);
			if (inUse && UserInfo.Me.GetDenAccessoryByInvId(invId) != null)
			{
				_denPlaces[invId] = new string[] { inParams[n], inParams[n + 1], inParams[n + 2], inParams[n + 3] };
			}
			n += inUse ? 5 : 0;
		}
	}

	/// <summary>
	/// The serial that the player's next gem award is hidden with ("mg").
	/// </summary>
	private void IssueGemSerial()
	{
		_issuedGemSerial = _gemSerial++;
		Reply("mg", _issuedGemSerial.ToString());
	}

	/// <summary>
	/// "mg": gem count, game id and check, hidden with the serial last issued and the user id as
	/// MinigameXtHandler.GiveGems makes them; a whole, positive amount whose check holds is the
	/// offline player's.
	/// </summary>
	private void CreditGems(string[] inParams)
	{
		int serial = _issuedGemSerial;
		int userId = NetworkManager.UserID;
		int gems = int.Parse(inParams[0]) - (userId + 99) * 3 - (serial + 49) * 5;
		int game = int.Parse(inParams[1]) - (serial + 83) * 5;
		int amount = gems / 7 - 29;
		if (serial >= 0 && gems % 7 == 0 && game % 3 == 0 && amount > 0 && int.Parse(inParams[2]) == (serial + userId + amount) * 3 + amount * 3)
		{
			_gems += amount;
			Log("Offline player won " + amount + " gems in mini-game " + (game / 3 - 49) + ", has " + _gems);
		}
		else
		{
			LogError("Gem award refused: " + string.Join(" ", inParams));
		}
	}

	/// <summary>
	/// Queues an extension message for the handlers: [inCmd, room id, inFields...].
	/// </summary>
	private void Reply(string inCmd, params string[] inFields)
	{
		string[] data = new string[inFields.Length + 2];
		data[0] = inCmd;
		data[1] = ROOM_ID.ToString();
		inFields.CopyTo(data, 2);
		Answer(() => NetworkManager.instance.OnStrMessageReceived(data));
	}

	#endregion

	/// <summary>
	/// Runs inAnswer on the next frame.
	/// </summary>
	private void Answer(Action inAnswer)
	{
		_answers.Enqueue(inAnswer);
	}

	public override void MUpdate()
	{
		base.MUpdate();
		// Only the answers queued before this frame run now; answers they cause wait a frame.
		for (int count = _answers.Count; count > 0; count--)
		{
			_answers.Dequeue()();
		}
	}
}
