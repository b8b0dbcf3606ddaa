using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps the names of the player's buddies from the buddy messages: the list reply replaces them,
/// a confirmed add adds one (and shows the accepted popup), a removal removes one and a rename
/// renames one. A buddy request that went out shows the send animation.
/// </summary>
public class BuddyManager : SingletonManagerBase<BuddyManager>
{
	private readonly HashSet<string> _buddyNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

	public override IEnumerator Init()
	{
		MessageDispatcher.AddListener("Network.OnBuddyList", OnBuddyList);
		MessageDispatcher.AddListener("Network.OnBuddyAdd", OnBuddyAdd);
		MessageDispatcher.AddListener("Network.OnBuddyAddConfirm", OnBuddyAddConfirm);
		MessageDispatcher.AddListener("Network.OnBuddyRemove", OnBuddyRemove);
		MessageDispatcher.AddListener("Network.OnBuddyRename", OnBuddyRename);
		yield break;
	}

	public override void MOnDestroy()
	{
		MessageDispatcher.RemoveListener("Network.OnBuddyList", OnBuddyList);
		MessageDispatcher.RemoveListener("Network.OnBuddyAdd", OnBuddyAdd);
		MessageDispatcher.RemoveListener("Network.OnBuddyAddConfirm", OnBuddyAddConfirm);
		MessageDispatcher.RemoveListener("Network.OnBuddyRemove", OnBuddyRemove);
		MessageDispatcher.RemoveListener("Network.OnBuddyRename", OnBuddyRename);
	}

	public bool IsBuddy(string inUserName)
	{
		return _buddyNames.Contains(inUserName);
	}

	private void OnBuddyList(IMessage inMsg)
	{
		DictionaryMessage msg = (DictionaryMessage)inMsg;
		_buddyNames.Clear();
		AddBuddies((BuddyInfo[])msg["online"]);
		AddBuddies((BuddyInfo[])msg["offline"]);
	}

	private void AddBuddies(BuddyInfo[] inBuddies)
	{
		for (int i = 0; i < inBuddies.Length; i++)
		{
			_buddyNames.Add(inBuddies[i].userInfo.UserName);
		}
	}

	/// <summary>
	/// The server has passed a buddy request on: the send animation shows it went.
	/// </summary>
	private void OnBuddyAdd(IMessage inMsg)
	{
		WindowManager.QueuePopupSendAnim(LocalizationChartData.GetString("2531"), null, null, null, "buddy");
	}

	private void OnBuddyAddConfirm(IMessage inMsg)
	{
		_buddyNames.Add((string)((DictionaryMessage)inMsg)["userName"]);
		WindowManager.QueuePopup("UI_Popup_BuddyRequestAccepted");
	}

	private void OnBuddyRemove(IMessage inMsg)
	{
		_buddyNames.Remove((string)((DictionaryMessage)inMsg)["userName"]);
	}

	private void OnBuddyRename(IMessage inMsg)
	{
		DictionaryMessage msg = (DictionaryMessage)inMsg;
		if (_buddyNames.Remove((string)msg["userName"]))
		{
			_buddyNames.Add((string)msg["newUserName"]);
		}
	}
}
