using FENSANOR.UI;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

/// <summary>
/// The in-world heads-up display: the player's name, the room's name, the count of avatars out on
/// treasure hunts and the loading marker. It is part of the UI that WindowManager holds; the last
/// one to wake is exposed statically.
/// </summary>
public partial class UI_HUD : UIWindow
{
	public static UI_HUD instance { get; private set; }

	public UILabel labelUsername;
	public UILabel labelRoomName;
	public UILabel labelRoomDescription;
	public UILabel labelTreasureHuntCount;
	public GameObject groupLoading;
	public GameObject groupVisible;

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

	public void Loading(bool inLoading)
	{
		SharedUtils.SetActiveUI(groupLoading, inLoading);
	}

	public void SetVisibility(bool inVisible)
	{
		SharedUtils.SetActiveUI(groupVisible, inVisible);
	}

	public void SetRoomName(string inName, string inDescription)
	{
		labelRoomName.text = inName;
		labelRoomDescription.text = inDescription;
	}

	public void UpdateUsernameLabel()
	{
		labelUsername.text = UserInfo.Me.User.GetUserName(true);
	}

	/// <summary>
	/// Shows how many of the player's avatars are out on a treasure hunt.
	/// </summary>
	public void UpdateTreasureHuntCount()
	{
		labelTreasureHuntCount.text = UserInfo.Me.User.AvatarList.FindAll(avatar => avatar.IsOnTreasureHunt).Count.ToString();
	}

	/// <summary>
	/// The texture the avatar viewer draws into when it renders to a texture (buddy cards).
	/// </summary>
	public RenderTexture renderTextureAvatarViewer;

	/// <summary>
	/// Accessories received since the player last looked, shown with the "new" burst in the
	/// wardrobe.
	/// </summary>
	public List<AvatarAccessoryInfo> newAccessories = new List<AvatarAccessoryInfo>();

	/// <summary>
	/// The accessory set the wardrobe last showed as complete, so its burst plays only once.
	/// </summary>
	public AvatarAccessorySetDef _currentAccessorySet = new AvatarAccessorySetDef();

	/// <summary>
	/// Opens or closes the full-screen input blocker window.
	/// </summary>
	public void ToggleInputBlocker(bool inOn)
	{
		if (inOn)
		{
			WindowManager.OpenWindow("UI_Window_InputBlocker");
		}
		else
		{
			WindowManager.CloseWindow("UI_Window_InputBlocker");
		}
	}

	/// <summary>
	/// The button that opens the den's customize mode; UI_DenCustomize shows it only once the den
	/// has loaded.
	/// </summary>
	public GameObject denCustomizeButton;

	/// <summary>
	/// The e-book placed in the den that the HUD knows of; null when there is none.
	/// </summary>
	public EBookSplash eBookSplash { get; private set; }

	/// <summary>
	/// Registers the den's e-book spawn point with the HUD.
	/// </summary>
	public void ExternalEBook(EBookSplash inEBookSplash)
	{
		eBookSplash = inEBookSplash;
	}

	/// <summary>
	/// The label that shows while the client is in smoke (release-candidate) mode.
	/// </summary>
	public UILabel labelSmokeMode;

	private const string ChatWindowID = "UI_Window_Chat";
	private const string BubbleChatWindowID = "UI_Window_BubbleChat";
	private const string EmoteWindowID = "Window_Actions";

	/// <summary>
	/// On desktop, Enter opens the typed chat while this is on; the chat window turns it off for a
	/// moment as it closes, so the Enter that sent a line does not open chat again.
	/// </summary>
	public bool chatOnEnter = true;

	/// <summary>
	/// The close buttons shown over the chat and bubble chat buttons while their window is open.
	/// </summary>
	public GameObject groupChatCloseButton;
	public GameObject groupBubbleChatCloseButton;

	/// <summary>
	/// The click bounce of the chat and bubble chat buttons.
	/// </summary>
	public TweenScale tweenClickChat;
	public TweenScale tweenClickBubbleChat;

	public override void MUpdate()
	{
		base.MUpdate();

		if (chatOnEnter && !Application.isMobilePlatform && Input.GetKeyDown(KeyCode.Return))
		{
			UIWindow chat = WindowManager.GetWindow(ChatWindowID);
			if (chat == null || !chat.IsOpen)
			{
				WindowManager.OpenWindow(ChatWindowID);
			}
		}
	}

	#region Chat windows
	public void BtnClicked_Settings()
	{
		WindowManager.OpenWindow("UI_Settings");
	}

	/// <summary>
	/// The chat button: opens the typed chat, or closes it when it is open.
	/// </summary>
	public void BtnClicked_Chat()
	{
		ToggleWindow(ChatWindowID);
	}

