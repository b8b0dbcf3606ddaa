using UnityEngine;
using System;

[ManagedBehaviourManager("WindowManager")]
public class UI_Btn_Party : ManagedBehaviour
{
	private PartyManager.PartyInfo _partyInfo;
	
	public UILabel labelPartyName;
	public UILabel labelTimeUntilPary;
	public UITexture background;
	public GameObject groupTimeUntilParty;
	public GameObject groupGoNowButton;
	public GameObject loading;
	
	private bool _partyAvailable = false;
	private bool _loading = false;

	/// <summary>
	/// The group game object for the associated party that should be shown, based on the label name displayed
	/// </summary>
	private Transform partyGroup;

	private UITweener[] tweenedObjects = null;
	
	/// <summary>
	/// Sets the name and starts the background download. Finding the party group waits for
	/// BackgroundDownloaded.
	/// </summary>
	public void Setup(PartyManager.PartyInfo inPartyInfo)
	{
		_partyInfo = inPartyInfo;
		
		string locName = LocalizationChartData.GetString(_partyInfo.partyDef.localizedName);
		labelPartyName.text = locName;
		
		SharedUtils.SetIconUsingImageDefID(_partyInfo.partyDef.imageRef, background, SharedUtils.EImageQuality.HQ, BackgroundDownloaded);
		
		// Set the font color if it exists. 
		// Doesn't always because some of these lack the prefab with the expected group & label
		if(_partyInfo != null && _partyInfo.partyDef != null)
		{
			labelTimeUntilPary.color = _partyInfo.partyDef.fontColorTimer;
		}
	}
	

	/// <summary>
	/// Looks for a child named after the party def. If found, it is shown and its tweens are cached
	/// for MUpdate. If not, the plain name label is shown instead.
	/// </summary>
	private void BackgroundDownloaded()
	{
		partyGroup = gameObject.transform.FindChildByName(_partyInfo.partyDef.defName);
		
		if(partyGroup != null)
		{
			SharedUtils.SetActiveUI(partyGroup.gameObject, true);
			tweenedObjects = partyGroup.GetComponentsInChildren<UITweener>();
		}

		// If there isn't a group asset to show, immediately show the fallback label
		if(partyGroup == null)
		{
			SharedUtils.SetActiveUI(labelPartyName.gameObject, true);
			Dbg.LogError("Cannot Find Associated Party Group for " + labelPartyName.text);
		}
	}

	private void Loading(bool inLoading)
	{
		SharedUtils.SetActiveUI(loading, inLoading);
		_loading = inLoading;
	}
	
	/// <summary>
	/// The downloaded texture is released on disable, so the background must be fetched again by
	/// the next Setup.
	/// </summary>
	public override void MOnDisable()
	{
		base.MOnDisable ();
		
		if(background.mainTexture != null)
		{
			Resources.UnloadAsset(background.mainTexture);
			background.mainTexture = null;
		}
	}
	
	#region Buttons
	/// <summary>
	/// Clicks are ignored while loading.
	/// </summary>
	public void BtnClicked_GotoParty()
	{
		if(_loading)
		{
			return;
		}
		
		if(_partyAvailable)
		{
			// Many parties don't actually go to the its designated parent.  
			// Its avaiable level will change depending on the avatar you are currently using
			LevelDef level = LevelChartData.GetDefWithDefID(_partyInfo.partyDef.levelRef);
			bool isPartyAvatar = false;
			
			// An empty allowed-avatar list means any avatar may enter.
			if(level.allowedAvatars.Count > 0)
			{
				isPartyAvatar = UserInfo.Me.HasAvatarOfAnyType(level.allowedAvatars);
			}
			else
			{
				isPartyAvatar = true;
			}
			
			if(isPartyAvatar)
			{
				LevelManager.instance.LoadPartyLevel(_partyInfo.partyDef.defID);
			}
			else
			{
				// The popup is filled in only after it has loaded, in OnRequiredPopupDownloaded.
				WindowManager.OpenWindow("UI_Popup_RequiredAvatar", OnRequiredPopupDownloaded);
			}

		}
		else
		{
			WindowManager.QueuePopupOK(LocalizationChartData.GetString("18971"), LocalizationChartData.GetString("2571"));
		}
	}
	#endregion
	
