using System.Collections.Generic;
using UnityEngine;
using FENSANOR.NGUI;

/// <summary>
/// The tabs of a buddy list: the player's buddies, or the players in the same room.
/// </summary>
public enum BuddyList_Tabs
{
	Buddies,
	Nearby
}

/// <summary>
/// A list of players, one row each: the buddies (online first) from the buddy list reply, or the
/// players whose avatars are in the room. Subclasses choose what a row does when clicked.
/// </summary>
public partial class UI_BuddyList : UIWindow
{
	public UIGrid grid;
	public UI_BuddyRow buddyTemplate;
	public BuddyList_Tabs currentTab = BuddyList_Tabs.Buddies;

	private BuddyInfo[] _onlineBuddies = new BuddyInfo[0];
	private BuddyInfo[] _offlineBuddies = new BuddyInfo[0];
	private List<UI_BuddyRow> _rows = new List<UI_BuddyRow>();

	protected override void OnOpen()
	{
		base.OnOpen();

		MessageDispatcher.AddListener("Network.OnBuddyList", OnBuddyList);
		BuddyXtHandler.RequestBuddyList();
		Refresh();
	}

	protected override void OnClose()
	{
		base.OnClose();

		MessageDispatcher.RemoveListener("Network.OnBuddyList", OnBuddyList);
		ClearRows();
	}

	private void OnBuddyList(IMessage inMsg)
	{
		DictionaryMessage msg = (DictionaryMessage)inMsg;
		_onlineBuddies = (BuddyInfo[])msg["online"];
		_offlineBuddies = (BuddyInfo[])msg["offline"];
		Refresh();
	}

	public void BtnClicked_TabBuddies()
	{
		currentTab = BuddyList_Tabs.Buddies;
		Refresh();
	}

	public void BtnClicked_TabNearby()
	{
		currentTab = BuddyList_Tabs.Nearby;
		Refresh();
	}

	/// <summary>
	/// Rebuilds the rows of the current tab.
	/// </summary>
	public void Refresh()
	{
		ClearRows();

		List<BuddyInfo> buddies = new List<BuddyInfo>();
		if (currentTab == BuddyList_Tabs.Buddies)
		{
			buddies.AddRange(_onlineBuddies);
			buddies.AddRange(_offlineBuddies);
		}
		else
		{
			foreach (ActorBase avatar in SingletonManagerBase<AvatarManager>.instance.Avatars)
			{
				UserInfo userInfo = avatar.userInfo;
				if (userInfo != null && userInfo.UserName != UserInfo.Me.UserName)
				{
					buddies.Add(new BuddyInfo(userInfo, OnlineStatus.ONLINE));
				}
			}
		}

		for (int i = 0; i < buddies.Count; i++)
		{
			_rows.Add(CreateRow(grid.transform, buddies[i], currentTab));
		}
		grid.repositionNow = true;
	}

	private void ClearRows()
	{
		for (int i = 0; i < _rows.Count; i++)
		{
			Destroy(_rows[i].gameObject);
		}
		_rows.Clear();
	}

	/// <summary>
	/// Makes the row of one player under parent; a row of this list opens the player's buddy card.
	/// </summary>
	protected virtual UI_BuddyRow CreateRow(Transform parent, BuddyInfo buddyInfo, BuddyList_Tabs tab)
	{
		UI_BuddyRow row = Instantiate(buddyTemplate);
		row.transform.SetParent(parent, false);
		row.gameObject.layer = parent.gameObject.layer;
		row.Mode = UI_BuddyRow.RowSelectAction.VIEW;
		row.SetBuddyInfo(buddyInfo, tab == BuddyList_Tabs.Nearby);
		return row;
	}
}