	/// <summary>
	/// The bubble chat button: opens the preset chat, or closes it when it is open.
	/// </summary>
	public void BtnClicked_BubbleChat()
	{
		ToggleWindow(BubbleChatWindowID);
	}

	/// <summary>
	/// The mail button: opens the inbox.
	/// </summary>
	public void BtnClicked_Mail()
	{
		WindowManager.OpenWindow("UI_Inbox");
	}

	/// <summary>
	/// The emote button: opens the actions menu, or closes it when it is open.
	/// </summary>
	public void BtnClicked_Actions()
	{
		ToggleWindow(EmoteWindowID);
	}

	private void ToggleWindow(string inWindowID)
	{
		UIWindow window = WindowManager.GetWindow(inWindowID);
		if (window != null && (window.IsOpen || window.IsOpening))
		{
			window.Close();
		}
		else
		{
			WindowManager.OpenWindow(inWindowID);
		}
	}

	public void CloseChatWindow()
	{
		WindowManager.CloseWindow(ChatWindowID);
	}

	public void CloseBubbleChatWindow()
	{
		WindowManager.CloseWindow(BubbleChatWindowID);
	}

	public void CloseEmoteWindow()
	{
		WindowManager.CloseWindow(EmoteWindowID);
	}

	public void ToggleChatCloseButton(bool inOn)
	{
		SharedUtils.SetActiveUI(groupChatCloseButton, inOn);
	}

	public void ToggleBubbleChatCloseButton(bool inOn)
	{
		SharedUtils.SetActiveUI(groupBubbleChatCloseButton, inOn);
	}

	public void PlayClickTween_Chat()
	{
		UIUtils.PlayTweenGroup(tweenClickChat);
	}

	public void PlayClickTween_BubbleChat()
	{
		UIUtils.PlayTweenGroup(tweenClickBubbleChat);
	}
	#endregion

	/// <summary>
	/// The tween group the HUD's inventory buttons play when an item is added to them.
	/// </summary>
	private const int TweenGroupInventoryAdded = 1;

	public GameObject buttonInventoryClothing;
	public GameObject buttonInventoryDenItem;

	/// <summary>
	/// Den items and dens received since the player last looked, shown as "new" in the den lists.
	/// </summary>
	public List<DenAccessoryInfo> newDenItems = new List<DenAccessoryInfo>();
	public List<DenRoomItemInfo> newDens = new List<DenRoomItemInfo>();

	/// <summary>
	/// Brings the HUD back after a full-screen window.
	/// </summary>
	public void TweenIn()
	{
		SetVisibility(true);
	}

	/// <summary>
	/// Takes the HUD away while a full-screen window is up.
	/// </summary>
	public void TweenOut()
	{
		SetVisibility(false);
	}

	/// <summary>
	/// Plays the "added" effect on the clothing inventory button.
	/// </summary>
	public void PlayInventoryAddedClothing()
	{
		UIUtils.PlayTweenGroup(buttonInventoryClothing, TweenGroupInventoryAdded);
	}

	/// <summary>
	/// Plays the "added" effect on the den inventory button.
	/// </summary>
	public void PlayInventoryAddedDenItem()
	{
		UIUtils.PlayTweenGroup(buttonInventoryDenItem, TweenGroupInventoryAdded);
	}

	public void BtnClicked_TreasureHuntMap()
	{
		WindowManager.OpenWindow("UI_Window_TreasureHuntMap");
	}

	#region Window buttons
	public void BtnClicked_Map()
	{
		WindowManager.OpenWindow("UI_Map");
	}

	public void BtnClicked_DenMap()
	{
		WindowManager.OpenWindow("UI_Map_Dens");
	}

	public void BtnClicked_Parties()
	{
		WindowManager.OpenWindow("UI_Window_Parties");
	}

	public void BtnClicked_AvatarSwitch()
	{
		WindowManager.OpenWindow("UI_Window_AvatarSwitch");
	}

	/// <summary>
	/// The clothing inventory button: opens the avatar customizer.
	/// </summary>
	public void BtnClicked_InventoryClothing()
	{
		WindowManager.OpenWindow("UI_Window_AvatarCustomize");
	}

	public void BtnClicked_DenCustomize()
	{
		WindowManager.OpenWindow("UI_Window_DenCustomize");
	}

	public void BtnClicked_Buddies()
	{
		WindowManager.OpenWindow("UI_BuddyList");
	}

	/// <summary>
	/// The new mail button: opens the buddy list that picks whom to write to.
	/// </summary>
	public void BtnClicked_NewMail()
	{
		WindowManager.OpenWindow("UI_Window_BuddySelect");
	}

	public void BtnClicked_JamCam()
	{
		WindowManager.OpenWindow("UI_Window_JamCam");
	}
	#endregion
}
