/*
 * Runs a settings window that edits a local copy of the player's preferences and writes it back on
 * close. On enable, SetUserVars(true) copies values from UserInfo.Me into private fields and the
 * audio sliders read the AudioManager volumes. The toggle buttons only change those fields, and
 * MUpdate shows the matching on or off groups each frame. Volumes reach AudioManager live in
 * MUpdate and again on disable, while the other preferences are written by SetUserVars(false) only
 * from BtnClicked_Close. Buttons that open other windows show a loading group until that window's
 * callback arrives.
 */
using System;
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Settings : UIWindow
{
	public UILabel labelWorld;

	[Header( "Scroll" )]
	public UIScrollView scrollView;
	
	[Header( "Username" )]
	public UILabel labelUsername;
	
	[Header( "Version" )]
	public UILabel labelVersion;
	
	[Header( "DenLock" )]
	public GameObject groupDenLocked;
	public GameObject groupDenUnlocked;
	/// <summary>
	/// Local copy of UserInfo.Me.IsMyDenPrivate; SetUserVars does not write it back, but
	/// BtnClicked_Close sends it through DenXtHandler when it differs.
	/// </summary>
	private bool _denLocked = false;
	
	[Header( "Doorbell" )]
	public GameObject groupDoorbellOn;
	bool doorbell_isOn = false;
	
	[Header( "Sliders" )]
	public UISlider sliderMusic;
	public GameObject groupSliderMusicZero;
	
	public UISlider sliderFX;
	public GameObject groupSliderFXZero;
	
	[Header( "BuddyRequests" )]
	public GameObject groupBuddyRequestsOn;
	public GameObject groupBuddyRequestsOff;

	[Header( "GameInvites" )]
	public GameObject groupGameInvitesOn;
	public GameObject groupGameInvitesOff;

	[Header( "NameBadges" )]
	public UILabel labelBadgeSettingAvatarName;
	public UILabel labelBadgeSettingUsername;
	public GameObject groupBadgeSettingAvatarName;
	public GameObject groupBadgeSettingUserName;

	[Header( "ChatBubbleUsername" )]
	public GameObject groupUsernameOnChatBubblesOn;
	public GameObject groupUsernameOnChatBubblesOff;

	[Header( "FirstOpenWorld" )]
	public GameObject groupFirstOpenWorldOn;
	public GameObject groupFirstOpenWorldOff;
	bool firstOpenWorld = false;
	
	[Header( "isguest" )]
	public GameObject groupManageAccount;
	public GameObject groupCreateAccount;

	[Header( "Other" )]
	public bool badgeIsUsername = false;
	public bool usernameOnChatBubbles = false;
	bool receiveBuddyRequests = false;
	private bool receiveGameInvites = false;
	
	[Header( "Loading" )]
	public GameObject groupLoading;

	public override void MStart()
	{
		base.MStart();
		doorbell_isOn = true;
		
		// The version label is a localized prefix, a space, then the GlobalSettingsManager
		// version.
		labelVersion.text = LocalizationChartData.GetString("17916") + " " + SingletonManagerBase<GlobalSettingsManager>.instance.version.ToString();
	}

	public override void MOnEnable()
	{
		base.MOnEnable();
		
		// Sliders start at the current AudioManager volumes, so MUpdate has nothing to push until
		// the player moves one.
		sliderFX.value = SingletonManagerBase<AudioManager>.instance.SoundVolume;
		sliderMusic.value = SingletonManagerBase<AudioManager>.instance.MusicVolume;
		
		SetUserVars(true);
		UpdateName();
	}
	
	protected override void OnOpen()
	{
		base.OnOpen();
		UI_HUD.instance.Loading( false );
	}
	
	/// <summary>
	/// true copies UserInfo.Me into the window's fields; false copies them back and broadcasts
	/// OnBadgeSettingChange. The den lock is read here but written only through BtnClicked_Close.
	/// </summary>
	private void SetUserVars(bool inSetLocal)
	{
		if (inSetLocal)
		{
			badgeIsUsername = UserInfo.Me.BadgeIsUserName;
			receiveBuddyRequests = UserInfo.Me.AllowBuddyRequests;
			receiveGameInvites = UserInfo.Me.AllowGameInvites;
			usernameOnChatBubbles = UserInfo.Me.UserNameChatBubble;
			firstOpenWorld = UserInfo.Me.FirstOpenWorld;
			_denLocked = UserInfo.Me.IsMyDenPrivate;
		}
		else
		{
			UserInfo.Me.UserNameChatBubble = usernameOnChatBubbles;
			UserInfo.Me.BadgeIsUserName = badgeIsUsername;
			UserInfo.Me.AllowBuddyRequests = receiveBuddyRequests;
			UserInfo.Me.AllowGameInvites = receiveGameInvites;
			UserInfo.Me.FirstOpenWorld = firstOpenWorld;
			
			// Sent after every write-back, whether or not the badge setting changed.
			MessageDispatcher.SendMessage("OnBadgeSettingChange");
		}
	}
	
	public override void MOnDisable()
	{
		base.MOnDisable();
		
		// Volumes are saved on disable as well as each frame; the null check skips this when no
		// AudioManager instance exists.
		if ( SingletonManagerBase<AudioManager>.instance != null )
		{
			SingletonManagerBase<AudioManager>.instance.SoundVolume = sliderFX.value;
			SingletonManagerBase<AudioManager>.instance.MusicVolume = sliderMusic.value;
		}
		
		if (UI_ChatHistory.instance != null)
		{
			UI_ChatHistory.instance.SetChatHistoryUsernameOrAvatarName();
		}
	}

	public override void MUpdate()
	{
		base.MUpdate();
		
		// Each pair shows one group of the two, driven by the local field rather than UserInfo.Me,
		// so unsaved toggles show at once.
		SharedUtils.SetActiveUI(groupDenLocked		, _denLocked == true);
		SharedUtils.SetActiveUI(groupDenUnlocked	, _denLocked == false);

		SharedUtils.SetActiveUI(groupBuddyRequestsOn, receiveBuddyRequests == true);
		SharedUtils.SetActiveUI(groupBuddyRequestsOff, receiveBuddyRequests == false);
		
		SharedUtils.SetActiveUI(groupGameInvitesOn, receiveGameInvites == true);
		SharedUtils.SetActiveUI(groupGameInvitesOff, receiveGameInvites == false);
		
		SharedUtils.SetActiveUI(groupUsernameOnChatBubblesOn, usernameOnChatBubbles == true);
		SharedUtils.SetActiveUI(groupUsernameOnChatBubblesOff, usernameOnChatBubbles == false);

		// Inverted relative to the other pairs: the avatar-name group shows when badgeIsUsername
		// is false.
		SharedUtils.SetActiveUI(groupBadgeSettingAvatarName, badgeIsUsername == false);
		SharedUtils.SetActiveUI(groupBadgeSettingUserName, badgeIsUsername == true);
		
		SharedUtils.SetActiveUI(groupFirstOpenWorldOn,		 firstOpenWorld == true);
		SharedUtils.SetActiveUI(groupFirstOpenWorldOff,		 firstOpenWorld == false);

		if ( SingletonManagerBase<AudioManager>.instance != null )
		{
			// Writes only when slider and manager differ, so dragging a slider changes the volume
			// while the window is open.
			if (SingletonManagerBase<AudioManager>.instance.MusicVolume != sliderMusic.value)
			{
				SingletonManagerBase<AudioManager>.instance.MusicVolume = sliderMusic.value;
			}
			
			if (SingletonManagerBase<AudioManager>.instance.SoundVolume != sliderFX.value)
			{
				SingletonManagerBase<AudioManager>.instance.SoundVolume = sliderFX.value;
			}
		}

		// Guests see the create-account group, other users the manage-account group.
		SharedUtils.SetActiveUI(groupManageAccount, !UserInfo.Me.IsGuest);
        SharedUtils.SetActiveUI(groupCreateAccount, UserInfo.Me.IsGuest);
    }
	
	public void BtnClicked_World()
	{
	}
	
	public void BtnClicked_Close()
	{
		// Writes the local preferences to UserInfo.Me before closing; closing through other paths
		// such as logout skips this, though volumes are still saved in MOnDisable.
		SetUserVars(false);

		// A den lock request is sent only when the local value differs from the stored one.
		if (UserInfo.Me.IsMyDenPrivate != _denLocked)
		{
			DenXtHandler.RequestDenLockSet(_denLocked, true);
		}

		Close();
	}

	public void BtnClicked_ToggleDoorbell()
	{
		doorbell_isOn = !doorbell_isOn;
	}
	
	public void BtnClicked_ToggleDenLockOn()
	{
		_denLocked = true;
	}

	public void BtnClicked_ToggleDenLockOff()
	{
		_denLocked = false;
	}

	public void BtnClicked_ToggleBuddyRequestsOn()
	{
		receiveBuddyRequests = true;
	}
	
	public void BtnClicked_ToggleBuddyRequestsOff()
	{
		receiveBuddyRequests = false;
	}

	public void BtnClicked_ToggleGameInvitesOn()
	{
		receiveGameInvites = true;
	}
	
	public void BtnClicked_ToggleGameInvitesOff()
	{
		receiveGameInvites = false;
	}
	
	public void BtnClicked_ToggleUsernameOnChatBubblesOn()
	{
		usernameOnChatBubbles = true;
	}
	
	public void BtnClicked_ToggleUsernameOnChatBubblesOff()
	{
		usernameOnChatBubbles = false;
	}
	
	public void BtnClicked_FirstOpenWorldOn()
	{
		firstOpenWorld = true;
	}
	
	public void BtnClicked_FirstOpenWorldOff()
	{
		firstOpenWorld = false;
	}

	public void BtnClicked_LogOut()
	{
		// Queues a yes/no confirmation; OnConfirmLogOut receives the name of the pressed button.
		WindowManager.QueuePopupYesNo(LocalizationChartData.GetString("17697"),string.Empty,OnConfirmLogOut,LocalizationChartData.GetString("17520"), LocalizationChartData.GetString("2561"));
	}
	
	private void OnConfirmLogOut(string inButton)
	{
		// Only "btn_yes" logs out; any other button name leaves the window open.
		if(inButton == "btn_yes")
		{
			Close();
			SharedUtils.CoreReset(SplashError.NONE);
		}
	}

	public void UpdateName()
	{
		// The same username fills the header and the badge option label; the other badge option
		// shows the local avatar's localized name.
		labelUsername.text = UserInfo.Me.User.GetUserName(true);
		
		labelBadgeSettingUsername.text = UserInfo.Me.User.GetUserName(true);
		labelBadgeSettingAvatarName.text = Avatar_Local.instance.info.LocalizedName;
	}
	
	/// <summary>
	/// The open-window buttons turn this on and OnWindowDownloaded turns it off.
	/// </summary>
	public void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI( groupLoading, inValue );
	}
	
	public void BtnClicked_Feedback()
	{
		Loading(true);
		WindowManager.OpenWindow("UI_Window_Feedback", OnWindowDownloaded);
	}
	
	public void BtnClicked_Help()
	{
		Loading(true);
		WindowManager.OpenWindow("UI_Window_Help", OnWindowDownloaded);
	}
	
	/// <summary>
	/// Shared callback for each window opened from here; it only hides the loading group and
	/// ignores the window passed in.
	/// </summary>
	private void OnWindowDownloaded(UIWindow inWindow)
	{
		Loading(false);
	}
	
	/// <summary>
	/// Badge toggles follow the same pattern as the other options: they set the local field, which
	/// is saved on close.
	/// </summary>
	public void ToggleBadgeSettingUsernameOn()
	{
		badgeIsUsername = true;
	}
	
	public void ToggleBadgeSettingUsernameOff()
	{
		badgeIsUsername = false;
	}
	
	public void BtnClicked_ManageAccount()
	{
		string url = LocalizationChartData.GetString("28251");
		// The account management URL comes from localization data and is handed to a parent
		// challenge window rather than opened directly.
		UI_Window_ParentChallenge.Open( UI_Window_ParentChallenge.EChallengeType.URL, this, url );
	}
	
	public void BtnClicked_CreateAccount()
	{
		Loading(true);
		WindowManager.OpenWindow("UI_Window_Account_Register", OnWindowDownloaded);
	}
	
	public void OnMusicSliderValueChanged()
	{
		// Shows the zero-volume group only when the slider is exactly 0.
		SharedUtils.SetActiveUI( groupSliderMusicZero, sliderMusic.value == 0.0f);
	}

	public void OnFXSliderValueChanged()
	{
		SharedUtils.SetActiveUI( groupSliderFXZero, sliderFX.value == 0.0f);
	}

	public void BtnClicked_RedeemCode()
	{
		Loading(true);
		WindowManager.OpenWindow("UI_Window_CodeRedemption", OnWindowDownloaded);
	}
}
