using System.Collections.Generic;
using UnityEngine;
using System;
using FENSANOR.NGUI;

/// <summary>
/// Picks an avatar: for a new account, or to buy another. The open one is exposed statically.
/// </summary>
public partial class UI_Window_AvatarCreate : UIWindow
{
	/// <summary>
	/// What the avatar is being picked for.
	/// </summary>
	[Serializable]
	public class SelectionMode
	{
		public enum Mode
		{
			AccountCreation,
			Purchase
		}

		public Mode mode;
	}

	public static UI_Window_AvatarCreate instance { get; private set; }

	public SelectionMode selectionMode = new SelectionMode();

	protected override void OnOpen()
	{
		instance = this;
	}

	protected override void OnCloseComplete()
	{
		instance = null;
	}

	/// <summary>
	/// Picks the avatar of a new guest account, from every unlocked avatar.
	/// </summary>
	public void SetCreateAccountMode()
	{
		selectionMode.mode = SelectionMode.Mode.AccountCreation;
		ApplyModeBasedSettings();
		BuildButtons();
	}

	/// <summary>
	/// The camera that films the avatar on show.
	/// </summary>
	[Serializable]
	public class CreateCamera
	{
		public Camera camera;
	}

	public CreateCamera cam = new CreateCamera();
	/// <summary>
	/// Set when the avatar switch window opened this one to add an avatar.
	/// </summary>
	public bool cameFromSwitchWindow;

	public GameObject groupUI;
	public GameObject[] groupAccountCreationOnly = new GameObject[0];
	public GameObject[] groupPurchaseOnly = new GameObject[0];
	public Transform avatarParent;
	public UILabel labelAvatarName;

	private List<AvatarDef> _avatarDefs = new List<AvatarDef>();
	private int _avatarIndex;
	private CreateAccountInfo _createAccountInfo;

	/// <summary>
	/// Shows the controls of the current mode only.
	/// </summary>
	public void ApplyModeBasedSettings()
	{
		SharedUtils.SetActiveUIGroup(groupAccountCreationOnly, selectionMode.mode == SelectionMode.Mode.AccountCreation);
		SharedUtils.SetActiveUIGroup(groupPurchaseOnly, selectionMode.mode == SelectionMode.Mode.Purchase);
	}

	/// <summary>
	/// Offers inDefs, or, without a list, every unlocked avatar (when buying, only those the player
	/// does not own yet), and shows the first.
	/// </summary>
	public void BuildButtons(List<AvatarDef> inDefs = null)
	{
		if (inDefs == null)
		{
			inDefs = ChartDataObject<AvatarDef, AvatarChartData>.instance.defList.FindAll(def => def.isUnlocked
				&& (selectionMode.mode == SelectionMode.Mode.AccountCreation || !UserInfo.Me.User.AvatarList.Exists(info => info.defID == def.defID)));
		}
		_avatarDefs = inDefs;
		_avatarIndex = 0;
		ShowAvatar();
	}

	/// <summary>
	/// Hides the picker while the name window is over it.
	/// </summary>
	public void HideUI(bool inHide)
	{
		SharedUtils.SetActiveUI(groupUI, !inHide);
	}

	/// <summary>
	/// Plays the picker's controls in (true) or out (false).
	/// </summary>
	public void TweenLogInOut(bool inIn)
	{
		UIUtils.PlayTweenGroup(gameObject, 1, inIn);
	}

	public void BtnClicked_Next()
	{
		if (_avatarDefs.Count == 0)
		{
			return;
		}
		_avatarIndex = (_avatarIndex + 1) % _avatarDefs.Count;
		ShowAvatar();
	}

	public void BtnClicked_Prev()
	{
		if (_avatarDefs.Count == 0)
		{
			return;
		}
		_avatarIndex = (_avatarIndex + _avatarDefs.Count - 1) % _avatarDefs.Count;
		ShowAvatar();
	}

	/// <summary>
	/// Takes the avatar on show and goes on to naming it.
	/// </summary>
	public void BtnClicked_Choose()
	{
		if (_avatarDefs.Count == 0)
		{
			return;
		}
		// An avatar the player cannot afford gets the store's popup of the gems it needs.
		if (selectionMode.mode == SelectionMode.Mode.Purchase && !UserInfo.Me.CanAfford(_avatarDefs[_avatarIndex]))
		{
			StoreManager.PurchaseItem(_avatarDefs[_avatarIndex]);
			return;
		}
		TweenLogInOut(false);
		UI_Window_CreateAName nameWindow = WindowManager.OpenWindow("UI_Window_CreateAName") as UI_Window_CreateAName;
		if (nameWindow != null)
		{
			nameWindow.OnNameSelected = OnNameSelected;
		}
	}

