/*
 * Lists the local user's avatars as buttons in a scrolling grid, and lets the user switch to one,
 * recycle one, or move on to the avatar creation window. Opening the window sets the static
 * instance, registers listeners for the avatar-switch and recycle network messages, hides the HUD
 * and starts a coroutine that clears and rebuilds the grid. Closing undoes each of these steps. A
 * successful recycle message triggers another rebuild, and a successful switch message for the
 * local user closes the window. Switch checks the level's allowed avatars and the no-switch
 * trigger before it asks AvatarManager to switch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_Window_AvatarSwitch : FENSANOR.NGUI.UIWindow
{
    /// <summary>
    /// Set in OnOpen and cleared in OnClose, so a null value means the window is closed;
    /// UI_Window_CreateAName tests it before closing this window.
    /// </summary>
    public static UI_Window_AvatarSwitch instance;
    public UIGrid grid;
    public UIScrollView scroll;
    public UI_Btn_AvatarSelect buttonPrefab;
    public UILabel labelInventoryCount;
    public UIButton buttonRecycle;
    public GameObject groupHide;
    public GameObject groupRecycleButton;
    public GameObject groupLoading;
	
	/// <summary>
	/// Buttons made by CreateButton, in grid order; ClearButtons empties the list at the start of
	/// every rebuild.
	/// </summary>
	List<UI_Btn_AvatarSelect> _buttons = new List<UI_Btn_AvatarSelect>();

    /// <summary>
    /// Read fresh on each access: the current level's allowed avatar defIDs, or null when there is
    /// no level def or its list is empty.
    /// </summary>
    List<string> _allowedAvatarDefIDs
    {
        get
        {
            if (SingletonManagerBase<LevelManager>.instance.currentLevelDef != null && SingletonManagerBase<LevelManager>.instance.currentLevelDef.allowedAvatars.Count > 0)
            {
                return SingletonManagerBase<LevelManager>.instance.currentLevelDef.allowedAvatars;
            }
            return null;
        }
    }

    /// <summary>
    /// Scale given to the grid once the rebuild has set its layout.
    /// </summary>
    private Vector3 scaleUP = new Vector3(1.9f, 1.9f, 1.9f);
    
    #region Loading and Logging
    protected override void OnOpen()
    {
        base.OnOpen();
        instance = this;
        BuildButtons();
        MessageDispatcher.AddListener("Network.as", OnAvatarSwitch);
        MessageDispatcher.AddListener("Network.ak", OnRecycle);
        UI_HUD.instance.SetVisibility(false);
        // The recycle button group is shown only when the user owns at least two avatars.
        SharedUtils.SetActiveUI(groupRecycleButton, UserInfo.Me.User.AvatarList.Count > 1);
    }
    protected override void OnClose()
    {
        base.OnClose();
        instance = null;
        // The HUD is made visible again only if the avatar creation window is not open;
        // BtnClicked_AddAvatar opens that window and then closes this one.
        UI_HUD.instance.SetVisibility(UI_Window_AvatarCreate.instance == null);
        MessageDispatcher.RemoveListener("Network.as", OnAvatarSwitch);
        MessageDispatcher.RemoveListener("Network.ak", OnRecycle);
		// Buttons are only hidden here; they are destroyed by ClearButtons on the next rebuild.
		foreach(UI_Btn_AvatarSelect btn in _buttons)
        {
            btn.Hide();
        }
    }
    public override void MUpdate()
    {
        base.MUpdate();
        // The inventory count text is rewritten on every update.
        labelInventoryCount.text = SharedUtils.GetInventoryCountString(SharedUtils.EInventoryType.AVATAR);
    }
    #endregion Loading and Logging
    #region Recycle

    /// <summary>
    /// Handles "Network.ak" by reading the bool "success" from the dictionary message, and rebuilds
    /// the grid only when it is true.
    /// </summary>
    void OnRecycle(IMessage inMsg)
    {
        Dbg.Log("UI_Window_AvatarSwitch OnRecycle");
        DictionaryMessage dict = (DictionaryMessage)inMsg;
        bool success = (bool)dict["success"];
        if(success)
        {
            BuildButtons();
        } else
        {
            Dbg.LogError("======================== Failure OnRecycle");
        }
    }
	
	#endregion Recycle
    #region Building

    /// <summary>
    /// Instantiates the prefab under the grid, resets its local position and rotation, copies the
    /// prefab's scale and the grid's layer, then sets it up. An avatar on a treasure hunt gets a
    /// disabled button. With prepend, the button goes to index 0 of the list and becomes the first
    /// sibling, and the grid is repositioned and refreshed at once; otherwise it is appended and
    /// the rebuild coroutine lays it out.
    /// </summary>
    void CreateButton(AvatarInfo inAvInfo, bool inIsOwned, bool prepend = false)
    {
        UI_Btn_AvatarSelect newButton = SharedUtils.Instance(buttonPrefab) as UI_Btn_AvatarSelect;
		if (inAvInfo.IsOnTreasureHunt)
		{
            Dbg.LogError("TreasureHunt id: " + inAvInfo.TreasureHuntID);
            newButton.isEnabled = false;
        }
        newButton.transform.parent = grid.transform;
        newButton.transform.localPosition = SharedUtils.Zero;
        newButton.transform.localRotation = SharedUtils.Identity;
        newButton.transform.localScale = buttonPrefab.transform.localScale;
		newButton.transform.SetLayer(grid.gameObject.layer);
        newButton.Setup(inAvInfo, this, inIsOwned);  

        if (prepend)
        {
            newButton.name = "ZZZZ " + newButton.name;
            _buttons.Insert(0, newButton);

            newButton.transform.SetAsFirstSibling();

            grid.repositionNow = true;
            scroll.ResetPosition();
            RefreshNGUI();
        }
        else
        {
            _buttons.Add(newButton);
        }
    }

	void BuildButtons()
	{
		StartCoroutine(BuildButtonsCoroutine());
	}
	/// <summary>
	/// Forgets the tracked buttons and destroys every grid child except those whose name contains
	/// "00AA_Add".
	/// </summary>
	void ClearButtons()
	{

		Dbg.Log("BuildButtons");
		_buttons.Clear();
		// Unity's Destroy is deferred until the end of the frame, so childCount and the child
		// indices do not shift during this loop.
		for( int i = 0; i < grid.transform.childCount; ++i )
		{
			Transform child = grid.transform.GetChild( i );
			if (!child.gameObject.name.Contains("00AA_Add"))
			{
                GameObject.Destroy(child.gameObject);
			}
		}

		scroll.ResetPosition();
	}

	/// <summary>
	/// Disables recycling and shows the HUD loading indicator, clears the grid, adds buttons, sets
	/// the layout, then waits before hiding the loader and enabling recycling again.
	/// </summary>
	IEnumerator BuildButtonsCoroutine()
	{
        buttonRecycle.isEnabled = false;
        UI_HUD.instance.Loading(true);
		Dbg.Log("BuildButtonsCoroutine");
        ClearButtons();
		// Waiting for the end of the frame lets the deferred destroys finish before new buttons
		// join the grid.
		yield return new WaitForEndOfFrame();

        int animalCount = 0;

        if (_buttons.Count == 0 )
		{
			if ( NetworkManager.IsLoggedIn )
			{
				for( int i = 0; i < UserInfo.Me.User.AvatarList.Count; ++i )
				{
					AvatarInfo avatarInfo = UserInfo.Me.User.AvatarList[i];
                    // An avatar is listed when the level has no restriction or its defID is in the
                    // list; for example, with an allowed list of {"a"}, avatars with defIDs "a"
                    // and "b" give one button and animalCount 1.
                    if ((_allowedAvatarDefIDs == null) || (_allowedAvatarDefIDs.Count == 0) || (_allowedAvatarDefIDs.Contains(avatarInfo.defID)))
                    {
                        CreateButton(avatarInfo, true);
                        ++animalCount;
                    }
                }
			}
		}
        else if (_buttons.Count > 0)
        {
            _buttons[0].UpdateAvatar();
        }

        // Sets the reposition flag and yields its value, true, which makes the coroutine resume on
        // the next frame.
        yield return grid.repositionNow = true;

        if(UserInfo.Me.User != null && UserInfo.Me.User.AvatarList != null)
        {
            scroll.enabled = true;
            grid.maxPerLine = 1;
            grid.transform.localScale = scaleUP;
            // With zero or one avatar the content is centred; with two or more it is pivoted left
            // so the list starts at the left edge.
            if (animalCount <= 1)
            {
                grid.pivot = UIWidget.Pivot.Center;
                scroll.contentPivot = UIWidget.Pivot.Center;
            }
            else if(animalCount >= 2)
            {
                grid.pivot = UIWidget.Pivot.Left;
                scroll.contentPivot = UIWidget.Pivot.Left;
            }

        grid.repositionNow = true;
        }

        // After 0.6 seconds the loader is hidden and the grid and scroll are reset; after a
        // further 0.2 seconds the grid is toggled to refresh it.
        yield return new WaitForSeconds(0.6f);
        UI_HUD.instance.Loading(false);
		grid.transform.localPosition = SharedUtils.Zero;
		scroll.ResetPosition();
        yield return new WaitForSeconds(0.2f);
        RefreshNGUI();

        // Recycling becomes possible again only once the whole rebuild has run.
        buttonRecycle.isEnabled = true;

    }
	#endregion Building

    /// <summary>
    /// The wait runs on GCR.instance instead of this window, and SetupAvatarCreate closes this
    /// window when the wait ends.
    /// </summary>
    public void BtnClicked_AddAvatar()
    {
        WindowManager.OpenWindow("UI_Window_AvatarCreate");
        GCR.instance.StartCoroutine(WaitForAvatarCreate());
    }

    /// <summary>
    /// Polls once per frame until the avatar creation window has registered its instance.
    /// </summary>
    IEnumerator WaitForAvatarCreate()
    {
        while (UI_Window_AvatarCreate.instance == null)
        {
            yield return null;
        }
        SetupAvatarCreate(UI_Window_AvatarCreate.instance);
    }

    /// <summary>
    /// Puts the creation window into Purchase mode, applies that mode's settings, rebuilds its
    /// buttons and marks that it came from this window, then closes this window. The window
    /// parameter is not read, and a null instance restarts the wait.
    /// </summary>
    void SetupAvatarCreate(FENSANOR.NGUI.UIWindow window)
    {
        if (UI_Window_AvatarCreate.instance != null)
        {
            UI_Window_AvatarCreate.instance.selectionMode.mode = UI_Window_AvatarCreate.SelectionMode.Mode.Purchase;
            UI_Window_AvatarCreate.instance.ApplyModeBasedSettings();
            UI_Window_AvatarCreate.instance.BuildButtons();
            UI_Window_AvatarCreate.instance.cameFromSwitchWindow = true;
            this.Close();
        }
        else
        {
            GCR.instance.StartCoroutine(WaitForAvatarCreate());
        }
    }

    /// <summary>
    /// Deactivates the grid object and reactivates it within the same call.
    /// </summary>
    public void RefreshNGUI()
    {
        SharedUtils.SetActiveUI(grid.gameObject, false);
        SharedUtils.SetActiveUI(grid.gameObject, true);
        
    }

    /// <summary>
    /// Picking the current avatar just closes the window. If the level disallows the avatar, or the
    /// player is in a no-switch trigger and the avatar's def differs from the current mesh's, a
    /// popup is queued and the window closes. Otherwise the host PVP UI is closed and the switch is
    /// requested; the window then closes when OnAvatarSwitch sees success.
    /// </summary>
    public void Switch(AvatarInfo avInfo)
    {
        if(avInfo == UserInfo.Me.User.CurrentAvInfo)
        {
			Dbg.LogWarning( "Closing windows b/c I chose avatar that I am" );
            Close();
            return;
        }
        if (!SingletonManagerBase<LevelManager>.instance.currentLevelDef.IsAvatarAllowed(avInfo.defID) || (Avatar_Local.instance.isInNoSwitchTrigger && (avInfo.defID != Avatar_Local.instance.Mesh.avatarDef.defID)))
        {
            Dbg.LogError("Queueing");
            // These recompute the two conditions above only so the log can show which one failed.
            bool check1 = !SingletonManagerBase<LevelManager>.instance.currentLevelDef.IsAvatarAllowed(avInfo.defID);
            bool check2 = Avatar_Local.instance.isInNoSwitchTrigger && (avInfo.defID != Avatar_Local.instance.Mesh.avatarDef.defID);
            Dbg.LogError("Popup! " + check1 + ", " + check2);
            WindowManager.QueuePopupOK( LocalizationChartData.GetString("18824"), string.Empty);
            Close();
            return;
        }
        Avatar_Local.instance.actorUI.CloseHostPVP();
        SingletonManagerBase<AvatarManager>.instance.AvatarSwitch(avInfo);
    }

    void OnLoadScreen()
    {
        // Requests to join the room for the level def looked up by a fixed id.
        RoomXtHandler.RequestJoinRoom(ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID("1446", true));
    }

    void OnAvatarSwitch(IMessage inMsg)
    {
        DictionaryMessage dict = (DictionaryMessage)inMsg;
        bool success = (bool)dict["success"];
        AvatarInfo avInfo = (AvatarInfo)dict["avInfo"];

        // Switch results for other users are ignored, so only the local user's successful switch
        // closes the window.
        if (success && (avInfo.userName == UserInfo.Me.UserName))
        {
            Close();
        }
    }


    #region Recycle UI calls
    public void BtnClicked_RecycleAvatar()
    {
        GCR.instance.StartCoroutine(OpenRecycleWindow(UI_Window_RecycleItem.ERecycleType.AVATAR));
    }

    /// <summary>
    /// Waits for UpdateServer, opens the recycle window, polls until its instance exists, then sets
    /// it up for the given item type.
    /// </summary>
    IEnumerator OpenRecycleWindow(UI_Window_RecycleItem.ERecycleType inType)
    {
        yield return GCR.instance.StartCoroutine(UpdateServer());
        WindowManager.OpenWindow("UI_Window_RecycleItem");
        while(UI_Window_RecycleItem.instance == null)
        {
            yield return null;
        }
        UI_Window_RecycleItem.instance.Setup(inType);
    }

    IEnumerator UpdateServer()
    {
        // Waits for the duration of the last frame.
        yield return new WaitForSeconds(Time.deltaTime);    
    }

  
    #endregion Recycle


}