	/// <summary>
	/// The message names the first allowed avatar. When several avatars are allowed and that name
	/// equals string "27583", string "2806" is used instead.
	/// </summary>
	private void OnRequiredPopupDownloaded(FENSANOR.NGUI.UIWindow inWindow)
	{
		UI_Popup_RequiredAvatar popup = WindowManager.GetWindow("UI_Popup_RequiredAvatar") as UI_Popup_RequiredAvatar;
		
		LevelDef level = LevelChartData.GetDefWithDefID(_partyInfo.partyDef.levelRef);
		AvatarDef avDef = AvatarChartData.GetDefWithDefID(level.allowedAvatars[0]);
		
		string avNames = LocalizationChartData.GetString(avDef.localizedNameID);
		
		if(level.allowedAvatars.Count > 1)
		{
			string defaultAvName = LocalizationChartData.GetString("27583");
			
			if(avNames == defaultAvName)
			{
				avNames = LocalizationChartData.GetString("2806");
			}
		}
		
		string msg = LocalizationChartData.Format("26385", avNames);
		
		popup.Setup(_partyInfo.partyDef, null, msg);
	}
	
	public override void MUpdate()
	{
		base.MUpdate ();
		
		// More than 0 minutes left means the party is upcoming. From 0 down to -25 minutes it is
		// available. Past -25 the parties window is asked to rebuild its buttons and the rest of
		// this update is skipped.
		DateTime now = SharedUtils.GetDate();
		DateTime startTime = _partyInfo.startTime;
	
		// Calculate number of minutes until party
		TimeSpan totalTime = (startTime - now);
		double minutesUntilParty = totalTime.TotalMinutes;
		if(minutesUntilParty <= 0)
		{
			if(minutesUntilParty < -25)
			{
				UI_Window_Parties windowParty = WindowManager.GetWindow("UI_Window_Parties") as UI_Window_Parties;
				if(windowParty != null)
				{
					windowParty.UpdateButtons();
				}
				return;
			}
			
			_partyAvailable = true;
		}
		else
		{
			_partyAvailable = false;
		}
		
		if(!_partyAvailable)
		{
			// Uses the Hours, Minutes and Seconds parts, not totals, so days are not shown. E.g. 1
			// h 1 min 30 s left gives "1 hr 1 min ".
			TimeSpan timeSpan = startTime - now;
            double totalHours = timeSpan.Hours;
            double totalMinutes = timeSpan.Minutes;
            double totalSeconds = timeSpan.Seconds;
			
			string timeAsString = string.Empty;
			
			if(totalHours > 0)
			{
				if(totalHours > 1)
				{
					timeAsString += totalHours.ToString("f0") + " hrs ";
				}
				else
				{
					timeAsString += totalHours.ToString("f0") + " hr ";
				}
			}
			
			if(totalMinutes > 0)
			{
				if(totalMinutes > 1)
				{
					timeAsString += totalMinutes.ToString("f0")  + " mins ";
				}
				else
				{
					timeAsString += totalMinutes.ToString("f0")  + " min ";
				}
			}
			
			// Seconds are added only within the last minute, e.g. 45 s left gives "45 seconds".
			if(minutesUntilParty <= 1)
			{
				if(totalSeconds > 1)
				{
					timeAsString += totalSeconds.ToString("f0") + " seconds";
				}
				else
				{
					timeAsString += totalSeconds.ToString("f0") + " second";
				}
			}
		
			labelTimeUntilPary.text = timeAsString;
		}
		
		// update labels & buttons
		SharedUtils.SetActiveUI(groupTimeUntilParty, (!_partyAvailable));
		SharedUtils.SetActiveUI(groupGoNowButton, (_partyAvailable));
		
		// Update this party's invite parent group if it exists
		// Available - Enable your animation
		// Non-Available - Disable your animation
		if ( tweenedObjects != null && tweenedObjects.Length > 0 )
		{
			if ( _partyAvailable && !tweenedObjects[0].enabled)
			{
				ToggleAnimationTweens(true);
			}
			else if ( !_partyAvailable && tweenedObjects[0].enabled)
			{
				ToggleAnimationTweens(false);
			}
		}
	}
	
	/// <summary>
	/// Updates the animated UI group asset's tween activation variable
	/// </summary>
	/// <param name="inValue"></param>
	private void ToggleAnimationTweens(bool inValue) 
	{
		if ( tweenedObjects != null )
		{
			for(int i = 0; i < tweenedObjects.Length; i++)
			{
				tweenedObjects[i].enabled = inValue;
			}
		}
	}
}
