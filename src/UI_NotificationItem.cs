/*
 * Badge that counts items of one inventory category added since the player last opened that
 * inventory menu. MAwake subscribes to OnInventoryUpdate and OnInventoryMenuOpened, and MOnDestroy
 * unsubscribes. Opening a menu snapshots the user's current list for the matching category. A
 * later update compares the list count with the snapshot, appends the extra items at the end of
 * the list to the matching UI_HUD new-item list and shows the count. DENRELATED instead shows an
 * alert whenever the HUD holds any new den items or dens.
 */
using UnityEngine;
using System.Collections.Generic;

[ManagedBehaviourManager("WindowManager")]

public class UI_NotificationItem : ManagedBehaviour
{
	public enum NotificationType
	{
		NONE,
		DENS,
		ACCESSORIES,
		DENITEMS,
		DENRELATED
	}
	
	public NotificationType notificationType = NotificationType.NONE;
	public UILabel label;
	public GameObject groupNotification;
	public GameObject groupAlertLabel;
	
	private int _newValue = 0;

	private List<DenAccessoryInfo> _lastCheckedDenItems = new List<DenAccessoryInfo>();
	private List<AvatarAccessoryInfo> _lastCheckedAccessories = new List<AvatarAccessoryInfo>();
	private List<DenRoomItemInfo> _lastCheckedDens = new List<DenRoomItemInfo>();
	
	/// <summary>
	/// Copies the current list into the snapshot; a message string other than "avatarAccessory",
	/// "denItem" or "den", or one for another category, leaves every snapshot unchanged.
	/// </summary>
	private void SaveInventory(string inInventoryType)
	{
		//only save inventory based on which type was just changed
		if(inInventoryType == "avatarAccessory" && notificationType == NotificationType.ACCESSORIES)
		{
			_lastCheckedAccessories.Clear();
			_lastCheckedAccessories.AddRange(UserInfo.Me.User.avatarAccessories);
		}
		
		if(inInventoryType == "denItem" && notificationType == NotificationType.DENITEMS)
		{
			_lastCheckedDenItems.Clear();
			if(UserInfo.Me.User != null && UserInfo.Me.User.denAccessories != null)
			{
				_lastCheckedDenItems.AddRange(UserInfo.Me.User.denAccessories);
			}
		}
		
		if(inInventoryType == "den" && notificationType == NotificationType.DENS)
		{
			_lastCheckedDens.Clear();
			_lastCheckedDens.AddRange(UserInfo.Me.User.denRooms);
		}
	}
	
	public override void MAwake()
	{
		base.MAwake();
		//Listen for inventory adds to refresh notification level
		MessageDispatcher.AddListener("OnInventoryUpdate",OnInventoryUpdated);
		MessageDispatcher.AddListener("OnInventoryMenuOpened",OnInventoryMenuOpened);
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		MessageDispatcher.RemoveListener("OnInventoryUpdate",OnInventoryUpdated);
		MessageDispatcher.RemoveListener("OnInventoryMenuOpened",OnInventoryMenuOpened);
	}

	private void OnInventoryUpdated(IMessage inMsg)
	{
		DictionaryMessage msg = inMsg as DictionaryMessage;
		// Expects a DictionaryMessage whose "message" key holds the inventory type string.
		string itemType = (string)msg["message"];
		
		Refresh(itemType);
	}

	private void OnInventoryMenuOpened(IMessage inMsg)
	{
		if (inMsg!=null)
		{
			DictionaryMessage msg = inMsg as DictionaryMessage;
			string itemType = (string)msg["message"];
		
			// Snapshot first, so Refresh finds the counts equal, clears the HUD list for that
			// category and hides the badge.
			SaveInventory(itemType);
			Refresh(itemType);

		}
		else
		{
			Dbg.LogError("Message is Null");
		}
	}
	
	private void Refresh(string inInventoryType)
	{
		if (notificationType == NotificationType.DENRELATED)
		{
			label.text = string.Empty;
			// Ignores the message type: the alert shows whenever either HUD list for new den items
			// or new dens is non-empty, and the label is blanked.
			bool collectionMode = (UI_HUD.instance.newDenItems.Count > 0 || UI_HUD.instance.newDens.Count > 0);
			SharedUtils.SetActiveUI(groupAlertLabel, collectionMode);
			// Even in collection mode the notification group stays hidden while the current level
			// ID is "18713".
			SharedUtils.SetActiveUI(groupNotification, collectionMode && SingletonManagerBase<LevelManager>.instance.currentLevelID != "18713");
			
		}
		else
		{
			if(notificationType == NotificationType.ACCESSORIES && inInventoryType == "avatarAccessory")
			{
				// Example: the snapshot holds 5 accessories and the user now has 7, so i runs over
				// 5 and 6, adding two items and giving a count of 2; an equal or smaller count
				// clears the HUD list instead.
				_newValue = 0;
				if(UserInfo.Me.User.avatarAccessories.Count > _lastCheckedAccessories.Count)
				{
					for(int i = _lastCheckedAccessories.Count; i < UserInfo.Me.User.avatarAccessories.Count; i++)
					{
						UI_HUD.instance.newAccessories.Add(UserInfo.Me.User.avatarAccessories[i]);
						_newValue++;
					}
				}
				else
				{
					UI_HUD.instance.newAccessories.Clear();
				}
			}
			
			if(notificationType == NotificationType.DENITEMS && inInventoryType == "denItem")
			{
				_newValue = 0;
				if(UserInfo.Me.User != null && UserInfo.Me.User.denAccessories.Count > _lastCheckedDenItems.Count)
				{
					for(int i = _lastCheckedDenItems.Count; i < UserInfo.Me.User.denAccessories.Count; i++)
					{
						UI_HUD.instance.newDenItems.Add(UserInfo.Me.User.denAccessories[i]);
						_newValue++;
					}
				}
				else
				{
					UI_HUD.instance.newDenItems.Clear();
				}
			}
			
			if(notificationType == NotificationType.DENS && inInventoryType == "den")
			{
				_newValue = 0;
				if(UserInfo.Me.User != null && UserInfo.Me.User.denRooms.Count > _lastCheckedDens.Count)
				{
					for(int i = _lastCheckedDens.Count; i < UserInfo.Me.User.denRooms.Count; i++)
					{
						UI_HUD.instance.newDens.Add(UserInfo.Me.User.denRooms[i]);
						_newValue++;
					}
				}
				else
				{
					UI_HUD.instance.newDens.Clear();
				}
			}
			// Messages for other categories skip all three branches, so the label and badge are
			// redrawn with the previous count.
			label.text = _newValue.ToString();
			SharedUtils.SetActiveUI(groupNotification, _newValue > 0 && SingletonManagerBase<LevelManager>.instance.currentLevelID != "18713");
		}
	}//// END Refresh ////
	
}// class UI_NotificationItem
