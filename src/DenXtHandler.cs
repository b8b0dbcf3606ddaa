using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Den requests and replies: joining a den (answered by a room join, "rj"), the den lock, den item
/// and den recycling, den item placement, and the den inventory the server sends.
/// </summary>
public class DenXtHandler : XtHandlerBase
{
	#region Requests

	/// <summary>
	/// Posts "Network.dj" so the room handler keeps the den as its pending target, then asks to
	/// join. inShard may be RoomXtHandler.RT_PARAM_GET_SHARD_FROM_DEN; inIsNodeSwitch repeats a
	/// join on a new server node.
	/// </summary>
	public static void RequestJoinDen(string inDenName, int inShard, bool inIsNodeSwitch, bool inIsFromBuddyCard)
	{
		MessageDispatcher.SendDictionaryMessage("Network.dj", "denName", inDenName);
		NetworkManager.MakeRequest("dj", new string[] { inDenName, inShard.ToString(), inIsNodeSwitch ? "1" : "0", inIsFromBuddyCard ? "1" : "0" }, true, false, true);
	}

	public static void RequestDenLockSet(bool inLocked, bool inKickNonBuddies)
	{
		NetworkManager.MakeRequest("dl", new string[] { inLocked ? "1" : "0", inKickNonBuddies ? "1" : "0" }, true, false, true);
	}

	public static void RecycleDenAccessory(int inInvId)
	{
		NetworkManager.MakeRequest("dir", new string[] { "1", inInvId.ToString() }, true, false, true);
	}

	/// <summary>
	/// Same shape as ClothingXtHandler.RecycleItems: the count, then the ids joined by "%".
	/// </summary>
	public static void RecycleDenAccessories(int[] inInvIds)
	{
		string ids = string.Join("%", Array.ConvertAll(inInvIds, id => id.ToString()));
		NetworkManager.MakeRequest("dir", new string[] { inInvIds.Length.ToString(), ids }, true, false, true);
	}

	public static void RecycleDenRoom(int inInvId)
	{
		NetworkManager.MakeRequest("drr", new string[] { inInvId.ToString() }, true, false, true);
	}

	/// <summary>
	/// Sends the count, then each state as DenItemState.AddToServerResponse writes it.
	/// </summary>
	public static void RequestDenStateChanges(List<DenItemState> inStates)
	{
		List<string> fields = new List<string>();
		fields.Add(inStates.Count.ToString());
		for (int i = 0; i < inStates.Count; i++)
		{
			inStates[i].AddToServerResponse(ref fields);
		}
		NetworkManager.MakeRequest("ds", fields.ToArray(), true, false, true);
	}

	#endregion

	#region Handlers

	public override void HandleMessage(string[] inData)
	{
		switch (inData[0])
		{
			case "dl":
				HandleDenLock(inData);
				break;
			case "dib":
			case "drb":
				ClothingXtHandler.HandleClothingBuy(inData);
				break;
			case "dir":
			case "drr":
				HandleRecycle(inData);
				break;
			case "ds":
				HandleDenState(inData);
				break;
			case "di":
				HandleDenInventory(inData);
				break;
		}
	}

	/// <summary>
	/// Layout from index 2: success flag, then whether the den is now locked.
	/// </summary>
	private void HandleDenLock(string[] inData)
	{
		if (inData[2] == "1")
		{
			UserInfo.Me.IsMyDenPrivate = inData[3] == "1";
		}
	}

	/// <summary>
	/// Layout from index 2: success flag, then on success the new gem balance. Posts
	/// "Network.dir" or "Network.drr" with "success", then the balance as "Network.cu".
	/// </summary>
	private void HandleRecycle(string[] inData)
	{
		bool success = inData[2] == "1";
		MessageDispatcher.SendDictionaryMessage("Network." + inData[0], "success", success);
		if (success)
		{
			MessageDispatcher.SendDictionaryMessage("Network.cu", "currencyBalance", int.Parse(inData[3]), "currencyType", CurrencyType.Gems);
		}
	}

	/// <summary>
	/// Placement by another player in the den. Layout from index 2: the count, then for each item
	/// its inventory id, in-use flag, def id and four colour ids, and when in use its packed x, y
	/// and z (DenItemState's shorts) and packed rotation. Handed to the DenItemManager as
	/// "denStateList".
	/// </summary>
	private void HandleDenState(string[] inData)
	{
		int n = 2;
		int count = int.Parse(inData[n++]);
		List<DenItemState> states = new List<DenItemState>();
		for (int i = 0; i < count; i++)
		{
			int invId = int.Parse(inData[n++]);
			bool inUse = inData[n++] == "1";
			string defID = inData[n++];
			string color1 = inData[n++];
			string color2 = inData[n++];
			string color3 = inData[n++];
			string color4 = inData[n++];
			if (inUse)
			{
				short x = short.Parse(inData[n++]);
				short y = short.Parse(inData[n++]);
				short z = short.Parse(inData[n++]);
				Vector3 rotation = DenItemState.UnpackRotation(int.Parse(inData[n++]));
				states.Add(new DenItemState(invId, true, defID, color1, color2, color3, color4, x, y, z, rotation));
			}
			else
			{
				states.Add(new DenItemState(invId, false, defID, color1, color2, color3, color4, Vector3.zero, Vector3.zero));
			}
		}
		if (SingletonManagerBase<DenItemManager>.instance != null)
		{
			SingletonManagerBase<DenItemManager>.instance.OnDenState_External(DictionaryMessage.Create("Network.ds", "denStateList", states));
		}
	}

	/// <summary>
	/// The player's den inventory. Layout from index 2: the den item count, then def id, inventory
	/// id and four colour ids for each; then the den count, then def id and inventory id for each.
	/// Items whose def is not in the chart are left out.
	/// </summary>
	private void HandleDenInventory(string[] inData)
	{
		int n = 2;
		List<DenAccessoryInfo> items = new List<DenAccessoryInfo>();
		int itemCount = int.Parse(inData[n++]);
		for (int i = 0; i < itemCount; i++)
		{
			DenAccessoryInfo item = new DenAccessoryInfo();
			item.def = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(inData[n++], false);
			item.invId = int.Parse(inData[n++]);
			item.color1DefID = inData[n++];
			item.color2DefID = inData[n++];
			item.color3DefID = inData[n++];
			item.color4DefID = inData[n++];
			if (item.def != null)
			{
				items.Add(item);
			}
		}
		List<DenRoomItemInfo> rooms = new List<DenRoomItemInfo>();
		int roomCount = int.Parse(inData[n++]);
		for (int i = 0; i < roomCount; i++)
		{
			DenRoomItemInfo room = new DenRoomItemInfo();
			room.def = ChartDataObject<DenDef, DenChartData>.GetDefWithDefID(inData[n++], false);
			room.invId = int.Parse(inData[n++]);
			if (room.def != null)
			{
				rooms.Add(room);
			}
		}
		UserInfo.Me.denAccessories = items;
		UserInfo.Me.denRooms = rooms;
	}

	#endregion
}