	public void BtnClicked_Back()
	{
		Close();
		if (cameFromSwitchWindow)
		{
			cameFromSwitchWindow = false;
			WindowManager.OpenWindow("UI_Window_AvatarSwitch");
		}
	}

	private void ShowAvatar()
	{
		SharedUtils.DestroyChildren(avatarParent);
		if (_avatarDefs.Count == 0)
		{
			return;
		}
		AvatarDef def = _avatarDefs[_avatarIndex];
		labelAvatarName.text = LocalizationChartData.GetString(def.localizedNameID);
		GCR.instance.StartCoroutine(SharedUtils.SpawnAvatar(AvatarInfo.CreateDefault(def), avatarParent, true, true, null));
		if (!string.IsNullOrEmpty(def.UISelectionSound))
		{
			SingletonManagerBase<AudioManager>.instance.PlaySound(def.UISelectionSound);
		}
	}

	/// <summary>
	/// The name is chosen: buys the avatar ("ab"), or creates the guest account with it ("lcg").
	/// </summary>
	private void OnNameSelected(string inName, string inNameDefID1, string inNameDefID2, string inNameDefID3)
	{
		AvatarDef def = _avatarDefs[_avatarIndex];
		if (selectionMode.mode == SelectionMode.Mode.Purchase)
		{
			MessageDispatcher.AddListener("Network.aa", OnAvatarBought);
			AvatarXtHandler.RequestAvatarAdd(def.defID, inNameDefID1, inNameDefID2, inNameDefID3);
			return;
		}
		_createAccountInfo = new CreateAccountInfo();
		_createAccountInfo.avDefID = def.defID;
		_createAccountInfo.avNameDefID1 = inNameDefID1;
		_createAccountInfo.avNameDefID2 = inNameDefID2;
		_createAccountInfo.avNameDefID3 = inNameDefID3;
		MessageDispatcher.AddListener("Network.OnSfsLogin", OnAccountZoneLogin);
		MessageDispatcher.AddListener("Network.lcg", OnCreateGuestAccount);
		NetworkManager.LoginToCreateAccount();
	}

	/// <summary>
	/// The server's answer to the buy ("ab"): the picker goes, back to the avatar switch window when
	/// it came from there, which lists the new avatar; a bought one is paid from the gems, a refused
	/// one is told.
	/// </summary>
	private void OnAvatarBought(IMessage inMsg)
	{
		MessageDispatcher.RemoveListener("Network.aa", OnAvatarBought);
		if (!(bool)((DictionaryMessage)inMsg)["success"])
		{
			WindowManager.QueuePopupOK(LocalizationChartData.GetString("17093"), string.Empty);
		}
		else
		{
			// The answer carries no balance: the avatar cost its def's price.
			MessageDispatcher.SendDictionaryMessage("Network.cu", "currencyBalance", UserInfo.Me.Gems - _avatarDefs[_avatarIndex].storeCost, "currencyType", CurrencyType.Gems);
		}
		BtnClicked_Back();
	}

	/// <summary>
	/// Logged in to the account zone: asks for the new guest account.
	/// </summary>
	private void OnAccountZoneLogin(IMessage inMsg)
	{
		MessageDispatcher.RemoveListener("Network.OnSfsLogin", OnAccountZoneLogin);
		DictionaryMessage msg = (DictionaryMessage)inMsg;
		if ((bool)msg["success"])
		{
			CreateAccountXtHandler.RequestCreateGuestAccount(_createAccountInfo);
		}
		else
		{
			MessageDispatcher.RemoveListener("Network.lcg", OnCreateGuestAccount);
			WindowManager.QueuePopupOK((string)msg["error"], string.Empty);
		}
	}

	/// <summary>
	/// The guest account exists: logs in to it with the token the server gave; the login window
	/// takes the answer as its own login's (saves the account, then on to the world).
	/// </summary>
	private void OnCreateGuestAccount(IMessage inMsg)
	{
		MessageDispatcher.RemoveListener("Network.lcg", OnCreateGuestAccount);
		DictionaryMessage msg = (DictionaryMessage)inMsg;
		CreateGuestAccountStatus status = (CreateGuestAccountStatus)msg["status"];
		if (status != CreateGuestAccountStatus.Success)
		{
			WindowManager.QueuePopupOK(status.ToString(), string.Empty);
			return;
		}
		Close();
		MessageDispatcher.AddListener("OnLogin", ((UI_Window_Account_Login)WindowManager.GetWindow("UI_Window_Account_Login")).OnNetworkLogin);
		NetworkManager.LoginWithGameAuthToken((string)msg["userName"], (string)msg["token"]);
	}
}
