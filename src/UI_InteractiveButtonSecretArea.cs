/*
 * Shows the button on a level gate that asks for a secret avatar, and decides what a tap on it
 * does. MAwake takes the gate's first secret avatar id as the primary avatar. It hides the button
 * when that avatar is tied to a calendar that is not available, and otherwise loads the avatar's
 * icon. A tap lets a valid local avatar exit to the level. Otherwise it opens a yes/no switch
 * popup if the user owns any of the gate's secret avatars, or the required-avatar popup if not.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENSANOR.NGUI;

[ManagedBehaviourManager("WindowManager")]
public class UI_InteractiveButtonSecretArea : UI_InteractiveButton
{
	public UITexture avatarIcon;
	
	/// <summary>
	/// Found with GetComponentInParent in MAwake, so the button must sit under a LevelGate, and
	/// every other method reads it.
	/// </summary>
	LevelGate _parentGate;
	
	/// <summary>
	/// Always index 0 of the gate's secretAvatarIds, so the icon and the popup texts name only that
	/// avatar, even when the gate accepts several.
	/// </summary>
	string _primaryID;
	
	AvatarDef _primaryDef;

	
	
	public override void MAwake()
	{
		base.MAwake();
		
		// GetComponentInParent also finds a LevelGate on this same object.
		_parentGate = GetComponentInParent<LevelGate>();
		_primaryID = _parentGate.secretAvatarIds[0];
		_primaryDef = AvatarChartData.GetDefWithDefID(_primaryID, true);
		
		// if the first avatarId is for a calendar
		// and that calendar isn't available
		// then hide this button
		
		bool showButton = true;

		// A primary avatar that is null or has no calendar reference leaves the button shown. A
		// calendar id with no matching CalendarDef also leaves it shown, so only a found,
		// unavailable calendar hides it.
		if (_primaryDef != null && !string.IsNullOrEmpty(_primaryDef.calendarRef ))
		{
			CalendarDef calendarDef = CalendarChartData.GetDefWithDefID(_primaryDef.calendarRef, true);
			if (calendarDef != null && calendarDef.isAvailable == false)
				showButton = false;
		}

		SharedUtils.SetActiveUI(gameObject, showButton);

		if (showButton == true)
		{
			// The icon is loaded only for a shown button. A hidden button never starts the
			// coroutine.
			SetIcon();
		}
	}
	
	
	
	// Sets whether or not the button scales up/shrinks on touch
	public override bool AllowButtonTween()
	{
		// Teleport gates never tween and SecretAreaTeleport gates always do. SecretAreaObstacle
		// gates tween only while the local avatar is not a valid secret avatar, so an obstacle the
		// player can pass stays still. Any other gate type falls through to false.
		switch (_parentGate.type)
		{
			case LevelGateType.Teleport:
				return false;
			case LevelGateType.SecretAreaTeleport:
				return true;
			case LevelGateType.SecretAreaObstacle:
				return !_parentGate.IsLocalAValidSecretAvatar();
		}
		
		return false;
	}
	
	
	void SetIcon()
	{
		// Runs on the GCR instance rather than on this object, so deactivating this button does
		// not stop the load partway.
		GCR.instance.StartCoroutine(SetAvatarIcon());
	}
	
	
	IEnumerator SetAvatarIcon()
	{	
		// An icon that already has a texture is left untouched.
		if (avatarIcon.mainTexture == null)
		{
			// Waits one frame at a time until both chart singletons exist, because the defs below
			// are read from them.
			while (AvatarChartData.instance == null || ImageChartData.instance == null)
			{
				yield return null;
			}
			
			if (_primaryDef == null)
			{
				Dbg.LogError("Unable to find Avatar with ID: " + _primaryID);
				// Hides the whole button when the primary avatar id matched no def. A missing
				// image only logs and leaves the button shown without an icon.
				SharedUtils.SetActiveUI(gameObject, false);
				yield break;
			}
			
			ImageDef imageDef = ImageChartData.GetDefWithDefID(_primaryDef.iconDefID, true);
			
			if (imageDef == null)
			{
				Dbg.LogError("Unable to find Image with ID: " + _primaryDef.iconDefID);
				yield break;
			}
			
			SharedUtils.SetIconUsingImageDef(imageDef, avatarIcon);
		
		}
	}
	
	public override void BtnClicked()
	{
		base.BtnClicked();
		
		// A valid local avatar skips every popup and leaves through the gate at once.
		if (_parentGate.IsLocalAValidSecretAvatar())
		{
			_parentGate.ExitToLevel();
			return;
		}
		
		// load up a popup asking for the right avatar
		
		string avatarName = LocalizationChartData.GetString(_primaryDef.localizedNameID);
		
		string popupWantAvatar = LocalizationChartData.GetString("19922");
		// The avatar name is passed as the format argument to the localized template.
		string modifiedWantAvatar = string.Format(popupWantAvatar, avatarName);
		
		string popupHasAvatar = LocalizationChartData.GetString("19921");
		string modifiedHasAvatar = string.Format(popupHasAvatar, avatarName);
		
		// Checks all of the gate's secret avatar ids, not only the primary one. Owning any one of
		// them leads to the switch prompt.
		bool hasAvatar = UserInfo.Me.HasAvatarOfAnyType(_parentGate.secretAvatarIds);
		
		if (hasAvatar == true)
		{
			string okStr = LocalizationChartData.GetString("28165");
			string noStr = LocalizationChartData.GetString("28219");
			
			// The has-avatar text is passed first and the want-avatar text second. SwitchToAvatar
			// receives the player's answer.
			WindowManager.QueuePopupYesNo(modifiedHasAvatar, modifiedWantAvatar, SwitchToAvatar, okStr, noStr);
		}
		else
		{
			// The popup is set up in the callback once the window has been opened, not here.
			WindowManager.OpenWindow("UI_Popup_RequiredAvatar", OnRequiredPopupDownloaded);
		}
		
	}
	
	void OnRequiredPopupDownloaded(FENSANOR.NGUI.UIWindow inWindow)
	{
		UI_Popup_RequiredAvatar popup = inWindow as UI_Popup_RequiredAvatar;
		
		// Builds the same two texts again because this runs later, from the OpenWindow callback.
		// Note that popup.Setup takes the want text before the has text.
		string avatarName = LocalizationChartData.GetString(_primaryDef.localizedNameID);
		
		string popupHasAvatar = LocalizationChartData.GetString("19921");
		string modifiedHasAvatar = string.Format(popupHasAvatar, avatarName);
		
		string popupWantAvatar = LocalizationChartData.GetString("19922");
		string modifiedWantAvatar = string.Format(popupWantAvatar, avatarName);
		
		popup.Setup(_parentGate, modifiedWantAvatar, modifiedHasAvatar);
	}
	
	void GotoAvatarStore(string inMessage)
	{
		if (inMessage == "btn_yes")
		{
			UI_HUD.instance.Loading(true);
			WindowManager.OpenWindow("UI_Window_AvatarCreate", SetupAvatarCreate);
		}
	}
		
	void SetupAvatarCreate(FENSANOR.NGUI.UIWindow window)
	{
		if (UI_Window_AvatarCreate.instance != null)
		{
			List<AvatarDef> avatarDefs = new List<AvatarDef>();
			
			UI_Window_AvatarCreate.instance.selectionMode.mode = UI_Window_AvatarCreate.SelectionMode.Mode.Purchase;
				
			UI_Window_AvatarCreate.instance.ApplyModeBasedSettings();
			

			avatarDefs = AvatarChartData.GetDefsWithDefIDs(_parentGate.secretAvatarIds, true);
			UI_Window_AvatarCreate.instance.BuildButtons(avatarDefs);
		}
	}

	/// <summary>
	/// Only the "btn_yes" answer opens the avatar switch window. Any other message does nothing.
	/// </summary>
	void SwitchToAvatar(string inMessage)
	{
		if (inMessage == "btn_yes")
		{         
            WindowManager.OpenWindow("UI_Window_AvatarSwitch", null);
		}
	}


}
