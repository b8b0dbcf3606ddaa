using UnityEngine;
using FENSANOR.NGUI;

/// <summary>
/// A player's card (window "UI_Window_BuddyCard"): their name, and where they are, asked of the
/// server ("br") when the card is set; from it the player can join the room they are in, ask them
/// to be a buddy, end the buddyship, or block and unblock them.
/// </summary>
public partial class UI_BuddyCard : UIWindow
{
	public static UI_BuddyCard instance { get; private set; }

	public UILabel labelUserName;
	/// <summary>
	/// The parts of the card hidden while the avatar customizer shows the buddy's avatar.
	/// </summary>
	public GameObject groupHide;

	/// <summary>
	/// Whether the player's room is on this server (the shard after '#' in its room name is ours);
	/// true until the server says where they are.
	/// </summary>
	public bool IsOnMyServer { get; private set; }

	private string _roomName;
	private string _userName;

	public override void MAwake()
	{
		base.MAwake();
		instance = this;
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		if (instance == this)
		{
			instance = null;
		}
	}

	protected override void OnOpen()
	{
		base.OnOpen();
		MessageDispatcher.AddListener("Network.br", OnBuddyRoom);
	}

	protected override void OnClose()
	{
		base.OnClose();
		MessageDispatcher.RemoveListener("Network.br", OnBuddyRoom);
	}

	/// <summary>
	/// Shows the card of the player inUserName and asks the server where they are.
	/// </summary>
	public void SetBuddyInfo(string inUserName)
	{
		_roomName = null;
		_userName = inUserName;
		IsOnMyServer = true;

		UserInfo userInfo = UserInfo.GetByUserName(inUserName);
		labelUserName.text = userInfo != null ? userInfo.GetUserName(true) : inUserName;

		BuddyXtHandler.RequestBuddyRoom(inUserName);
	}

	private void OnBuddyRoom(IMessage inMsg)
	{
		_roomName = (string)((DictionaryMessage)inMsg)["roomName"];

		int shardIndex = string.IsNullOrEmpty(_roomName) ? -1 : _roomName.LastIndexOf('#');
		IsOnMyServer = shardIndex < 0 || _roomName.Substring(shardIndex + 1) == UserInfo.Me.Shard.ToString();
	}

	/// <summary>
	/// Joins the room the player is in, once the server has said which: a den (a room name that
	/// starts with "den") through the den handler, as RoomXtHandler does.
	/// </summary>
	public void BtnClicked_JoinRoom()
	{
		if (string.IsNullOrEmpty(_roomName))
		{
			return;
		}
		if (_roomName.StartsWith("den"))
		{
			DenXtHandler.RequestJoinDen(_roomName, -1, false, true);
		}
		else
		{
			RoomXtHandler.RequestJoinBuddyRoom(_roomName);
		}
		Close();
	}

	public void BtnClicked_AddBuddy()
	{
		BuddyXtHandler.RequestBuddyAdd(_userName);
	}

	public void BtnClicked_RemoveBuddy()
	{
		BuddyXtHandler.RequestBuddyRemove(_userName);
	}

	public void BtnClicked_Block()
	{
		BuddyXtHandler.RequestBuddyBlock(_userName);
	}

	public void BtnClicked_Unblock()
	{
		BuddyXtHandler.RequestBuddyUnblock(_userName);
	}
}
