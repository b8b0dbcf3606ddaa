/*
 * Lists the player's den accessories as UI_DenItem rows under the furniture table and filters them
 * by the selected sort button. Each frame it also drives the editing overlay from DenItemManager's
 * current item. Enabling or opening the window runs SetupItems, which stores the selected sort ID
 * in _menuTag and starts HideShowItems to activate only the matching rows. SetupUISelections
 * rebuilds the rows, and the buttons forward to DenManager, DenItemManager, WindowManager and
 * DenXtHandler. Several exits call SendDenStateChange before leaving, and the recycle flow
 * re-sorts once the recycle window closes.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using System;

public class UI_DenCustomize : UIWindow
{


    private bool _initialized = false;
    private string _menuTag;

    public UI_DenItem m_prefabDenItemUI;
    public GameObject m_groupItemEdit;
    public GameObject m_groupItemMove;
    public GameObject m_groupAll;
    public GameObject groupBottom;
    public GameObject groupTopMenu;
    public UILabel labelInventoryCount;
    public GameObject groupSwitchDenButton;
    public UIGrid gridTop;
    public UI_SortList sortList;
    public UIWidget m_itemUI = null;

    /// <summary>
    /// Applied as the local scale of every row that PreSpawnSelection creates.
    /// </summary>
    private Vector3 denItemScale = SharedUtils.One;
    /// <summary>
    /// Holds the last active item or stub that the edit overlay is placed over. It persists between
    /// frames, so when neither is active the overlay keeps following the previous target.
    /// </summary>
    private DenItem targetDenItem = null;

    public GameObject[] m_tapAnimObjects;
    private float m_tapAnimTimeIncrement;

    public bool isVisible = true;
    public GameObject groupOnOff;
    public GameObject groupFlipAlignment;
    public GameObject flipAlignmentNo;

    public Categories cat;


    [System.Serializable]
    public struct Categories
    {
        public GameObject unselectedButtonFurniture;
        public GameObject groupFurniture;
        public UITable tableFurniture;
        public UIScrollView scrollFurniture;
    }

    public UIWindow sortWindow;

    public UITweener tweenMenuItems;
    public GameObject groupDenLocked;
    public GameObject groupDenUnlocked;
    /// <summary>
    /// Refreshed from UserInfo.Me.IsMyDenPrivate on each loaded MUpdate. BtnClicked_DenLockToggle
    /// reads it to choose between the lock and unlock windows.
    /// </summary>
    private bool _denLocked = false;

    public GameObject groupDenUpgradeButton;

     /// <summary>
     /// Set by UI_DenItem.BtnClicked_Select. MUpdate copies it into the drawer, the tabs and the
     /// drawer tween on every loaded frame.
     /// </summary>
     public bool dupItemDrawerOpen = false;
    public GameObject groupRTabs;
    public GameObject groupDupItemDrawer;
    public UITweener tweenDupItemDrawer;
    public UIGrid gridDupItemDrawer;
    public UIScrollView scrollViewDupItemDrawer;
    public GameObject groupNoDenAccessories;

    /// <summary>
    /// Assigned in MOnEnable and not cleared on disable, so the static accessor can still return a
    /// window that is currently disabled.
    /// </summary>
    private static UI_DenCustomize _instance = null;
    public static UI_DenCustomize instance
    {
        get { return _instance; }
    }

    //----------------------------------------
    //# public members

    public string MenuTag
    {
        get { return _menuTag; }
    }

    /// <summary>
    /// Flipped only by BtnClicked_FlipAlignment. The shown code reads it only to toggle
    /// flipAlignmentNo while editing is allowed.
    /// </summary>
    public bool flipAlignment { get; private set; }




    //---------------------------------------------------
    public override void MOnEnable()
    {
        base.MOnEnable();

        // Assigned before SetupItems so that code reached from here sees this window through the
        // static accessor.
        _instance = this;

        SetupItems();
        // The handler is added here and removed in MOnDisable, so only an enabled window reacts to
        // recycled accessories and the handler is never attached twice.
        UI_Window_RecycleItem.RecycleDenAccessories += RecycleDenAccessories;
    }



    /// <summary>
    /// Waits Time.deltaTime seconds, about one frame at the current rate. OpenRecycleWindow yields
    /// on it right after SendDenStateChange.
    /// </summary>
    private IEnumerator UpdateServer()
    {
        yield return new WaitForSeconds(Time.deltaTime);
    }


    public override void MOnDisable()
    {
        base.MOnDisable();

        // Started on the GCR runner instead of on this window, which is being disabled.
        GCR.instance.StartCoroutine(UpdateServer());

        UI_Window_RecycleItem.RecycleDenAccessories -= RecycleDenAccessories;

        // While Core is resetting, the inventory-opened message is not sent.
        if (!Core.isResetting)
        {
            MessageDispatcher.SendMessage(DictionaryMessage.Create("OnInventoryMenuOpened", new object[] { "message", "denItem" }));
        }
    }

    //---------------------------------------------------
    protected override void OnOpen()
    {
        base.OnOpen();

        Dbg.Log("OnOpen");

        // Filters the rows first, then resets the sort list and re-lays out the top grid.
        On_SortItems();
        sortList.Reset(false);

        gridTop.Reposition();
    }

    //---------------------------------------------------
    void RecycleDenAccessories(int inInvId)
    {
        // Stops at the first row whose accessory has the recycled invId, so each call removes at
        // most one row. On_SortItems then re-filters the rows that remain.
        for (int i = 0; i < cat.tableFurniture.transform.childCount; i++)
        {
            UI_DenItem denItem = cat.tableFurniture.transform.GetChild(i).GetComponent<UI_DenItem>();
            if (denItem != null)
            {
                if (denItem.denAccessoryInfo.invId == inInvId)
                {
                    Destroy(denItem.gameObject);
                    break;
                }
            }
        }

        On_SortItems();
        Dbg.Log("RecycleDenAccessories");
    }





    //---------------------------------------------------
    public void External_RemoveUISelections()
    {
        RemoveUISelections();
        Dbg.Log("External_RemoveUISelections");
    }

    private void RemoveUISelections()
    {
        // Destroy is deferred until later in the frame, so childCount stays fixed during this loop
        // and every child is visited.
        for (int i = 0; i < cat.tableFurniture.transform.childCount; i++)
        {
            Transform child = cat.tableFurniture.transform.GetChild(i);
            Destroy(child.gameObject);
        }

        Dbg.Log("RemoveSelections");
    }

    public IEnumerator SetupUISelections()
    {
        RemoveUISelections();

        // These two frame waits let the destroyed rows leave the table, so the childCount == 0
        // check in PreSpawnSelection passes and the rows are rebuilt.
        yield return null;
        yield return null;

        PreSpawnSelection();
        Dbg.Log("SetupSelections");
    }

    //---------------------------------------------------
    void PreSpawnSelection()
    {
        // Forces the tag to "2002" for both the sort list and _menuTag. Rows are created only when
        // the table is empty, so calling this again without clearing the table adds no duplicates.
        sortList.Setup(UI_SortList.ESortType.DEN_ACCESSORIES, false, null);
        _menuTag = "2002";

        List<DenAccessoryInfo> infos = SharedUtils.GetDenItems("2002");
        if (cat.tableFurniture.transform.childCount == 0)
        {

            for (int i = 0; i < infos.Count; i++)
            {
                // Each row is parented to the table with a reset transform and set up with zero
                // duplicates and its list index. It shows the new-item badge if UI_HUD lists it as
                // new. Every row starts inactive until HideShowItems activates the ones that
                // match.
                UI_DenItem denItem = SharedUtils.Instance(m_prefabDenItemUI) as UI_DenItem;
                denItem.transform.parent = cat.tableFurniture.transform;
                denItem.transform.localPosition = SharedUtils.Zero;
                denItem.transform.localRotation = SharedUtils.Identity;
                denItem.transform.localScale = denItemScale;
                denItem.InitialSetup(infos[i], 0, i);
                SharedUtils.SetActiveUI(denItem.groupNewInventoryItem, UI_HUD.instance.newDenItems.Contains(infos[i]));
                SharedUtils.SetActiveUI(denItem.gameObject, false);
            }
        }

        Dbg.Log("PreSpawnSelection");
    }

    //---------------------------------------------------
    public void On_SortItems()
    {
        // Returns without refreshing when either manager is missing.
        bool loaded =
            DenManager.instance != null &&
            DenItemManager.instance != null &&
            DenItemManager.instance != null;

        if (!loaded)
            return;

        SetupItems();
    }

    //---------------------------------------------------
    public IEnumerator External_SpawnDenItemInWorld(DenAccessoryInfo inInfo, bool inDrag)
    {
        // Wraps DenItemManager's coroutine so UI_DenItem can yield on it and clear its loading
        // indicator once the spawn finishes.
        yield return GCR.instance.StartCoroutine(DenItemManager.instance.External_SpawnDenItemInWorld(inInfo, inDrag));
    }

    //---------------------------------------------------
    private void SetupItems()
    {
        string menuTag = string.Empty;
        string sortID = string.Empty;
        // SortButtons and sortIDs are parallel lists, so the index of the selected button picks
        // its ID. If no button matches, the tag becomes an empty string.
        for (int i = 0; i < sortList.SortButtons.Count; i++ )
        {
            if (sortList.SortButtons[i] == sortList.selectedButton)
            {
                sortID = sortList.sortIDs[i];
                break;
            }
        }

        menuTag = sortID;

        if (_menuTag != menuTag)
        {
            _menuTag = menuTag;
        }

        GCR.instance.StartCoroutine(HideShowItems(cat.tableFurniture.transform));
    }


    private IEnumerator HideShowItems(Transform inParent)
    {
        // Resets the scroll, waits for the end of the frame, then keeps a row active only if its
        // invId appears in the list for _menuTag. For example, if the list holds invIds 5 and 9
        // and the rows are 5, 7 and 9, rows 5 and 9 stay active and row 7 is hidden.
        cat.scrollFurniture.ResetPosition();
        yield return new WaitForEndOfFrame();

        List<DenAccessoryInfo> infos = SharedUtils.GetDenItems(_menuTag);
        for (int i = 0; i < inParent.childCount; i++)
        {
            Transform child = inParent.GetChild(i);
            // Every child of the table is expected to carry a UI_DenItem.
            UI_DenItem magicItem = child.gameObject.GetComponent<UI_DenItem>();
            GameObject go = child.gameObject;
            bool show = false;
            for (int j = 0; j < infos.Count; j++)
            {
                DenAccessoryInfo info = infos[j];
                if (magicItem.denAccessoryInfo.invId == info.invId)
                {
                    show = true;
                    break;
                }
            }

            SharedUtils.SetActiveUI(go, show);
        }

        // Depends only on the fetched list, so the empty notice can show even while inactive rows
        // are still in the table.
        bool showListEmpty = infos.Count <= 0;
        SharedUtils.SetActiveUI(groupNoDenAccessories, showListEmpty);

        yield return new WaitForEndOfFrame();
        // The layout and scroll position are redone after the active set has changed, each one
        // after another end of frame.
        cat.tableFurniture.Reposition();

        yield return new WaitForEndOfFrame();
        cat.scrollFurniture.ResetPosition();
    }

    //---------------------------------------------------
    public void ShowDuplicateItems(DenAccessoryDef inDenAccessoryDef)
    {
        Dbg.Log("======================================= ShowDuplicateItems");
    }

    private void ClearDupItems()
    {
        Dbg.Log("======================================= ClearDupItems");
        // Returns early when there is no grid. Null children are logged and skipped, and the rest
        // are destroyed.
        if (gridDupItemDrawer == null)
            return;

        for (int i = 0; i < gridDupItemDrawer.transform.childCount; i++)
        {
            Transform child = gridDupItemDrawer.transform.GetChild(i);

            if (child == null)
            {
                Dbg.LogError("NULL child!");
                continue;
            }

            Destroy(child.gameObject);
        }
    }




    //---------------------------------------------------
    public override void MUpdate()
    {
        base.MUpdate();

        // loaded requires the HUD, a DenManager that reports loaded, and a DenItemManager. The
        // inventory count updates every frame, but the rest of the overlay logic runs only once
        // loaded.
        bool loaded =
            UI_HUD.instance != null &&
            DenManager.instance != null &&
            DenManager.instance.loaded &&
            DenItemManager.instance != null &&
            DenItemManager.instance != null;

        labelInventoryCount.text = SharedUtils.GetInventoryCountString(SharedUtils.EInventoryType.DEN_ACC);

        SharedUtils.SetActiveUI(m_groupAll, loaded);
        // This is overwritten from isVisible further down once loaded, so when loaded it is
        // isVisible that decides this group.
        SharedUtils.SetActiveUI(groupOnOff, loaded);
        if (UI_HUD.instance != null)
            SharedUtils.SetActiveUI(UI_HUD.instance.denCustomizeButton, loaded);

        if (!loaded)
            return;

        bool item = DenItemManager.instance.DenItem != null;

        // These writes run on every loaded frame, so they override MoveMode and BtnClicked_DenItem
        // on the next frame. The move group needs an item that is moving, and the edit group needs
        // an item that can be edited.
        SharedUtils.SetActiveUI(m_groupItemMove, item && DenItemManager.instance.IsMoving);
        SharedUtils.SetActiveUI(m_groupItemEdit, item && DenItemManager.instance.CanEdit);


        // groupFlipAlignment is hidden on every loaded frame, and flipAlignmentNo is updated only
        // while editing is allowed.
        SharedUtils.SetActiveUI(groupFlipAlignment, false);
        if (DenItemManager.instance.CanEdit)
        {
            SharedUtils.SetActiveUI(flipAlignmentNo, !flipAlignment);
        }


        _denLocked = UserInfo.Me.IsMyDenPrivate;
        SharedUtils.SetActiveUI(groupDenLocked, _denLocked);
        SharedUtils.SetActiveUI(groupDenUnlocked, !_denLocked);

        SharedUtils.SetActiveUI(groupOnOff, isVisible);

        // The active item takes priority, then the active stub. If neither is active,
        // targetDenItem keeps its previous value.
        if (DenItemManager.instance.DenItem != null)
        {
            if (DenItemManager.instance.DenItem.gameObject.activeSelf)
            {
                targetDenItem = DenItemManager.instance.DenItem;
            }
            else if (DenItemManager.instance.DenItemStub != null && DenItemManager.instance.DenItemStub.gameObject.activeSelf)
            {
                targetDenItem = DenItemManager.instance.DenItemStub;
            }

            if (targetDenItem != null && targetDenItem.boxCollider != null)
            {
                // Offsets the item's position by the collider center along the item's own axes,
                // without applying scale. For example, an upright item at (2,0,3) with center
                // (0,0.5,0) gives (2,0.5,3).
                Vector3 pos = targetDenItem.transform.position;
                pos += targetDenItem.transform.right * targetDenItem.boxCollider.center.x;
                pos += targetDenItem.transform.up * targetDenItem.boxCollider.center.y;
                pos += targetDenItem.transform.forward * targetDenItem.boxCollider.center.z;
                UICamera cam = UICamera.FindCameraForLayer(m_groupItemEdit.layer);

                Camera playerCam = PlayerCamera.instance.GetComponent<Camera>();
                if(cam != null)
                {
                    // Projects the point from the player camera's viewport space into the UI
                    // camera's world space and sets z to 0 so it sits on the UI plane. Without a
                    // UI camera, the raw world position is used.
                    pos = playerCam.WorldToViewportPoint(pos);
                    pos = cam.cachedCamera.ViewportToWorldPoint(pos);
                    pos.z = 0.0f;
                }
                   

                m_groupItemEdit.transform.position = pos;

            }
        }

        // An open drawer hides the tabs. The tween plays forward when the drawer is open and in
        // reverse when it is closed.
        SharedUtils.SetActiveUI(groupDupItemDrawer, dupItemDrawerOpen);
        SharedUtils.SetActiveUI(groupRTabs, !dupItemDrawerOpen);

        tweenDupItemDrawer.Play(dupItemDrawerOpen);

        SharedUtils.SetActiveUI(groupDenUpgradeButton, DenManager.instance.upgradeable);
        // The menu tween plays forward while an item is being moved and in reverse otherwise.
        tweenMenuItems.Play(DenItemManager.instance.IsMoving);

    }



    //---------------------------------------------------
    public void BtnClicked_FlipAlignment()
    {
        flipAlignment = !flipAlignment;
    }

    //---------------------------------------------------
    public void BtnClicked_Mode_Customize()
    {
        // Hides the HUD and the chat history, then enters customize mode.
        // BtnClicked_Mode_CustomizeClose reverses both steps and also closes this window.
        UI_HUD.instance.TweenOut();
        SharedUtils.SetActiveUI(UI_ChatHistory.instance.chatHistory.panelChatHistoryPanel.gameObject, false);
        DenManager.instance.CustomizeDen(true);
    }

    //---------------------------------------------------
    public void BtnClicked_Mode_CustomizeClose()
    {
        UI_HUD.instance.TweenIn();
        SharedUtils.SetActiveUI(UI_ChatHistory.instance.chatHistory.panelChatHistoryPanel.gameObject, true);

        DenManager.instance.CustomizeDen(false);
        
        WindowManager.CloseWindow("UI_Window_DenCustomize", true);
    }

    //---------------------------------------------------
    public void BtnClicked_DenItem()
    {
        // Does nothing unless the local avatar exists and its mover is in MoveInWorld.
        if (Avatar_Local.instance == null || Avatar_Local.instance.Mover.State != ActorMoverState.MoveInWorld)
            return;

        SharedUtils.SetActiveUI(m_groupItemEdit, true);
        SharedUtils.SetActiveUI(m_groupItemMove, false);
    }

    //---------------------------------------------------
    public void MoveMode()
    {
        SharedUtils.SetActiveUI(m_groupItemEdit, false);
        SharedUtils.SetActiveUI(m_groupItemMove, true);
    }

    //---------------------------------------------------
    public void BtnClicked_RotateItem()
    {
        DenItemManager.instance.RotateDenItem(true, false);
    }

    //---------------------------------------------------
    public void BtnClicked_RotateItemR()
    {
        DenItemManager.instance.RotateDenItem(true, true);
    }

    //---------------------------------------------------
    public void BtnClicked_RotateItemL()
    {
        DenItemManager.instance.RotateDenItem(true, false);
    }

    //---------------------------------------------------
    public void BtnClicked_PutAway()
    {
        // Removes the currently held item from the den and plays a sound.
        DenItemManager.instance.RemoveAccessory(DenItemManager.instance.DenItem);
        AudioManager.instance.PlaySound("17959");
    }

    //---------------------------------------------------
    public void BtnClicked_DenLockToggle()
    {
        // Opens the lock window when the den is unlocked and the unlock window when it is locked,
        // based on the value from the last MUpdate.
        if (_denLocked == false)
            WindowManager.OpenWindow("UI_Window_LockDen");
        else
            WindowManager.OpenWindow("UI_Window_UnlockDen");

    }

    //---------------------------------------------------
    public void LockDen(bool kickNonBuddies)
    {
        AudioManager.instance.PlaySound("20972");
        // Locking passes along whether to kick non-buddies, while UnlockDen always sends false for
        // that flag.
        DenXtHandler.RequestDenLockSet(true, kickNonBuddies);
    }

    //---------------------------------------------------
    public void UnlockDen()
    {
        AudioManager.instance.PlaySound("20971");
        DenXtHandler.RequestDenLockSet(false, false);
    }

   

    //---------------------------------------------------
    public void BtnClicked_DenMusic()
    {

    }

    //---------------------------------------------------
    public void DragOut()
    {
    }

    //---------------------------------------------------
    public void BtnClicked_UpgradeDen()
    {
        DenManager.instance.Upgrade();
    }

    //---------------------------------------------------
    public void BtnClicked_RecycleDenItem()
    {
        GCR.instance.StartCoroutine(OpenRecycleWindow(UI_Window_RecycleItem.ERecycleType.DEN_ACC));
    }

    //---------------------------------------------------
    private IEnumerator OpenRecycleWindow(UI_Window_RecycleItem.ERecycleType inType)
    {
        // Sends the den state, waits, opens the recycle window, then polls every frame until its
        // instance exists. Once it exists, the held item is reset, the close listener is added and
        // the window is set up for the given type.
        SendDenStateChange();
        yield return GCR.instance.StartCoroutine(UpdateServer());

        WindowManager.OpenWindow("UI_Window_RecycleItem");

        while (UI_Window_RecycleItem.instance == null)
            yield return null;


        if (DenItemManager.instance != null)
            DenItemManager.instance.ResetDenItem();

        // OnRecycleWindowClosed removes this listener, so each open of the window triggers at most
        // one refresh.
        UI_Window_RecycleItem.instance.OnCloseEvent.AddListener(OnRecycleWindowClosed);
        UI_Window_RecycleItem.instance.Setup(inType);

    }

    //---------------------------------------------------
    private void OnRecycleWindowClosed(UIWindow window)
    {
        RefreshInventory();
        window.OnCloseEvent.RemoveListener(OnRecycleWindowClosed);
    }

    //---------------------------------------------------
    public void RefreshInventory()
    {
        // Resets the sort list, then RefreshSort re-clicks the selected button two frames later so
        // its handler reapplies the filter. This expects selectedButton to be set after the reset.
        sortList.Reset(false);
        GCR.instance.StartCoroutine(RefreshSort());
    }

    //---------------------------------------------------
    private IEnumerator RefreshSort()
    {
        yield return null;
        yield return null;

        sortList.selectedButton.OnClick();
        
    }

    //---------------------------------------------------
    public void TweenOut()
    {
        // TweenOut and TweenIn play the same tween group, 100, in opposite directions.
        UIUtils.PlayTweenGroup(gameObject, 100, true);
    }

    //---------------------------------------------------
    public void TweenIn()
    {
        UIUtils.PlayTweenGroup(gameObject, 100, false);
    }

    //---------------------------------------------------
    public void BtnClicked_ChangeDen()
    {
        // The den state is sent before the den selection window opens.
        SendDenStateChange();
        WindowManager.OpenWindow("UI_Window_DenSelection");
    }

    //---------------------------------------------------
    public void BtnClicked_CloseDupItemDrawer()
    {
        if (dupItemDrawerOpen)
            dupItemDrawerOpen = false;
    }

    //---------------------------------------------------
    public void BtnClicked_GoShopping()
    {
        GCR.instance.StartCoroutine(GoShopping());
    }

    //---------------------------------------------------
    private IEnumerator GoShopping()
    {
        // Sends the state, waits for the end of the frame, starts the teleport, then leaves
        // customize mode and closes this window.
        SendDenStateChange();

        yield return new WaitForEndOfFrame();
        LevelManager.instance.TeleportToLevel("1455", true, true);

        BtnClicked_Mode_CustomizeClose();
    }

    //---------------------------------------------------
    private void SendDenStateChange()
    {
        // The null check lets every exit path run even when no DenItemManager exists.
        if (DenItemManager.instance != null)
        {
            DenItemManager.instance.SendDenStateChange();
        }
    }

}
