using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Parses clothing replies. Worn-item lists for avatars that aren't known yet are held in _ilQueue
/// until the matching avatar-create message arrives.
/// </summary>
public class ClothingXtHandler : XtHandlerBase
{
	private void Awake()
	{
		MessageDispatcher.AddListener("Network.ac", new MessageHandler(this.OnAvatarCreate));
	}

	/// <summary>
	/// Replays a queued worn-item list once its avatar exists. The entry stays in the queue after
	/// the replay.
	/// </summary>
	private void OnAvatarCreate(IMessage inMsg)
	{
		DictionaryMessage dictionaryMessage = (DictionaryMessage)inMsg;
		AvatarInfo avatarInfo = (AvatarInfo)dictionaryMessage["avInfo"];
		string[] array;
		if (avatarInfo != null && this._ilQueue.TryGetValue(avatarInfo.invId, out array))
		{
			this.HandleItemsInUseList(array);
		}
	}

	/// <summary>
	/// Layout: on-count, off-count, then every on id followed by every off id. Turning on [5,7] and
	/// off [9] sends "2","1","5","7","9".
	/// </summary>
	public static void RequestUseItems(List<int> inItemInvIdsOn, List<int> inItemInvIdsOff)
	{
		List<string> list = new List<string>();
		list.Add(inItemInvIdsOn.Count.ToString());
		list.Add(inItemInvIdsOff.Count.ToString());
		for (int i = 0; i < inItemInvIdsOn.Count; i++)
		{
			list.Add(inItemInvIdsOn[i].ToString());
		}
		for (int j = 0; j < inItemInvIdsOff.Count; j++)
		{
			list.Add(inItemInvIdsOff[j].ToString());
		}
		NetworkManager.MakeRequest("iu", list.ToArray(), true, false, true);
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
		NetworkManager.MakeRequest("ir", new string[]
		{
			"1",
			invId.ToString()
		}, true, false, true);
	}

	/// <summary>
	/// The ids go as one "%"-joined field after the count, so [3,8] sends "2","3%8". The
	/// single-item version sends "1" and the bare id in the same shape.
	/// </summary>
	public static void RecycleItems(int[] inInvIdArray)
	{
		string arg = string.Join("%", Array.ConvertAll<int, string>(inInvIdArray, (int i) => i.ToString()));
		NetworkManager.MakeRequest("ir", new string[]
		{
			inInvIdArray.Length.ToString(),
			arg
		}, true, false, true);
	}

	public static void RecycleAllItems()
	{
		NetworkManager.MakeRequest("ira", new string[0], true, false, true);
	}

