/*
 * Drives the avatar customization window. Button and tab clicks go to the shared
 * UI_AvatarViewer.instance, and edits to colors, eyes, patterns and lashes are written into the
 * viewer's AvatarInfo, while MUpdate re-syncs tabs, groups and the name badge each frame from
 * desiredMenu and customizeMenu. OnOpen seeds the color wheels from the avatar info and registers
 * three network listeners, which OnClose removes. On close, the normal path diffs the previewed
 * accessories against the live avatar and sends use-items and paint requests. It then waits on the
 * _requestUseItems and _requestPaint flags until both responses arrive; when the current level ID
 * is "21886", a separate path sends one minigame message through BestDressedGameManager instead.
 * The two drawer flags decide where the viewer camera sits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;
using MiniGames.BestDressed;
using MiniGames;

//! Create the UI window to customize avatars
public class UI_AvatarCustomizer : UIWindow {
	/// <summary>
	/// Shown or hidden by ToggleTradeWindow.
	/// </summary>
	public GameObject groupOnOff;
	/// <summary>
	/// Active only while UserInfo.Me.IsTradeAndGiftingSuspended is true; UpdateCanTrade refreshes
	/// it on open and on an "fg" discipline message.
	/// </summary>
	public GameObject groupCantTrade;
	/// <summary>
	/// Driven by Loading, which MUpdate calls every frame.
	/// </summary>
	public GameObject groupLoading;
	/// <summary>
	/// Set to true when BtnClicked_OpenTradeWindow starts the download; while it is true, MUpdate
	/// keeps the loading group showing.
	/// </summary>
	public bool tradeWindowOpening;

	//! Avatar Modes
	public enum Avatar_Menu {

		//! Avatar neutral position
		Neutral = 0,
		//! Avatar clothing position
		Clothing,
		//! Avatar customize position
		Customize,
		//! Avatar NameBadge opened
		NameBadge
	}

	//! Customize Modes
	public enum Customize_Menu {

		//! Avatar colors mode
		Colors = 0,
		//! Avatar eyes mode
		Eyes,
		//! Avatar patterns mode
		Patterns
	}

	/// <summary>
	/// Selects which object set UpdateModeSettings shows, and on close whether the buddy card's
	/// hide group is switched back on.
	/// </summary>
	public Modes mode;

	/// <summary>
	/// Open flags plus the tweens that slide the accessory and customize drawers; MoveAvatarCamera
	/// maps the pair of flags to a viewer position.
	/// </summary>
	[System.Serializable]
	public struct Drawers
	{
		/// <summary>
		/// MOnEnable sets both flags to true each time the window is enabled, which
		/// MoveAvatarCamera maps to the top-right position.
		/// </summary>
		public bool customizeOpen;
		public bool accessoriesOpen;
		public TweenPosition tweenCustomize;
		public TweenPosition tweenAccessories;
	}

	public Drawers drawers;
	/// <summary>
	/// Set by the Clothing, Customize and MenuClose buttons; MUpdate reads it to minimize the name
	/// badge and to show the close collider only in Neutral.
	/// </summary>
	public Avatar_Menu desiredMenu;
	/// <summary>
	/// Selected customize tab; MUpdate derives tab positions, unselected sprites, visible groups
	/// and the lash button tween from this one value.
	/// </summary>
	public Customize_Menu customizeMenu;

	[System.Serializable]
	public struct Modes
	{
		public enum EMODE
		{
			USER,
			BUDDY
		}

		public EMODE modeSelection;

		public GameObject[] modeUserObjects;
		public GameObject[] modeBuddyObjects;
	}

	[Header( "CustomizeTabs" )]
	public GameObject m_patternsTab;
	public GameObject m_spritePatternsUnselected;
	public GameObject m_eyesTab;
	public GameObject m_spriteEyesUnselected;
	public GameObject m_colorTab;
	public GameObject m_spriteColorsUnselected;

	/// <summary>
	/// Local position of every tab that is not selected, while the selected tab sits at
	/// SharedUtils.Zero; with Eyes selected, the colors and patterns tabs sit at (0, -20, 0).
	/// </summary>
	private Vector3 selectedTabOffset = new Vector3( 0, -20f, 0 );

	[Header( "CustomizeGroups" )]
	public GameObject m_colorGroup;
	public GameObject m_eyesGroup;
	public GameObject m_patternsGroup;

	[Header( "Textures" )]
	public UITexture m_texturePatterns;
	public UITexture m_textureEyes;

	[Header( "EyeLashes" )]
	bool lashesOn;
	public GameObject groupLashesOff;
	public GameObject groupLashesOn;
	public UITweener tweenLashButton;

	[Header( "NameBadge" )]
	public UI_Window_NameBadge nameBadgeWindow;
	public bool nameBadgeIn;
	public GameObject groupNameBadge;

	[Header( "3D" )]
	public UI_SpinWithMouse[] spinScripts;

	[Header( "ColorWheels" )]
	float m_setRecursivelyTimer = 0;
	public UIColorWheel m_colorWheel_Color1;
	public UIColorWheel m_colorWheel_Color2;
	public UIColorWheel m_colorWheel_Eyes;
	public UIColorWheel m_colorWheel_Patterns;

	[Header("Other")]
	public GameObject bgColliderCloseMenu;
	public GameObject customizeCloseBtn;
	public GameObject groupBackground;
	public GameObject groupZoomIn;
	public UI_Window_AvatarClothing windowClothing;
	public UIWindow windowCustomize;
	public UILabel labelSortCategory;

	/// <summary>
	/// The list of accessories that were equipped before customization started
	/// </summary>
	private List<ActorMeshAttachedAccessory> _btnSwitchOldAttached = null;

	/// <summary>
	/// True from the first avatar edit until OnPaintResponse; SendPlayerChangesToServer sends a
	/// paint request only when it is set.
	/// </summary>
	private bool _requestPaint = false;
	/// <summary>
	/// True between sending a use-items request and its response; closing finishes only once this
	/// flag and _requestPaint are both false.
	/// </summary>
	private bool _requestUseItems = false;

	//! Global instance
	public static UI_AvatarCustomizer instance = null;
	/// <summary>
	/// Reads through to the viewer's avatar info on each access, so every edit made here changes
	/// the viewer's object; SetLashes waits while it is null.
	/// </summary>
	public AvatarInfo avatarInfo
	{
		get
		{
			return UI_AvatarViewer.instance.avatarInfo;
		}
	}
	public UILabel labelInventoryCount;
	/// <summary>
	/// Setting true applies the current avatar info to registered actors at once, so edits show
	/// immediately, and then marks a paint as pending; setting false only clears the flag.
	/// </summary>
	private bool RequestPaint {
		get
		{
			return _requestPaint;
		}
		set
		{
			if ( value )
			{
				avatarInfo.ApplyChangesToRegisteredActors();
			}

			_requestPaint = value;
		}
	}
	/// <summary>
	/// Remembers whether chat history was open when the window was enabled, so MOnDisable can bring
	/// it back.
	/// </summary>
	bool _chatHistoryOpenOnLoad = false;
    /// <summary>
    /// Clears the static instance, turns the viewer off, reopens chat history if MOnEnable closed
    /// it, and then calls SharedUtils.ClearAssets(false).
    /// </summary>
    public override void MOnDisable()
    {
		base.MOnDisable();
		instance = null;
		if ( UI_AvatarViewer.instance )
		{
			UI_AvatarViewer.instance.SetOff();
		}
		if ( _chatHistoryOpenOnLoad ) {
			// A single toggle restores the open state, since MOnEnable closed the history.
			UI_ChatHistory.instance.BtnClicked_ToggleChatHistory();
		}
		SharedUtils.ClearAssets( false );
	}

	public GameObject groupAvatarClothing;
	public GameObject[] groupOffIfBestDressed;
	public UIGrid gridTopButtons;

	/// <summary>
	/// Start the Window
	/// </summary>
	public override void MStart() 
	{ 
		base.MStart();
		// Lash setup runs as a coroutine started on GCR.instance, because the avatar info may not
		// exist yet.
		GCR.instance.StartCoroutine(SetLashes());
	}

	/// <summary>
	/// Set the Eyelash Booleans
	/// </summary>
	/// <returns></returns>
	IEnumerator SetLashes()
	{
		// Wait until the avatar info is available
		while ( avatarInfo == null )
			yield return null;
		// Reached only after the loop above has polled once per frame until the viewer has an
		// avatar info; its lash flag is then copied and the matching lash group is shown.
		Dbg.Log( "Current Lash state = " + avatarInfo.hasEyelashes );
		lashesOn = avatarInfo.hasEyelashes;
		SharedUtils.SetActiveUI(groupLashesOn, lashesOn);
		SharedUtils.SetActiveUI(groupLashesOff, !lashesOn);
	}

	/// <summary>
	/// Enable the Window
	/// </summary>
	public override void MOnEnable() 
	{ 
		base.MOnEnable();
		// Both drawers start open; this matches the MoveToTopRight call below.
		drawers.customizeOpen = true;
		drawers.accessoriesOpen = true;

		// Chat history is closed while this window is shown, and its prior state is stored for
		// MOnDisable.
		_chatHistoryOpenOnLoad = UI_ChatHistory.UIChatHistory.chatHistoryOn;
		if( _chatHistoryOpenOnLoad )
		{
			UI_ChatHistory.instance.CloseChatHistory();
		}

		UI_AvatarViewer.instance.MoveToTopRight();
		
		if ( UI_AvatarViewer.instance )
		{
			// Turn on
			UI_AvatarViewer.instance.SetOn();
		}
		// Sent with no payload; OnClose sends the matching "OnAvatarCustomizerClose".
		MessageDispatcher.SendMessage( "OnAvatarCustomizer", null );
	}

	/// <summary>
	/// Update the window
	/// </summary>
	public override void MUpdate()
	{
		base.MUpdate();
		// The loading indicator shows while the viewer's environment parent has no children or
		// while a trade window is being opened.
		Loading( UI_AvatarViewer.instance.environmentParent.childCount == 0 || this.tradeWindowOpening );

		// In Neutral with nameBadgeIn false the badge is restored; in Clothing, or in Customize
		// with nameBadgeIn true, it is minimized. Other cases, such as Customize with nameBadgeIn
		// false, leave it as it is.
		if ( desiredMenu == Avatar_Menu.Neutral && !nameBadgeIn )
		{
			nameBadgeWindow.NameBadgeMin(false);
		}
		else if (desiredMenu == Avatar_Menu.Clothing || (desiredMenu == Avatar_Menu.Customize && nameBadgeIn))
		{
			nameBadgeWindow.NameBadgeMin(true);
		}

		if (labelInventoryCount != null)
		{
			labelInventoryCount.text = SharedUtils.GetInventoryCountString(SharedUtils.EInventoryType.AVATAR_ACC);
		}

		// Each unselected sprite is active unless its own tab is the selected one.
		m_spriteColorsUnselected.SetActive( customizeMenu != Customize_Menu.Colors );
		m_spriteEyesUnselected.SetActive( customizeMenu != Customize_Menu.Eyes );
		m_spritePatternsUnselected.SetActive( customizeMenu != Customize_Menu.Patterns );

		// Each tab is moved only when its position differs from its target, so the transform is
		// written once per change rather than every frame. The selected tab goes to zero and the
		// others go to selectedTabOffset.
		if( customizeMenu == Customize_Menu.Colors && m_colorTab.transform.localPosition != SharedUtils.Zero )
		{
			m_colorTab.transform.localPosition = SharedUtils.Zero;

		}
		else if( customizeMenu != Customize_Menu.Colors && m_colorTab.transform.localPosition != selectedTabOffset )
		{
			m_colorTab.transform.localPosition = selectedTabOffset;

		}

		if( customizeMenu == Customize_Menu.Eyes && m_eyesTab.transform.localPosition != SharedUtils.Zero )
		{
			m_eyesTab.transform.localPosition = SharedUtils.Zero;

		}
		else if( customizeMenu != Customize_Menu.Eyes && m_eyesTab.transform.localPosition != selectedTabOffset )
		{
			m_eyesTab.transform.localPosition = selectedTabOffset;

		}

		if( customizeMenu == Customize_Menu.Patterns && m_patternsTab.transform.localPosition != SharedUtils.Zero )
		{
			m_patternsTab.transform.localPosition = SharedUtils.Zero;

		}
		else if( customizeMenu != Customize_Menu.Patterns && m_patternsTab.transform.localPosition != selectedTabOffset )
		{
			m_patternsTab.transform.localPosition = selectedTabOffset;

		}

		// Exactly one of the three groups is active, matching customizeMenu.
		SharedUtils.SetActiveUI(m_colorGroup, customizeMenu == Customize_Menu.Colors);
			
		SharedUtils.SetActiveUI(m_eyesGroup, customizeMenu == Customize_Menu.Eyes);
		
		SharedUtils.SetActiveUI(m_patternsGroup, customizeMenu == Customize_Menu.Patterns);
		
		// The lash button tween plays forward while Eyes is selected and in reverse otherwise.
		tweenLashButton.Play( customizeMenu == Customize_Menu.Eyes );
		
		SharedUtils.SetActiveUI(bgColliderCloseMenu, (desiredMenu == Avatar_Menu.Neutral));
	}

	/// <summary>
	/// Switches to the clothing menu, moves the viewer to top center, and logs an "accessories"
	/// analytics event when an AnalyticsManager exists.
	/// </summary>
	public void BtnClicked_Clothing()
	{
		this.desiredMenu = Avatar_Menu.Clothing;
		UI_AvatarViewer.instance.MoveToTopCenter();

		if ( SingletonManagerBase<AnalyticsManager>.instance != null )
		{
			// The buttons and tabs all log to the same analytics def, each with its own event
			// name.
			AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17461");
			SingletonManagerBase<AnalyticsManager>.instance.AJEvent(analyticsDef, "accessories");
		}
	}

	/// <summary>
	/// Button clicked to open Customize 
	/// </summary>
	public void BtnClicked_Customize()
	{
		// Switches to the customize menu and moves the viewer to the right.
		this.desiredMenu = Avatar_Menu.Customize;
		UI_AvatarViewer.instance.MoveToRight();

		if ( SingletonManagerBase<AnalyticsManager>.instance != null )
		{
			AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17461");
			SingletonManagerBase<AnalyticsManager>.instance.AJEvent(analyticsDef, "customize");
		}
	}

	/// <summary>
	/// Button clicked to close out 
	/// </summary>
	public void BtnClicked_MenuClose()
	{
		// Returns to Neutral, centers the viewer, and closes all four color wheels.
		this.desiredMenu = Avatar_Menu.Neutral;
		UI_AvatarViewer.instance.MoveToCenter();
		CloseColorWheels();
	}

	/// <summary>
	/// Select the customize tab
	/// </summary>
	public void TabClicked_Colors()
	{
		// Tab clicks only change customizeMenu; MUpdate applies the visual change on the next
		// frame.
		this.customizeMenu = Customize_Menu.Colors;

		if ( SingletonManagerBase<AnalyticsManager>.instance != null )
		{
			AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17461");
			SingletonManagerBase<AnalyticsManager>.instance.AJEvent(analyticsDef, "colors");
		}
	}

	/// <summary>
	/// Select the customize tab
	/// </summary>
	public void TabClicked_Eyes()
	{
		this.customizeMenu = Customize_Menu.Eyes;

		if ( SingletonManagerBase<AnalyticsManager>.instance != null )
		{
			AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17461");
			SingletonManagerBase<AnalyticsManager>.instance.AJEvent(analyticsDef, "eyes");
		}
	}

	/// <summary>
	/// Select the patterns tab
	/// </summary>
	public void TabClicked_Patterns()
	{
		this.customizeMenu = Customize_Menu.Patterns;

		if ( SingletonManagerBase<AnalyticsManager>.instance != null )
		{
			AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17461");
			SingletonManagerBase<AnalyticsManager>.instance.AJEvent(analyticsDef, "patterns");
		}
	}

	/// <summary>
	/// Closing of the Window
	/// </summary>
	protected override void OnClose()
	{
		// Undoes what opening did: re-enables the player camera that OnOpenComplete disabled,
		// shows the HUD, clears the input blocker, and makes den customize visible again.
		base.OnClose();
		Dbg.Log( "OnWindowClosed" );
		if(PlayerCamera.instance != null)
			PlayerCamera.instance.cachedCamera.enabled = true;
		UI_HUD.instance.SetVisibility( true );
		if(UI_HUD.instance) UI_HUD.instance.ToggleInputBlocker(false);
		if(UI_DenCustomize.instance) UI_DenCustomize.instance.isVisible = true;

		// These must match the AddListener calls in OnOpen, so responses that arrive after close
		// do not reach this window.
		MessageDispatcher.RemoveListener( "Network.ap", OnPaintResponse );
		MessageDispatcher.RemoveListener( "Network.iu", OnClothingUseResponse );
		MessageDispatcher.RemoveListener("Network.fd", OnDisciplined);

		if ( UI_AvatarViewer.instance )
		{
			UI_AvatarViewer.instance.SetToCenter();
			// Turn off
			UI_AvatarViewer.instance.isOn = false;
		}

		// In buddy mode, the buddy card's hide group that UpdateModeSettings turned off is turned
		// back on.
		if(UI_BuddyCard.instance != null)
			SharedUtils.SetActiveUI(UI_BuddyCard.instance.groupHide, mode.modeSelection == Modes.EMODE.BUDDY);
		MessageDispatcher.SendMessage( "OnAvatarCustomizerClose", null );
	}

	/// <summary>
	/// Opening of the window
	/// </summary>
	protected override void OnOpen()
	{
		base.OnOpen();
		// Set here and cleared in MOnDisable; the groupOffIfBestDressed loops below read through
		// it.
		instance = this;

		// The viewer is set up before the mode objects are toggled and the avatar info is read
		// below.
		SetupAvatarViewer();

		UpdateModeSettings();

		// Responses to the requests sent on close arrive through these three listeners.
		MessageDispatcher.AddListener( "Network.iu", OnClothingUseResponse );
		MessageDispatcher.AddListener( "Network.ap", OnPaintResponse );
		MessageDispatcher.AddListener("Network.fd", OnDisciplined);
		UpdateCanTrade();

		windowCustomize.Open( false );
		windowClothing.Open( false );

		Dbg.Log( "OnWindowOpen" );
		UI_HUD.instance.SetVisibility( false );
		UI_HUD.instance.Loading( false );
		if(UI_DenCustomize.instance) UI_DenCustomize.instance.isVisible = false;

		// Set the current color wheels
		m_colorWheel_Color1.SelectedColor = ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(avatarInfo.colorBody1DefID);
		// Each wheel is seeded with the ColorDef found by the matching def ID in avatarInfo, so
		// the wheels open on the avatar's current colors.
		m_colorWheel_Color2.SelectedColor = ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(avatarInfo.colorBody2DefID);
		m_colorWheel_Patterns.SelectedColor = ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(avatarInfo.colorPatternDefID);
		m_colorWheel_Eyes.SelectedColor = ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(avatarInfo.colorEyeDefID);

		//Set lashes
		lashesOn = avatarInfo.hasEyelashes;
		// Lashes are synced here as well as in SetLashes, so the groups are right when the avatar
		// info is already available.
		SharedUtils.SetActiveUI(groupLashesOff, !lashesOn);
		SharedUtils.SetActiveUI(groupLashesOn, lashesOn);

		//Set the Avatar Name on the NameBadge
		nameBadgeWindow.SetAvatarName();
		// The zoom-in group is hidden only when the current level ID is "18713".
		SharedUtils.SetActiveUI(groupZoomIn, SingletonManagerBase<LevelManager>.instance.currentLevelID != "18713");

		if ( SingletonManagerBase<AnalyticsManager>.instance != null )
		{
			AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17461");
			SingletonManagerBase<AnalyticsManager>.instance.AJEvent(analyticsDef, "open");
		}

		// Level "21886" destroys every object in groupOffIfBestDressed; any other level sets each
		// one active.
		switch(SingletonManagerBase<LevelManager>.instance.currentLevelID)
		{
			case "21886":

				for(int i=0;i<instance.groupOffIfBestDressed.Length;i++)
					GameObject.Destroy(groupOffIfBestDressed[i]);

				break;
			default:

				for(int i=0;i<instance.groupOffIfBestDressed.Length;i++)
					SharedUtils.SetActiveUI(groupOffIfBestDressed[i], true);

				break;
		}
	}

	/// <summary>
	/// The player camera is disabled once opening completes; OnClose re-enables it.
	/// </summary>
	protected override void OnOpenComplete()
	{
		base.OnOpenComplete();

		if(PlayerCamera.instance != null)
			PlayerCamera.instance.cachedCamera.enabled = false;
	}

	/// <summary>
	/// Closes the color wheels if they are open
	/// </summary>
	public void CloseColorWheels()
	{
		// Closes all four wheels; BtnClicked_MenuClose calls this.
		m_colorWheel_Color1.CloseRingMenu();
		m_colorWheel_Color2.CloseRingMenu();
		m_colorWheel_Eyes.CloseRingMenu();
		m_colorWheel_Patterns.CloseRingMenu();
	}

	/// <summary>
	/// Sets the pattern 
	/// </summary>
	public void SetPattern( string inBundleID )
	{
		// Scans the pattern defs in order and takes the first whose bundleID equals the input; if
		// none matches, patternDefID is set to null. For bundle IDs "a" and "b" with input "b",
		// the second def's defID is used.
		string defID = null;

		List<AvatarPatternDef> list = ChartDataObject<AvatarPatternDef, AvatarPatternChartData>.instance.defList;

		for ( int i = 0, count = list.Count; i < count; ++i )
		{
			if ( list[i].bundleID == inBundleID )
			{
				defID = list[i].defID;
				break;
			}
		}

		avatarInfo.patternDefID = defID;
		RequestPaint = true;
	}

	/// <summary>
	/// Sets the eyes 
	/// </summary>
	public void SetEyes( string inBundleID )
	{
		// Same first-match lookup as SetPattern, over eye defs; when nothing matches, eyeDefID
		// becomes null.
		string defID = null;
		List<AvatarEyeDef> list = ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.instance.defList;

		for ( int i = 0, count = list.Count; i < count; ++i )
		{
			if ( list[i].bundleID == inBundleID )
			{
				defID = list[i].defID;
				break;
			}
		}

		avatarInfo.eyeDefID = defID;
		RequestPaint = true;
	}

	/// <summary>
	/// Toggles the lashes visibility
	/// </summary>
	public void ToggleEyelashes()
	{
		// Flips the local flag, swaps the two lash groups, writes the flag to the avatar info, and
		// marks a paint as pending.
		lashesOn = !lashesOn;
		SharedUtils.SetActiveUI(groupLashesOff, !lashesOn);
		SharedUtils.SetActiveUI(groupLashesOn, lashesOn);
		avatarInfo.hasEyelashes = lashesOn;
		RequestPaint = true;
	}

	/// <summary>
	/// Sets the first body color
	/// </summary>
	public void SetBodyColor1( ColorDef inColor )
	{
		// Each color setter stores only the def ID and sets RequestPaint, which shows the change
		// at once; the server receives it only when the window closes.
		avatarInfo.colorBody1DefID = inColor.defID;
		RequestPaint = true;
	}

	/// <summary>
	/// Sets the second body color
	/// </summary>
	public void SetBodyColor2( ColorDef inColor )
	{
		avatarInfo.colorBody2DefID = inColor.defID;
		RequestPaint = true;
	}

	/// <summary>
	/// Sets the eye color
	/// </summary>
	public void SetEyeColor( ColorDef inColor )
	{
		avatarInfo.colorEyeDefID = inColor.defID;
		RequestPaint = true;
	}

	/// <summary>
	/// Sets the pattern color
	/// </summary>
	public void SetPatternColor( ColorDef inColor )
	{
		avatarInfo.colorPatternDefID = inColor.defID;
		RequestPaint = true;
	}

	/// <summary>
	/// Set the loading indicator
	/// </summary>
	public void Loading( bool inValue )
	{
		// MUpdate calls this every frame.
		SharedUtils.SetActiveUI(groupLoading, inValue);
	}

	/// <summary>
	/// Set up the avatar viewer
	/// </summary>
	void SetupAvatarViewer()
	{
		// Applies the customizer theme, points every spin script at the viewer's player parent,
		// and refreshes the viewer with the current user's avatar info.
		UI_AvatarViewer.instance.theme = UI_AvatarViewer.ThemeSelection.customizer;

		// Get the avatar viewer
		Transform parent = UI_AvatarViewer.instance.playerParent;

		// Set the spin targets
		for ( int i = 0; i <= spinScripts.Length - 1; i ++ )
			spinScripts[i].target = parent;
		
		// The viewer receives the same spin scripts after their targets are set.
		UI_AvatarViewer.instance.UpdateCurrentSpinScripts( spinScripts );

		UI_AvatarViewer.instance.Refresh( UserInfo.Me.User.CurrentAvInfo, false, QualityLevel.High, QualityLevel.High );
	}

	private void BtnSwitchReattachOldAccessories( AvatarInfo inInfo )
	{
	}

	public void TweenTopButton_Customize()
	{
		// Plays tween group 55 on this window's game object; the accessorize button plays group
		// 56.
		UIUtils.PlayTweenGroup(base.gameObject, 55);
	}

	public void TweenTopButton_Accessorize()
	{
		UIUtils.PlayTweenGroup(base.gameObject, 56);
	}

	public void Refresh_Editor()
	{
		// Closes the window named "UI_Window_AvatarCustomize" and starts Reopen_EditorSwitch on
		// GCR.instance.
		WindowManager.CloseWindow( "UI_Window_AvatarCustomize" );
		GCR.instance.StartCoroutine( Reopen_EditorSwitch() );
	}

	IEnumerator Reopen_EditorSwitch()
	{
		yield break;
	}


	void SendBestDressedChangesToServer()
	{
		// Copies every accessory attached to the viewer's player into avatarInfo and hands the
		// same list to the game manager as overrides. It then sends one minigame message and
		// finishes closing at once, without waiting for a response.
		MiniGames.BestDressed.BestDressedGameManager bestDressedGameManager = MiniGames.MiniGameBase<MiniGames.BestDressed.BestDressedGameManager>.instance;

		List<AvatarAccessoryInfo> allAttachedAccessories = UI_AvatarViewer.instance.spawnedPlayer.GetAllAttachedAccessoryInfos();

		for(int i=0;i<allAttachedAccessories.Count;i++)
		{
			avatarInfo.EquipAccessoryWithInfo(allAttachedAccessories[i]);
		}

		bestDressedGameManager.bestDressedAvatar.overrideAccessories = allAttachedAccessories;

		RequestPaint = true;
		bestDressedGameManager._checkForFinishedBuildingAccessories = true;


		// The layout is "pi", the body1, body2, pattern and eye color def IDs, the pattern and eye
		// def IDs, "1" or "0" for lashes, the accessory count, then one invId per accessory; two
		// accessories give 11 entries.
		List<string> paramList = new List<string>();
		paramList.Add("pi");


		paramList.Add(avatarInfo.colorBody1DefID);
		paramList.Add(avatarInfo.colorBody2DefID);
		paramList.Add(avatarInfo.colorPatternDefID);
		paramList.Add(avatarInfo.colorEyeDefID);
		paramList.Add(avatarInfo.patternDefID);
		paramList.Add(avatarInfo.eyeDefID);
		paramList.Add( avatarInfo.hasEyelashes ? "1" : "0" );
		paramList.Add(allAttachedAccessories.Count.ToString());

		for(int i=0;i<allAttachedAccessories.Count;i++)
		{
			paramList.Add(allAttachedAccessories[i].invId.ToString());
		}

		MinigameXtHandler.SendMessage("21903",paramList.ToArray());

		OnCloseWhenDoneSendingBestDressedChangesToServer();
	}

	void OnCloseWhenDoneSendingBestDressedChangesToServer()
	{
		// Hides the viewer camera and this window's first child instead of calling Close, then
		// strips all accessories from the viewer's player and refreshes its attachments for the
		// current mesh.
		UI_AvatarViewer.instance.camViewer.gameObject.SetActive(false);
		gameObject.transform.GetChild(0).gameObject.SetActive(false);


		UI_AvatarViewer.instance.spawnedPlayer.ClearAccessories(ActorMeshAccessoryAttachPoint.All);
		UI_AvatarViewer.instance.spawnedPlayer.UpdateAttachedAccessoriesForCurrentMesh();
	}

	void SendPlayerChangesToServer()
	{
		// Compares the viewer's previewed accessories with the live local avatar's accessories by
		// invId in both directions. For preview {1,2,3} and current {2,4}, equipList is {1,3} and
		// removeList is {4}.
		List<AvatarAccessoryInfo> spawnAllAttachedAccessories = UI_AvatarViewer.instance.spawnedPlayer.GetAllAttachedAccessoryInfos();
		List<AvatarAccessoryInfo> userAllAttachedAccessories = Avatar_Local.instance.Mesh.GetAllAttachedAccessoryInfos();


		bool found = false;
		List<int> equipList = new List<int>();
		for( int i=0;i<spawnAllAttachedAccessories.Count;i++)
		{
			for( int j=0;j<userAllAttachedAccessories.Count;j++)
			{
				if(spawnAllAttachedAccessories[i].invId == userAllAttachedAccessories[j].invId)
				{
					found = true;
					break;
				}
			}

			if(!found)
			{
				equipList.Add(spawnAllAttachedAccessories[i].invId);
			}

			// Reset after each outer item, so the next search starts from false.
			found = false;
		}

		List<int> removeList = new List<int>();
		for( int i=0;i<userAllAttachedAccessories.Count;i++)
		{
			for( int j=0;j<spawnAllAttachedAccessories.Count;j++)
			{
				if(userAllAttachedAccessories[i].invId == spawnAllAttachedAccessories[j].invId)
				{
					found = true;
					break;
				}
			}

			if(!found)
			{
				removeList.Add(userAllAttachedAccessories[i].invId);
			}

			found = false;
		}

		// Items are requested only when something differs, and the flag is set so the close waits
		// for the response.
		if(equipList.Count > 0 || removeList.Count > 0)
		{
			_requestUseItems = true;
			ClothingXtHandler.RequestUseItems( equipList, removeList );
		}

		if ( _requestPaint )
		{
			AvatarXtHandler.RequestPaint();
		}


		// With neither request pending, no response will arrive, so closing finishes here.
		if(!_requestUseItems && !_requestPaint)
		{
			OnCloseWhenDoneSendingPlayerChangesToServer();
		}
	}

	/// <summary>
	/// Called when receiving the paint response
	/// </summary>
	/// <param name="inMsg">In message.</param>
	private void OnPaintResponse( IMessage inMsg )
	{
		// Applies the painted info, clears the flag, and finishes closing only if no use-items
		// response is still pending, so whichever response arrives last completes the close.
		avatarInfo.ApplyChangesToRegisteredActors();
		_requestPaint = false;

		if(!_requestUseItems)
		{
			if(SingletonManagerBase<LevelManager>.instance.currentLevelID == "21886")
			{
				OnCloseWhenDoneSendingBestDressedChangesToServer();
			}
			else
			{
				OnCloseWhenDoneSendingPlayerChangesToServer();
			}
		}
	}

	/// <summary>
	/// Called when receiving the clothing use response
	/// </summary>
	/// <param name="inMsg">In message.</param>
	private void OnClothingUseResponse( IMessage inMsg )
	{
		// Mirror of OnPaintResponse: the close completes only if no paint response is still
		// pending.
		_requestUseItems = false;


		if(!_requestPaint)
		{
			if(SingletonManagerBase<LevelManager>.instance.currentLevelID == "21886")
			{
				OnCloseWhenDoneSendingBestDressedChangesToServer();
			}
			else
			{
				OnCloseWhenDoneSendingPlayerChangesToServer();
			}
		}
	}

	/// <summary>
	/// Set by SetBestDressedPractice. In level "21886", the close button closes the game manager
	/// directly when this is true and shows the confirmation otherwise.
	/// </summary>
	bool _bestDressedPractice = false;

	public void SetBestDressedPractice(bool inPractice)
	{
		_bestDressedPractice = inPractice;
	}

	public void BtnClicked_Close()
	{
		if(SingletonManagerBase<LevelManager>.instance.currentLevelID == "21886")
		{
			BestDressedGameManager bestDressedGameManager = MiniGames.MiniGameBase<MiniGames.BestDressed.BestDressedGameManager>.instance;

			if(_bestDressedPractice)
			{
				bestDressedGameManager.Close();
			}
			else
			{
				bestDressedGameManager.uiManager.showDressedYourBestConfirmation();
			}
		}
		else
		{
			// the viewer might not have finished spawning since the server can respond pretty quickly!
			if ( UI_AvatarViewer.instance.finishedSpawning == false )
			{
				// you have to wait till it finishes, so just close in the meantime
				OnCloseWhenDoneSendingPlayerChangesToServer();
			}
			else
			{
				// Sends the diff; the window closes when the last response arrives or immediately
				// if nothing was sent.
				SendPlayerChangesToServer();
			}
		}

	}

	public void BestDressedConfirmClose()
	{
		// the viewer might not have finished spawning since the server can respond pretty quickly!
		if ( UI_AvatarViewer.instance.finishedSpawning == false )
		{
			// you have to wait till it finishes, so just close in the meantime
			OnCloseWhenDoneSendingBestDressedChangesToServer();
		}
		else
		{
			// The best dressed send path finishes closing by itself, without waiting for a
			// response.
			SendBestDressedChangesToServer();
		}

	}


	void OnCloseWhenDoneSendingPlayerChangesToServer()
	{
		//Hide the UI and change it back to original state
		this.Close();
		UI_HUD.instance.SetVisibility( true );

		// Serializes the avatar with a null accessory list; the result is stored under
		// "last-avatar" and saved through AccountListManager only when it is non-empty.
		string newAvatarString = avatarInfo.ToBase64String((List<AvatarAccessoryInfo>)null);
		if(!string.IsNullOrEmpty(newAvatarString))
		{
			LocalSaveManager.SetString("last-avatar", newAvatarString);

			SingletonManagerBase<AccountListManager>.instance.SaveAvatarInfo(avatarInfo);	
		}
	}

	/// <summary>
	/// Testing button to see a test of the dizzy 
	/// </summary>
	public void Test()
	{
		// Plays the viewer's dizzy animation.
		UI_AvatarViewer.instance.PlayDizzyAnim();
	}

	/// <summary>
	/// Update the mode settings
	/// </summary>
	public void UpdateModeSettings()
	{
		// Toggle off all the objects
		ToggleObjects( mode.modeBuddyObjects, false );
		// Both sets are hidden first and then only the selected mode's set is shown, so both sets
		// are never left visible together.
		ToggleObjects( mode.modeUserObjects, false );

		switch ( mode.modeSelection )
		{
		case Modes.EMODE.USER : 
			ToggleObjects( mode.modeUserObjects, true );
			break;
		case Modes.EMODE.BUDDY :
			ToggleObjects( mode.modeBuddyObjects, true );

			// Buddy mode hides the buddy card's hide group; OnClose turns it back on.
			if(UI_BuddyCard.instance != null)
				SharedUtils.SetActiveUI(UI_BuddyCard.instance.groupHide, false);
			break;
		}
	}

	/// <summary>
	/// Toggles the objects.
	/// </summary>
	/// <param name="inArray">In array.</param>
	/// <param name="InValue">If set to <c>true</c> in value.</param>
	private void ToggleObjects( GameObject[] inArray, bool InValue )
	{
		// Applies the same active state to every entry of the array.
		for ( int i = 0; i < inArray.Length; i++ )
			SharedUtils.SetActiveUI(inArray[i], InValue);
	}

	public void UpdateCurrentSortCategory( string inString )
	{
		labelSortCategory.text = inString;
	}

	public void UpdateAccessoryItemVisuals()
	{
	}

	/// <summary>
	/// Move the avatar up from the current view to an avatar head view
	/// </summary>
	public void BtnClicked_JamCam()
	{
		// Tweens group 66 out, closes both drawers (each call moves the camera through
		// MoveAvatarCamera, ending at center), and plays sound "18076".
		TweenButtonsOut(true, false);
		SetAccessoryDrawer( false );
		SetCustomizeDrawer( false );

		SingletonManagerBase<AudioManager>.instance.PlaySound("18076");
	}

	public void ToggleTradeWindow(bool inBool)
	{
		SharedUtils.SetActiveUI(groupOnOff, inBool);
	}

	/// <summary>
	/// Move the avatar down from the avatar head view to an avatar body view
	/// </summary>
	public void BtnClicked_JamCamBack()
	{
		// Reverses the tween and reopens both drawers, ending at the top-right camera position,
		// then plays sound "18077".
		TweenButtonsOut(false, false);
		SetAccessoryDrawer( true );
		SetCustomizeDrawer( true );

		SingletonManagerBase<AudioManager>.instance.PlaySound("18077");
	}

	public void TweenButtonsOut(bool InValue, bool ZoomButtonInc)
	{
		// Group 67 is played only when ZoomButtonInc is true; both callers in this class pass
		// false.
		UIUtils.PlayTweenGroup(base.gameObject, 66, InValue);

		if(ZoomButtonInc)
		{
			UIUtils.PlayTweenGroup(base.gameObject, 67, InValue);
		}
	}

	public void BtnClicked_OpenTradeWindow()
	{
		// When trading is suspended, a popup shows localized string "20349"; otherwise the trade
		// window bundle is opened and tradeWindowOpening keeps the loading indicator on.
		if(UserInfo.Me.IsTradeAndGiftingSuspended)
		{
			WindowManager.QueuePopupOK(LocalizationChartData.GetString("20349"),"",null,null);
		}
		else
		{
			tradeWindowOpening = true;
			GCR.instance.StartCoroutine(WindowManager.OpenBundledWindow("UI_Window_Trade",OnTradeWindowDownloaded));
		}
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
    }

	void OnTradeWindowDownloaded(UIWindow inWindow)
	{
		// After the download, the trade window is looked up by name and switched to Edit mode if
		// it exists.
		UI_Window_Trade tradeWindow = WindowManager.GetWindow("UI_Window_Trade") as UI_Window_Trade;
		if(tradeWindow)
		{
			tradeWindow.SetMode(UI_Window_Trade.Mode.Edit);
		}
	}

	void OnDisciplined(IMessage inMsg)
	{
		DictionaryMessage msg = (DictionaryMessage)inMsg;
		// Only the "fg" discipline ID refreshes the trade state; other IDs are ignored.
		string disciplineID = (string)msg["disciplineId"];
		switch(disciplineID)
		{
			case "fg":
				UpdateCanTrade();
				break;
		}
	}

	public void UpdateCanTrade()
	{
		SharedUtils.SetActiveUI(groupCantTrade, UserInfo.Me.IsTradeAndGiftingSuspended);
	}

	/// <summary>
	/// Toggle the accessory drawer
	/// </summary>
	public void BtnClicked_ToggleAccessoryDrawer()
	{
		// Flips the current flag; SetAccessoryDrawer stores it and repositions the camera.
		SetAccessoryDrawer( ! drawers.accessoriesOpen );
	}

	/// <summary>
	/// Toggle the customize drawer
	/// </summary>
	public void BtnClicked_ToggleCustomizeDrawer()
	{
		SetCustomizeDrawer( ! drawers.customizeOpen );
	}

	/// <summary>
	/// Open or close the accessory drawer
	/// </summary>
	public void SetAccessoryDrawer( bool InBool )
	{
		// The flag is stored before MoveAvatarCamera reads it.
		drawers.tweenAccessories.Play( InBool );
		drawers.accessoriesOpen = InBool;

		MoveAvatarCamera();
	}

	/// <summary>
	/// Open or close the customize drawer
	/// </summary>
	public void SetCustomizeDrawer( bool InBool )
	{
		drawers.tweenCustomize.Play( InBool );
		drawers.customizeOpen = InBool;

		MoveAvatarCamera();
	}

	/// <summary>
	/// Moves the avatar camera.
	/// </summary>
	public void MoveAvatarCamera()
	{
		if ( UI_AvatarViewer.instance != null )
		{
			// The four cases exclude each other: both drawers open gives top right, only
			// accessories gives top center, only customize gives right, and neither gives center.
			if ( drawers.accessoriesOpen && drawers.customizeOpen )
			{
				UI_AvatarViewer.instance.MoveToTopRight();
			}

			if ( drawers.accessoriesOpen && ! drawers.customizeOpen )
			{
				UI_AvatarViewer.instance.MoveToTopCenter();
			}

			if ( ! drawers.accessoriesOpen && drawers.customizeOpen )
			{
				UI_AvatarViewer.instance.MoveToRight();
			}

			if ( ! drawers.accessoriesOpen && ! drawers.customizeOpen )
			{
				UI_AvatarViewer.instance.MoveToCenter();
			}
		}
	}

	/// <summary>
	/// Toggle the jam cam
	/// </summary>
	public void ToggleJamCam()
	{
		// accessoriesOpen doubles as the zoom state: an open drawer means the view is not zoomed,
		// so this zooms in, and otherwise it zooms back out.
		if ( drawers.accessoriesOpen )
		{
			BtnClicked_JamCam();
		}
		else
		{
			BtnClicked_JamCamBack();
		}
	}


	//Pet Customize Button
	[Header( "Pets" )]
	public GameObject[] objectsPetModeOn;
	public GameObject[] objectsPetModeOff;

	public bool petMode = false;

	public void BtnClicked_PetMode()
	{
		SetPetMode(!petMode);
	}

	public void SetPetMode(bool inValue)
	{
		// Pet mode closes the accessory drawer, which moves the camera, then swaps the two object
		// sets and plays tween group 60.
		petMode = inValue;

		// Set the drawers
		SetAccessoryDrawer( !inValue );

		for ( int i = 0; i < objectsPetModeOn.Length; i++ )
			SharedUtils.SetActiveUI(objectsPetModeOn[i], inValue);
		for ( int i = 0; i < objectsPetModeOff.Length; i++ )
			SharedUtils.SetActiveUI(objectsPetModeOff[i], !inValue);

		UIUtils.PlayTweenGroup(base.gameObject, 60, inValue);

		if(inValue)
		{
			// This viewer move overrides the position MoveAvatarCamera set through
			// SetAccessoryDrawer above.
			UI_AvatarViewer.instance.MoveToPet();
		}
		else
		{
			UI_AvatarViewer.instance.MoveToTopRight();
		}
		
		UI_AvatarViewer.instance.FocusOnPet(inValue);


		// The grid is repositioned because the toggled objects can change which top buttons are
		// active.
		gridTopButtons.Reposition();
	}
}
