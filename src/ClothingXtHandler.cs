/*
 * Sends clothing commands (use, buy, recycle) and applies the server's item lists to the local
 * user's and other avatars' accessory data. HandleMessage routes replies by the command code in
 * inData[0]; parsers read from index 2 and post results, often with a following "Network.cu"
 * currency update. Item lists for avatars that are not known yet are held in _ilQueue.
 * OnAvatarCreate, subscribed in Awake, replays them once a "Network.ac" message supplies the
 * avatar. CreateItemsFromData is the shared decoder that turns flat field runs into
 * AvatarAccessoryInfo lists.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ClothingXtHandler : XtHandlerBase
{
	private void Awake()
	{
		// Without this subscription, item lists that arrive before their avatar would stay queued
		// and never be applied.
		MessageDispatcher.AddListener("Network.ac", new MessageHandler(this.OnAvatarCreate));
	}

	private void OnAvatarCreate(IMessage inMsg)
	{
		DictionaryMessage dictionaryMessage = (DictionaryMessage)inMsg;
		AvatarInfo avatarInfo = (AvatarInfo)dictionaryMessage["avInfo"];
		string[] queuedData;
		// Replaying goes through HandleItemsInUseList again; if the avatar still cannot be found
		// there, the data is simply stored again.
		if (avatarInfo != null && this._ilQueue.TryGetValue(avatarInfo.invId, out queuedData))
		{
			this.HandleItemsInUseList(queuedData);
		}
	}

	/// <summary>
	/// The layout is the on count, the off count, then all on ids, then all off ids. For example,
	/// on [5, 7] and off [9] send "2", "1", "5", "7", "9", the same order HandleItemsChangedList
	/// parses.
	/// </summary>
	public static void RequestUseItems(List<int> inItemInvIdsOn, List<int> inItemInvIdsOff)
	{
		List<string> fields = new List<string>();
		fields.Add(inItemInvIdsOn.Count.ToString());
		fields.Add(inItemInvIdsOff.Count.ToString());
		for (int i = 0; i < inItemInvIdsOn.Count; i++)
		{
			fields.Add(inItemInvIdsOn[i].ToString());
		}
		for (int j = 0; j < inItemInvIdsOff.Count; j++)
		{
			fields.Add(inItemInvIdsOff[j].ToString());
		}
		NetworkManager.MakeRequest("iu", fields.ToArray(), true, false, true);
	}

	public static void BuyItem(string inShopDefID, string inDefID, int inColorIndex)
	{
		NetworkManager.MakeRequest("ib", new string[]
		{
			inShopDefID,
			inDefID,
			inColorIndex.ToString()
		}, true, false, true);
	}

	public static void RecycleItem(int invId)
	{
		// A single recycle sends a count of "1" followed by the id, the same shape RecycleItems
		// produces for one element.
		NetworkManager.MakeRequest("ir", new string[]
		{
			"1",
			invId.ToString()
		}, true, false, true);
	}

	public static void RecycleItems(int[] inInvIdArray)
	{
		// The ids are packed into one field separated by '%', so [3, 8] sends "2" and "3%8"; an
		// empty array sends "0" and an empty string.
		string joinedInvIds = string.Join("%", Array.ConvertAll<int, string>(inInvIdArray, (int i) => i.ToString()));
		NetworkManager.MakeRequest("ir", new string[]
		{
			inInvIdArray.Length.ToString(),
			joinedInvIds
		}, true, false, true);
	}

	public static void RecycleAllItems()
	{
		NetworkManager.MakeRequest("ira", new string[0], true, false, true);
	}

	public override void HandleMessage(string[] inData)
	{
		switch (inData[0])
		{
		case "ii":
			this.HandleInventory(inData);
			break;
		case "ib":
			HandleClothingBuy(inData);
			break;
		case "ir":
			this.HandleClothingRecycle(inData);
			break;
		case "ira":
			this.HandleClothingRecycleAll(inData);
			break;
		case "iu":
			this.HandleClothingUse(inData);
			break;
		case "ilu":
			this.HandleItemsInUseList(inData);
			break;
		case "ilc":
			this.HandleItemsChangedList(inData);
			break;
		}
	}

	/// <summary>
	/// Layout from index 2: the item count, then the items. Items for the local user carry two
	/// extra set fields each.
	/// </summary>
	private void HandleInventory(string[] inData)
	{
		int index = 2;
		int itemCount = int.Parse(inData[index++]);
		// The parsed list replaces the local user's whole accessory list instead of merging with
		// it.
		UserInfo.Me.User.avatarAccessories = this.CreateItemsFromData(inData, itemCount, index, true, -1);
		MessageDispatcher.SendMessage("Network.ii");
	}

	/// <summary>
	/// Layout: the user name at 2, the avatar inv id at 3, the item count at 4, then six fields per
	/// item. If no avatar matches, the raw array is stored under the inv id and replaces any list
	/// queued earlier for that id.
	/// </summary>
	private void HandleItemsInUseList(string[] inData)
	{
		int index = 2;
		string userName = inData[index++];
		int avatarInvId = int.Parse(inData[index++]);
		int itemCount = int.Parse(inData[index++]);
		AvatarInfo avatarInfo = AvatarInfo.GetByUserNameAndId(userName, avatarInvId);
		if (avatarInfo != null)
		{
			avatarInfo.userInfo.avatarAccessories = this.CreateItemsFromData(inData, itemCount, index, false, avatarInvId);
			MessageDispatcher.SendDictionaryMessage("Network.ilu", new object[]
			{
				"avInfo",
				avatarInfo
			});
		}
		else
		{
			this._ilQueue[avatarInvId] = inData;
		}
	}

	/// <summary>
	/// The inv id comes before the user name here, the reverse of the "ilu" order. When no avatar
	/// matches, nothing is queued or posted and the counts are never read.
	/// </summary>
	private void HandleItemsChangedList(string[] inData)
	{
		int index = 2;
		int avatarInvId = int.Parse(inData[index++]);
		string userName = inData[index++];
		AvatarInfo avatarInfo = AvatarInfo.GetByUserNameAndId(userName, avatarInvId);
		if (avatarInfo != null)
		{
			int onCount = int.Parse(inData[index++]);
			int offCount = int.Parse(inData[index++]);
			List<int> invIdsOn = new List<int>();
			List<int> invIdsOff = new List<int>();
			for (int i = 0; i < onCount; i++)
			{
				invIdsOn.Add(int.Parse(inData[index++]));
			}
			for (int j = 0; j < offCount; j++)
			{
				invIdsOff.Add(int.Parse(inData[index++]));
			}
			// All "on" ids are applied before the "off" ids. Ids not found in the user's
			// accessories are logged and skipped, so the rest of the list is still applied.
			for (int k = 0; k < invIdsOn.Count; k++)
			{
				AvatarAccessoryInfo accessoryOn = avatarInfo.userInfo.GetAvatarAccessoryByInvId(invIdsOn[k]);
				if (accessoryOn != null)
				{
					accessoryOn.SetEquipped(avatarInfo.invId, avatarInfo.currEnviroType, true);
				}
				else
				{
					Dbg.LogError(new object[]
					{
						"*** item turning on CANT FIND invId=" + invIdsOn[k]
					});
				}
			}
			for (int l = 0; l < invIdsOff.Count; l++)
			{
				AvatarAccessoryInfo accessoryOff = avatarInfo.userInfo.GetAvatarAccessoryByInvId(invIdsOff[l]);
				if (accessoryOff != null)
				{
					accessoryOff.SetEquipped(avatarInfo.invId, avatarInfo.currEnviroType, false);
				}
				else
				{
					Dbg.LogError(new object[]
					{
						"*** item turning off CANT FIND invId=" + invIdsOff[l]
					});
				}
			}
			// Only the avatar currently in use is saved locally, and only when its Base64 form is
			// non-empty.
			if (avatarInfo == UserInfo.Me.User.CurrentAvInfo)
			{
				string avatarString = avatarInfo.ToBase64String(null);
				if (!string.IsNullOrEmpty(avatarString))
				{
					LocalSaveManager.SetString("last-avatar", (ObscuredString)avatarString, false, true);
					SingletonManagerBase<AccountListManager>.instance.SaveAvatarInfo(avatarInfo);
				}
			}
			MessageDispatcher.SendDictionaryMessage("Network.ilc", new object[]
			{
				"avInfo",
				avatarInfo
			});
		}
	}

	/// <summary>
	/// The order of the success payload is balance at 3, currency type at 4 and new inv id at 5. A
	/// failure reply is read only up to index 2. The den buys ("dib", "drb") reply in this layout
	/// too; each is posted under its own command.
	/// </summary>
	internal static void HandleClothingBuy(string[] inData)
	{
		bool success = inData[2] == "1";
		if (success)
		{
			MessageDispatcher.SendMessage(DictionaryMessage.Create("Network." + inData[0], new object[]
			{
				"success",
				success,
				"invId",
				int.Parse(inData[5])
			}));
			MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.cu", new object[]
			{
				"currencyBalance",
				int.Parse(inData[3]),
				"currencyType",
				int.Parse(inData[4])
			}));
		}
		else
		{
			MessageDispatcher.SendMessage(DictionaryMessage.Create("Network." + inData[0], new object[]
			{
				"success",
				success
			}));
		}
	}

	private void HandleClothingRecycle(string[] inData)
	{
		// No success flag is read; index 2 is taken as the new gem balance and success true is
		// always posted.
		int inBalance = int.Parse(inData[2]);
		MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.ir", new object[]
		{
			"success",
			true
		}));
		MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.cu", new object[]
		{
			"currencyBalance",
			inBalance,
			"currencyType",
			CurrencyType.Gems
		}));
	}

	private void HandleClothingRecycleAll(string[] inData)
	{
		bool success = inData[2] == "1";
		// On failure nothing is posted, and neither path posts a "Network.ira" message.
		if (success)
		{
			int inBalance = int.Parse(inData[3]);
			MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.cu", new object[]
			{
				"currencyBalance",
				inBalance,
				"currencyType",
				CurrencyType.Gems
			}));
		}
	}

	private void HandleClothingUse(string[] inData)
	{
		MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.iu", new object[]
		{
			"success",
			inData[2] == "1"
		}));
	}

	/// <summary>
	/// Each item takes six fields, plus two '|'-separated sets of avatar ids when inIsMine is true,
	/// so two of the local user's items use sixteen fields. The offset is a copy, so the caller's
	/// index does not move. Items whose def id has no chart entry are dropped, but their fields are
	/// still consumed, which keeps later items aligned.
	/// </summary>
	private List<AvatarAccessoryInfo> CreateItemsFromData(string[] inData, int inNumItems, int inOffset, bool inIsMine, int avatarInvId = -1)
	{
		List<AvatarAccessoryInfo> items = new List<AvatarAccessoryInfo>();
		for (int i = 0; i < inNumItems; i++)
		{
			string inDefID = inData[inOffset++];
			int invId = int.Parse(inData[inOffset++]);
			string inColor1DefID = inData[inOffset++];
			string inColor2DefID = inData[inOffset++];
			string inColor3DefID = inData[inOffset++];
			string inColor4DefID = inData[inOffset++];
			HashSet<int> landAvatarIds;
			HashSet<int> oceanAvatarIds;
			if (inIsMine)
			{
				landAvatarIds = SharedUtils.StringToIntSet(inData[inOffset++], '|');
				oceanAvatarIds = SharedUtils.StringToIntSet(inData[inOffset++], '|');
			}
			else
			{
				// For another user's avatar, each item counts as equipped on that one avatar in
				// both the land and the ocean set. An id of zero or less leaves both sets empty.
				landAvatarIds = new HashSet<int>();
				oceanAvatarIds = new HashSet<int>();
				if (avatarInvId > 0)
				{
					landAvatarIds.Add(avatarInvId);
					oceanAvatarIds.Add(avatarInvId);
				}
			}
			AvatarAccessoryDef def = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(inDefID, true);
			if (def != null)
			{
				AvatarAccessoryInfo avatarAccessoryInfo = new AvatarAccessoryInfo();
				avatarAccessoryInfo.def = def;
				avatarAccessoryInfo.invId = invId;
				avatarAccessoryInfo.color1DefID = inColor1DefID;
				avatarAccessoryInfo.color2DefID = inColor2DefID;
				avatarAccessoryInfo.color3DefID = inColor3DefID;
				avatarAccessoryInfo.color4DefID = inColor4DefID;
				avatarAccessoryInfo.SetEquippedOnSets(landAvatarIds, oceanAvatarIds);
				items.Add(avatarAccessoryInfo);
			}
		}
		if (inIsMine)
		{
			// The local user's items are sorted by ascending inv id; other avatars keep their
			// order on the wire.
			items.Sort((AvatarAccessoryInfo l, AvatarAccessoryInfo r) => l.invId.CompareTo(r.invId));
		}
		if (SingletonManagerBase<NetworkManager>.instance.debugVerbose)
		{
			Dbg.Log(new object[]
			{
				"==========================================================================="
			});
		}
		return items;
	}

	/// <summary>
	/// Keyed by avatar inv id; holds raw "ilu" arrays whose avatar did not yet exist when they
	/// arrived.
	/// </summary>
	private Dictionary<int, string[]> _ilQueue = new Dictionary<int, string[]>();
}