	public override void HandleMessage(string[] inData)
	{
		string text = inData[0];
		switch (text)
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
	/// Index 2 is skipped and index 3 holds the item count. Items for the local user carry two
	/// extra set fields each.
	/// </summary>
	private void HandleInventory(string[] inData)
	{
		int num = 2;
		int num2 = int.Parse(inData[num++]);
		UserInfo.Me.User.avatarAccessories = this.CreateItemsFromData(inData, num2, num, true, -1);
		MessageDispatcher.SendMessage("Network.ii");
	}

	/// <summary>
	/// Layout from index 2: user name, avatar inv id, item count, then six fields per item.
	/// </summary>
	private void HandleItemsInUseList(string[] inData)
	{
		int num = 2;
		string text = inData[num++];
		int num2 = int.Parse(inData[num++]);
		int num3 = int.Parse(inData[num++]);
		AvatarInfo byUserNameAndId = AvatarInfo.GetByUserNameAndId(text, num2);
		if (byUserNameAndId != null)
		{
			byUserNameAndId.userInfo.avatarAccessories = this.CreateItemsFromData(inData, num3, num, false, num2);
			MessageDispatcher.SendDictionaryMessage("Network.ilu", new object[]
			{
				"avInfo",
				byUserNameAndId
			});
		}
		else
		{
			// Only the latest list per avatar id is kept, so a later unmatched list replaces an
			// earlier one.
			this._ilQueue[num2] = inData;
		}
	}

	/// <summary>
	/// Note that the id comes before the user name here, the reverse of the in-use list.
	/// </summary>
	private void HandleItemsChangedList(string[] inData)
	{
		int num = 2;
		int id = int.Parse(inData[num++]);
		string text = inData[num++];
		AvatarInfo byUserNameAndId = AvatarInfo.GetByUserNameAndId(text, id);
		if (byUserNameAndId != null)
		{
			// The counts are read only once the avatar is found. Messages for unknown avatars are
			// dropped, not queued.
			int num2 = int.Parse(inData[num++]);
			int num3 = int.Parse(inData[num++]);
			List<int> list = new List<int>();
			List<int> list2 = new List<int>();
			for (int i = 0; i < num2; i++)
			{
				list.Add(int.Parse(inData[num++]));
			}
			for (int j = 0; j < num3; j++)
			{
				list2.Add(int.Parse(inData[num++]));
			}
			for (int k = 0; k < list.Count; k++)
			{
				AvatarAccessoryInfo avatarAccessoryByInvId = byUserNameAndId.userInfo.GetAvatarAccessoryByInvId(list[k]);
				if (avatarAccessoryByInvId != null)
				{
					avatarAccessoryByInvId.SetEquipped(byUserNameAndId.invId, byUserNameAndId.currEnviroType, true);
				}
				else
				{
					Dbg.LogError(new object[]
					{
						"*** item turning on CANT FIND invId=" + list[k]
					});
				}
			}
			for (int l = 0; l < list2.Count; l++)
			{
				AvatarAccessoryInfo avatarAccessoryByInvId2 = byUserNameAndId.userInfo.GetAvatarAccessoryByInvId(list2[l]);
				if (avatarAccessoryByInvId2 != null)
				{
					avatarAccessoryByInvId2.SetEquipped(byUserNameAndId.invId, byUserNameAndId.currEnviroType, false);
				}
				else
				{
					Dbg.LogError(new object[]
					{
						"*** item turning off CANT FIND invId=" + list2[l]
					});
				}
			}
			// Only the current local avatar is saved locally and in the account list, and only
			// when it encodes to a non-empty string.
			if (byUserNameAndId == UserInfo.Me.User.CurrentAvInfo)
			{
				string text2 = byUserNameAndId.ToBase64String(null);
				if (!string.IsNullOrEmpty(text2))
				{
					LocalSaveManager.SetString("last-avatar", (ObscuredString)text2, false, true);
					SingletonManagerBase<AccountListManager>.instance.SaveAvatarInfo(byUserNameAndId);
				}
			}
			MessageDispatcher.SendDictionaryMessage("Network.ilc", new object[]
			{
				"avInfo",
				byUserNameAndId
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
		bool flag = inData[2] == "1";
		if (flag)
		{
			MessageDispatcher.SendMessage(DictionaryMessage.Create("Network." + inData[0], new object[]
			{
				"success",
				flag,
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
				flag
			}));
		}
	}

	/// <summary>
	/// This reply always reports success, and the balance is taken as Gems.
	/// </summary>
	private void HandleClothingRecycle(string[] inData)
	{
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

	/// <summary>
	/// A failed recycle-all sends no message at all.
	/// </summary>
	private void HandleClothingRecycleAll(string[] inData)
	{
		bool flag = inData[2] == "1";
		if (flag)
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
	/// Each item takes six fields: def id, inv id and four color ids. When inIsMine is true, two
	/// "|"-separated id sets for the two equip sets follow.
	/// </summary>
	private List<AvatarAccessoryInfo> CreateItemsFromData(string[] inData, int inNumItems, int inOffset, bool inIsMine, int avatarInvId = -1)
	{
		List<AvatarAccessoryInfo> list = new List<AvatarAccessoryInfo>();
		for (int i = 0; i < inNumItems; i++)
		{
			string inDefID = inData[inOffset++];
			int invId = int.Parse(inData[inOffset++]);
			string inColor1DefID = inData[inOffset++];
			string inColor2DefID = inData[inOffset++];
			string inColor3DefID = inData[inOffset++];
			string inColor4DefID = inData[inOffset++];
			HashSet<int> set;
			HashSet<int> set2;
			if (inIsMine)
			{
				set = SharedUtils.StringToIntSet(inData[inOffset++], '|');
				set2 = SharedUtils.StringToIntSet(inData[inOffset++], '|');
			}
			else
			{
				set = new HashSet<int>();
				set2 = new HashSet<int>();
				// Other players' items count as equipped on both sets for their avatar, and on
				// none when the id is not positive.
				if (avatarInvId > 0)
				{
					set.Add(avatarInvId);
					set2.Add(avatarInvId);
				}
			}
			AvatarAccessoryDef defWithDefID = ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.GetDefWithDefID(inDefID, true);
			// Items whose def id isn't in the chart are skipped, but their fields are still
			// consumed, so the list can be shorter than inNumItems.
			if (defWithDefID != null)
			{
				AvatarAccessoryInfo avatarAccessoryInfo = new AvatarAccessoryInfo();
				avatarAccessoryInfo.def = defWithDefID;
				avatarAccessoryInfo.invId = invId;
				avatarAccessoryInfo.color1DefID = inColor1DefID;
				avatarAccessoryInfo.color2DefID = inColor2DefID;
				avatarAccessoryInfo.color3DefID = inColor3DefID;
				avatarAccessoryInfo.color4DefID = inColor4DefID;
				avatarAccessoryInfo.SetEquippedOnSets(set, set2);
				list.Add(avatarAccessoryInfo);
			}
		}
		// Only the local inventory is sorted by inv id.
		if (inIsMine)
		{
			list.Sort((AvatarAccessoryInfo l, AvatarAccessoryInfo r) => l.invId.CompareTo(r.invId));
		}
		if (SingletonManagerBase<NetworkManager>.instance.debugVerbose)
		{
			Dbg.Log(new object[]
			{
				"==========================================================================="
			});
		}
		return list;
	}

	private Dictionary<int, string[]> _ilQueue = new Dictionary<int, string[]>();
}
