/*
 * Shows the local user's avatar accessories as items in a table, marks the set they form, and
 * keeps saved outfits. When the window is enabled, a coroutine on GCR clears the old items and
 * waits a few frames. It also waits for the avatar viewer's player to finish building, then spawns
 * one item per accessory and refreshes the item visuals and set icon. MUpdate sets up the sort
 * list once and drives the tab groups every frame. Outfits are lists of inventory IDs stored in
 * local save keys "savedOutfit.000", "savedOutfit.001"… with a separate count key. Building,
 * adding and deleting outfits keep those keys contiguous and each button's index equal to its
 * place in the button list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using FENSANOR.NGUI;

public class UI_Window_AvatarClothing : UIWindow {
	
    /// <summary>
    /// Set in MAwake; RecycleAvatarAccessories only repopulates while it is non-null.
    /// </summary>
    private static UI_Window_AvatarClothing _instance;

    public UI_AvatarAccessoryItem avatarAccessoryPrefab;
    public UITable tableAccessories;
    public UIScrollView scrollView;
    public UI_SortList sortListAccessories;
    public GameObject groupSaveAccessory;
    public GameObject groupNoItems;
    public UIWidget widgetRefForClipping;

    public GameObject groupIsPartOfSet;
    /// <summary>
    /// Localized name of the active accessory set, written by UpdateActiveAccessorySet and shown by
    /// BtnClicked_SetIcon. It is null until a set has been found.
    /// </summary>
    private string _currentSet;
    public UITexture textureIsPartOfSet;
    public UITexture textureIsPartOfSet2;
    public GameObject setFXExplode;

    public GameObject groupClearAccessoriesButton;
    public UIGrid gridTopMenu;

    /// <summary>
    /// Sort ID of the selected sort button, set by SetMenuTag during each populate.
    /// </summary>
    private string _menuTag = string.Empty;

    /// <summary>
    /// Items created by the latest populate; it is cleared and refilled there, and
    /// accessoriesAreDownloaded scans it.
    /// </summary>
    List<UI_AvatarAccessoryItem> _spawnedAccessories = new List<UI_AvatarAccessoryItem>();

    public enum AccessoryMenu { Trade, Equip }

    #region Properties

    public static UI_Window_AvatarClothing instance { get { return _instance; } }

    public ActorInfo avatarInfo { get { return UI_AvatarViewer.instance.avatarInfo; } }

    /// <summary>
    /// Becomes true once MUpdate has run the sort list Setup. MOnEnable only resets and re-sorts
    /// the list after that.
    /// </summary>
    bool _setup;

    /// <summary>
    /// False while any spawned item is still loading, and true when the list is empty.
    /// </summary>
    public bool accessoriesAreDownloaded {
        get {
            for (int i = 0; i < _spawnedAccessories.Count; i++) {
                if (_spawnedAccessories[i].isLoading) {
                    return false;
                }
            }
            return true;
        }
    }

    #endregion

    public override void MAwake() {
        base.MAwake();
        _instance = this;
        SharedUtils.SetActiveUI(groupSaveAccessory, !Application.isMobilePlatform);
        SharedUtils.SetActiveUI(groupLoading, false);
        // Outfit cap used by SpawnOutfitButton, read from the global chart entry named by
        // maxFreeOutfitsDefId.
        _maxFreeOutfits = GlobalChartData.GetIntWithDefID (maxFreeOutfitsDefId, 3);
        desiredMenu = AccessoryMenu.Equip;
    }

    public override void MOnEnable() {
        base.MOnEnable();
        SubscribeEvent();
        // Populating runs over several frames, so it is started as a coroutine on GCR.
        GCR.instance.StartCoroutine (PopulateAccessories());
        desiredMenu = AccessoryMenu.Equip;
        // Hide the Clear all accessories button if the Avatar doesn't have accessories
        if (Avatar_Local.instance != null && Avatar_Local.instance.info.EquippedAccessories.Count == 0) {
            SharedUtils.SetActiveUI(groupClearAccessoriesButton, false);
            // Flagging the grid makes it lay out its buttons again with the clear button hidden.
            gridTopMenu.repositionNow = true;
        }

        if(_setup && sortListAccessories != null) {
            sortListAccessories.Reset(false);
            // The re-sort waits two frames before clicking the selected sort button again.
            GCR.instance.StartCoroutine(RefreshSort());
        }
    }

    public override void MUpdate() {
        base.MUpdate();
        // Only the group for the current desiredMenu is shown; the tab handlers just change that
        // value.
        SharedUtils.SetActiveUI(groupTradeSelected, desiredMenu == AccessoryMenu.Trade);
        SharedUtils.SetActiveUI(groupEquipSelected, desiredMenu == AccessoryMenu.Equip);

        if (!_setup && sortListAccessories != null) {
            if(sortListAccessories == null) {
                Dbg.Log("sortListAccessories is NULL");
            }
            else {
                // Runs once; after _setup is true, this block is skipped.
                sortListAccessories.Setup(UI_SortList.ESortType.AVATAR_ACCESSORIES, false, null);
                _setup = true;
            }
            
        }
    }

    public override void MOnDisable() {
        base.MOnDisable();
        // On disable, an "OnInventoryMenuOpened" message with "avatarAccessory" is sent before the
        // recycle event is dropped.
        MessageDispatcher.SendMessage(DictionaryMessage.Create("OnInventoryMenuOpened", "message", "avatarAccessory"));
        UnsubscribeEvent();
    }

    #region Event Handling

    void SubscribeEvent() {
        UI_Window_RecycleItem.RecycleAvatarAccessories += RecycleAvatarAccessories;
    }

    void UnsubscribeEvent() {
        UI_Window_RecycleItem.RecycleAvatarAccessories -= RecycleAvatarAccessories;
    }

    /// <summary>
    /// The inventory ID is not used; any recycle rebuilds the whole list.
    /// </summary>
    void RecycleAvatarAccessories(int inInvId) {
        if (_instance != null) {
            GCR.instance.StartCoroutine (PopulateAccessories());
        }
    }

    #endregion


    void SetMenuTag() {
        // Fallback tag used when no sort button matches the selected one.
        string activeTag = "2212";
        // SortButtons and sortIDs are read as parallel lists, so the matching button's position
        // picks its ID.
        for (int i = 0; i < sortListAccessories.SortButtons.Count; i++) {
            if (sortListAccessories.SortButtons[i] == sortListAccessories.selectedButton) {
                activeTag = sortListAccessories.sortIDs[i];
                break;
            }
        }
        _menuTag = activeTag;
    }

    IEnumerator PopulateAccessories () {
        // The outfit menu is closed first so the rebuilt accessory list is the one shown.
        if (outfits.menuOn) {
            CloseOutfitMenu();
        }
        ClearAccessories ();

        // Waiting to the end of the frame lets the destroyed children be removed before new items
        // are parented to the table.
        yield return new WaitForEndOfFrame();

        SetMenuTag ();

        yield return new WaitForEndOfFrame();

        // Runs at most once: with the table missing, it logs and ends the coroutine.
        while (tableAccessories == null) {
            Dbg.LogError("tableAccessories UITable is NULL!");
            yield break;
        }

        List<AvatarAccessoryInfo> infos = new List<AvatarAccessoryInfo> ();

        #region ROBLEBRIDGE_LOGIC

        // In the level with ID "21886", the list comes from SharedUtils.GetAvatarItemsBestDressed
        // instead of the user's own accessories.
        if (LevelManager.instance != null && LevelManager.instance.currentLevelID == "21886") {
            infos = SharedUtils.GetAvatarItemsBestDressed();
        } else {
            infos = UserInfo.Me.User.avatarAccessories;
        }

        #endregion

        // Polls every frame until the viewer exists and its spawned player has finished building.
        while (UI_AvatarViewer.instance == null || !UI_AvatarViewer.instance.spawnedPlayer.finishedBuilding) {
            yield return null;
        }

        _spawnedAccessories.Clear();
        // Walks infos from last to first; each item is set up with its index in infos, not with
        // the order it was spawned.
        for (int i = infos.Count - 1; i >= 0; i--) {
            if (tableAccessories != null) {
                AvatarAccessoryInfo info = infos [i];
                UI_AvatarAccessoryItem accessory = (SharedUtils.Instance (avatarAccessoryPrefab) as UI_AvatarAccessoryItem);
                TransExtensions.SplitAllMaterials(accessory.transform);
                accessory.transform.parent = tableAccessories.transform;
                accessory.transform.localPosition = Vector3.zero;
                accessory.transform.localRotation = Quaternion.identity;
                accessory.transform.localScale = new Vector3 (0.8f, 0.8f, 0.8f);
                // The new-item badge is shown only for accessories the HUD lists in
                // newAccessories.
                SharedUtils.SetActiveUI(accessory.groupNewInventoryItem, UI_HUD.instance.newAccessories.Contains (info));
                accessory.Setup (info, i);
                _spawnedAccessories.Add(accessory);
            }
        }

        // Shows the empty-list group when there are no accessories, e.g. a count of 0.
        bool showListEmpty = infos.Count <= 0;
        SharedUtils.SetActiveUI(groupNoItems, showListEmpty);

        tableAccessories.repositionNow = true;

        UpdateAccessoryItemVisuals();
        // Scroll reset is started on this window and waits half a second after the table was
        // flagged to reposition.
        StartCoroutine(ResetScrollView());
        yield break;
    }

    /// <summary>
    /// Expects every child of tableAccessories to carry a UI_AvatarAccessoryItem; each one
    /// refreshes its selected look before the set display is updated.
    /// </summary>
    public void UpdateAccessoryItemVisuals() {
        // hide new accessory burst on any accessories that are currently highlighted as new
        for (int i = 0; i < tableAccessories.transform.childCount; i++) {
            Transform child = tableAccessories.transform.GetChild(i);
            UI_AvatarAccessoryItem accessoryItem = child.GetComponent<UI_AvatarAccessoryItem>();
            accessoryItem.External_UpdateSelectedVisuals();
        }
        StartCoroutine(UpdateActiveAccessorySet());
    }

    IEnumerator UpdateActiveAccessorySet() {
        // Waits every frame until the viewer reports that spawning has finished.
        while(!UI_AvatarViewer.instance.finishedSpawning) {
            yield return null;
        }
        if (UI_AvatarViewer.instance.spawnedPlayer.ActiveAccessorySetDef != null) {
            SharedUtils.SetActiveUI(groupIsPartOfSet, true);
            // The set's icon image is found by iconDefID. The yield below waits for the bundle
            // load to finish, and its callback stores the texture in myTex.
            ImageDef setImageDef = ChartDataObject<ImageDef,ImageChartData>.GetDefWithDefID(UI_AvatarViewer.instance.spawnedPlayer.ActiveAccessorySetDef.iconDefID, true);
            Texture2D myTex = null;
            yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAssetAtPath<Texture2D>(setImageDef.bundleID,
            (Texture2D loadedTex) => {
                myTex = loadedTex;
            }, null, QualityLevel.Default, false, false, false));

            // The same texture goes to both set textures, but only the first is made
            // pixel-perfect.
            textureIsPartOfSet.mainTexture = myTex;
            textureIsPartOfSet2.mainTexture = myTex;

            textureIsPartOfSet.MakePixelPerfect();

            SharedUtils.SetActiveUI(groupIsPartOfSet, true);

            _currentSet = LocalizationChartData.GetString(UI_AvatarViewer.instance.spawnedPlayer.ActiveAccessorySetDef.localizedNameID);

            // if you unlocked a set, then trigger level up explosion on your head
            if (UI_HUD.instance != null) {
                // The HUD remembers the last set icon ID. When the viewer's set differs, the tween
                // group, the explosion effect and the sound are played before the new ID is
                // stored.
                if (UI_AvatarViewer.instance.spawnedPlayer.ActiveAccessorySetDef.iconDefID != UI_HUD.instance._currentAccessorySet.iconDefID) {
                    UIUtils.PlayTweenGroup(gameObject, 88, true, true, -1f, false, -1f, -1f);
                    // play the particle burst animation
                    SharedUtils.SetActiveUI(setFXExplode, true);
                    AudioManager.instance.PlaySound("17104", default(Vector3), null, 0f, true, null, null, true);
                }
                UI_HUD.instance._currentAccessorySet.iconDefID = UI_AvatarViewer.instance.spawnedPlayer.ActiveAccessorySetDef.iconDefID;
                SharedUtils.SetActiveUI(setFXExplode, UI_AvatarViewer.instance.spawnedPlayer.ActiveAccessorySetDef.iconDefID != UI_HUD.instance._currentAccessorySet.iconDefID);
            }
        }
        else {
            SharedUtils.SetActiveUI(groupIsPartOfSet, false);
        }
    }


    /// <summary>
    /// Destroys every item under the table and does nothing when the table is missing.
    /// </summary>
    void ClearAccessories () {
        if (tableAccessories == null) {
            return;
        } else {
            SharedUtils.DestroyChildren (tableAccessories.transform);
        }
    }

    IEnumerator RecycleItem () {
        WindowManager.OpenWindow ("UI_Window_RecycleItem", null);
        // The recycle window is opened by name and polled every frame until its instance exists;
        // then it is set up for avatar accessories.
        while (UI_Window_RecycleItem.instance == null) {
            yield return null;
        }
        UI_Window_RecycleItem.instance.Setup (UI_Window_RecycleItem.ERecycleType.AVATAR_ACC);
    }

    #region Menu Buttons

    /// <summary>
    /// Chooses which tab group MUpdate shows; it is reset to Equip in MAwake and MOnEnable.
    /// </summary>
    AccessoryMenu desiredMenu;
    public GameObject groupTradeSelected;
    public GameObject groupEquipSelected;

    public void TabClicked_Equip() {
        desiredMenu = AccessoryMenu.Equip;
    }

    public void TabClicked_Trade() {
        desiredMenu = AccessoryMenu.Trade;
    }

    #endregion

    IEnumerator ResetScrollView() {
        yield return new WaitForSeconds(0.5f);
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Waits two frames, then calls OnClick on the selected sort button so its sort runs over the
    /// new items.
    /// </summary>
    IEnumerator RefreshSort() {
        yield return null;
        yield return null;
        sortListAccessories.selectedButton.OnClick();
    }

    #region Button Callbacks

    public void BtnClicked_RecycleItem () {
        GCR.instance.StartCoroutine (RecycleItem());
    }

    public void BtnClicked_SetIcon() {
        if(_currentSet != null) {
            Dbg.LogError(_currentSet);
            // Shows the localized "22028" message, formatted with the current set's name.
            string msg = LocalizationChartData.Format("22028", _currentSet);
            WindowManager.QueuePopupOK(msg, string.Empty, null, null);
        }
    }

    public void BtnClicked_GoShopping() {
        // The customizer is closed and the active emote is removed on the server and hidden
        // locally before the teleport to level "1445".
        UI_AvatarCustomizer.instance.BtnClicked_Close();
        UserCommXtHandler.SendAvatarEmote(SpecialEmoteID.RemoveActiveEmote, 0);
        if(Avatar_Local.instance != null) {
            Avatar_Local.instance.HideEmote();
        }
        LevelManager.instance.TeleportToLevel("1445", true, true);
    }

    #endregion

    #region Groups

    public GameObject groupLoading;

    #endregion

    public void OnAccessoryAttached () {
        // Attaching any accessory shows the clear button and lays out the top grid at once.
        SharedUtils.SetActiveUI(groupClearAccessoriesButton, true);
        if (gridTopMenu != null) {
            gridTopMenu.Reposition();
        }
    }

    public void OnAccessoryDetached() {
        // The clear button is hidden only once nothing is equipped.
        if (Avatar_Local.instance != null && Avatar_Local.instance.info.EquippedAccessories.Count == 0) {
            SharedUtils.SetActiveUI(groupClearAccessoriesButton, false);
            gridTopMenu.repositionNow = true;
        }
    }

    public void BtnClicked_ClearAllAccessories() {
        string name = avatarInfo.LocalizedName;
        string msg = LocalizationChartData.Format("22196", name);
        // The yes/no popup names the avatar and reports back to ClearAllConfirm with the pressed
        // button's name.
        WindowManager.QueuePopupYesNo(msg, string.Empty, ClearAllConfirm, LocalizationChartData.GetString("2550"), LocalizationChartData.GetString ("2551"));
    }

    void ClearAllConfirm(string inButton) {
        // Only "btn_yes" clears; any other button leaves the accessories as they are.
        if(inButton == "btn_yes") {
            // remove attachments on the player
            UI_AvatarViewer.instance.spawnedPlayer.ClearAccessories(ActorMeshAccessoryAttachPoint.All);
            UI_AvatarViewer.instance.spawnedPlayer.UpdateAttachedAccessoriesForCurrentMesh();
            // aggregate the attached accessories and repopulate the List
            UpdateAccessoryItemVisuals();

            // hide the 'clear all' button
            SharedUtils.SetActiveUI(groupClearAccessoriesButton, false);
            gridTopMenu.repositionNow = true;
        }
    }

    #region Element Outfits

    /// <summary>
    /// Inspector-editable state of the outfit menu. It is a struct held in the outfits field, so
    /// its members are changed in place through that field.
    /// </summary>
    [System.Serializable]
    public struct OutfitMenu {
        public bool menuOn;

        public GameObject[] groupOutfitMenuOn;

        public GameObject[] groupOutfitMenuOff;

        public UI_Btn_Outfit outfitButtonPrefab;

        public UITable table;

        public UIScrollView scrollView;

        /// <summary>
        /// Holds one button per saved outfit, not the add button. A button's index must match its
        /// place here, because SetSelectedOutfit looks buttons up by index.
        /// </summary>
        public List<UI_Btn_Outfit> _outfitButtonList;

        public UI_Btn_Outfit currentSelectedOutfit;
    
        public UI_Btn_SortItem lastSorted;
    }

    [RootSelector ("Max Free Outfits", "GlobalChartData", false, false)]
    public string maxFreeOutfitsDefId;
    int _maxFreeOutfits;
    public OutfitMenu outfits;
    public void OpenOutfitMenu () {
        // Opening swaps the on/off groups, rebuilds every button from the save data and clears the
        // sort selection.
        SharedUtils.SetActiveUIGroup(outfits.groupOutfitMenuOn, true);
        SharedUtils.SetActiveUIGroup(outfits.groupOutfitMenuOff, false);
        outfits.menuOn = true;
        ClearOutfitButtons();
        BuildOutfitButtons();
        sortListAccessories.SetNoneSelected();
    }
    public void CloseOutfitMenu () {
        outfits.menuOn = false;
        SharedUtils.SetActiveUIGroup(outfits.groupOutfitMenuOn, false);
        SharedUtils.SetActiveUIGroup(outfits.groupOutfitMenuOff, true);
    }

    void BuildOutfitButtons () {
        // The count key gives how many slots to read, e.g. 3 means "savedOutfit.000" to
        // "savedOutfit.002". Each slot holds inventory IDs such as "12,40,7".
        int savedOutfitCount = LocalSaveManager.GetInt("savedOutfitCount", 0, true);
        // The add button is spawned first and is not placed in _outfitButtonList.
        SpawnAddButton ();
        for (int i = 0; i < savedOutfitCount; i++) {
            string savedOutfitKey = "savedOutfit." + i.ToString("000");
            if (LocalSaveManager.HasKey(savedOutfitKey, true)) {
                string data = LocalSaveManager.GetString(savedOutfitKey, string.Empty, true);
                string[] invIDString = data.Split(',');
                List<AvatarAccessoryInfo> outfit = new List<AvatarAccessoryInfo>();
                for (int j = 0; j < invIDString.Length; j++) {
                    int invID = int.Parse(invIDString[j]);
                    AvatarAccessoryInfo info = UserInfo.Me.User.GetAvatarAccessoryByInvId(invID);
                    // Inventory IDs the user no longer owns are dropped from the outfit.
                    if (info != null) {
                        outfit.Add(info);
                    }
                }
                // An outfit with no owned items left has its key deleted, later outfits move down
                // one slot, the count is lowered, and the same index is read again.
                if (outfit.Count == 0) {
                    LocalSaveManager.DeleteKey(savedOutfitKey, true);
                    // Example: with count 3 and slot 1 empty, slot 2 is copied into slot 1, key 2
                    // is deleted, the count becomes 2, and i goes back to 1 so the moved outfit is
                    // read.
                    for (int k = i; k < savedOutfitCount - 1; k++) {
                        string nextKey = "savedOutfit." + (k + 1).ToString("000");
                        if (LocalSaveManager.HasKey(nextKey, true)) {
                            LocalSaveManager.SetString("savedOutfit." + k.ToString("000"), LocalSaveManager.GetString(nextKey, string.Empty, true), true, true);
                        } else {
                            LocalSaveManager.DeleteKey("savedOutfit." + k.ToString("000"), true);
                        }
                    }
                    LocalSaveManager.DeleteKey("savedOutfit." + (savedOutfitCount - 1).ToString("000"), true);
                    LocalSaveManager.SetInt("savedOutfitCount", --savedOutfitCount, true, true);
                    i--;
                } else {
                    UI_Btn_Outfit btn = SharedUtils.Instantiate(outfits.outfitButtonPrefab);
                    btn.transform.parent = outfits.table.transform;
                    btn.transform.localPosition = Vector3.zero;
                    btn.transform.localRotation = Quaternion.identity;
                    btn.transform.localScale = Vector3.one;
                    // Empty slots are compacted away, so every earlier slot produced a button, and
                    // slot i is also position i in the button list.
                    btn.Setup(this, UI_Btn_Outfit.MODE.set, i, outfit);
                    outfits._outfitButtonList.Add(btn);
                }
            }
        }
        GCR.instance.StartCoroutine(RepositionOutfits());
    }

    public void SpawnOutfitButton () {
        int savedOutfitCount = LocalSaveManager.GetInt("savedOutfitCount", 0, true);
        // Stops once the saved count reaches the cap read in MAwake.
        if (savedOutfitCount >= _maxFreeOutfits) {
            WindowManager.QueuePopupOK(LocalizationChartData.GetString("19634"), string.Empty, null, null);
            return;
        }

        // The new slot number is the button list length, so the new key follows the last built
        // button.
        int newOutfitNum = outfits._outfitButtonList.Count;

        List<AvatarAccessoryInfo> outfit = UI_AvatarViewer.instance.spawnedPlayer.GetAllAttachedAccessoryInfos();
        if (outfit.Count == 0) {
            WindowManager.QueuePopupOK(LocalizationChartData.GetString("19637"), LocalizationChartData.GetString("18154"), null, null);
            return;
        }

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int idIdx = 0; idIdx < outfit.Count; idIdx++) {
            // Builds e.g. "12,40," and then drops the trailing comma. The empty-outfit check above
            // means there is always one to drop.
            sb.Append(outfit[idIdx].invId.ToString() + ",");
        }
        sb.Length--;

        LocalSaveManager.SetString("savedOutfit." + newOutfitNum.ToString("000"), sb.ToString(), true, true);
        savedOutfitCount++;
        LocalSaveManager.SetInt("savedOutfitCount", savedOutfitCount, true, true);

        UI_Btn_Outfit newBtn = SharedUtils.Instantiate(outfits.outfitButtonPrefab);
        newBtn.transform.parent = outfits.table.transform;
        newBtn.transform.localPosition = Vector3.zero;
        newBtn.transform.localRotation = Quaternion.identity;
        newBtn.transform.localScale = Vector3.one;
        newBtn.Setup(this, UI_Btn_Outfit.MODE.set, newOutfitNum, outfit);
        outfits._outfitButtonList.Add(newBtn);
        // The newly saved outfit becomes the selected one.
        SetSelectedOutfit(newBtn);
        GCR.instance.StartCoroutine(RepositionOutfits());
    }

    void SpawnAddButton () {
        UI_Btn_Outfit btn = SharedUtils.Instantiate(outfits.outfitButtonPrefab);
        btn.transform.parent = outfits.table.transform;
        btn.transform.localPosition = Vector3.zero;
        btn.transform.localRotation = Quaternion.identity;
        btn.transform.localScale = Vector3.one;
        // The add button gets index 999 and no outfit.
        btn.Setup(this, UI_Btn_Outfit.MODE.add, 999, null);
    }

    void ClearOutfitButtons () {
        // Destroy takes effect later in the frame, so childCount and GetChild stay stable through
        // this loop. The add button is destroyed too.
        for (int i = 0; i < outfits.table.transform.childCount; i++) {
            Transform child = outfits.table.transform.GetChild(i);
            if (child == null) {
                Dbg.LogError("NULL child!");
                continue;
            } else {
                Destroy(child.gameObject);
            }
        }
        outfits._outfitButtonList.Clear();
    }

    public void DeleteOutfit (int inIndex) {
        // move all other element outfits up one, and update the count
        int savedOutfitCount = LocalSaveManager.GetInt("savedOutfitCount", 0, true);
        // Example: count 3, delete index 0. The count becomes 2, slot 0 takes slot 1, slot 1 takes
        // slot 2, and key "savedOutfit.002" is deleted.
        LocalSaveManager.SetInt("savedOutfitCount", --savedOutfitCount, true, true);
        for (int i = inIndex; i < savedOutfitCount; i++) {
            string data = (LocalSaveManager.GetString("savedOutfit." + (i+1).ToString("000"), true));
            LocalSaveManager.SetString("savedOutfit." + (i).ToString("000"), data, true, true);
        }
        LocalSaveManager.DeleteKey("savedOutfit." + savedOutfitCount.ToString("000"), true);
        // destroy the button, remove it from the list, and update the indexes on the rest
        GameObject buttonToRecycle = outfits._outfitButtonList[inIndex].gameObject;
        outfits._outfitButtonList.RemoveAt(inIndex);
        Destroy(buttonToRecycle);
        ReorderButtonIndexes();
        GCR.instance.StartCoroutine(RepositionOutfits());
    }

    void ReorderButtonIndexes () {
        for (int i = 0; i < outfits._outfitButtonList.Count; i++) {
            // Each button's index and displayed name are set to its place in the list.
            outfits._outfitButtonList[i].index = i;
            outfits._outfitButtonList[i].UpdateName(i);
        }
    }

    IEnumerator RepositionOutfits () {
        // The table is flagged to reposition, and the scroll view is reset 0.1 seconds later.
        outfits.table.repositionNow = true;
        yield return new WaitForSeconds(0.1f);
        outfits.scrollView.ResetPosition();
    }

    public void SetSelectedOutfit (UI_Btn_Outfit inOutfitButton) {
        SetAllUnselected();
        // Finds the button through its own index, which relies on the list and the indexes
        // agreeing.
        outfits._outfitButtonList[inOutfitButton.index].SetSelected(true);
        outfits.currentSelectedOutfit = inOutfitButton;
    }

    void SetAllUnselected () {
        for (int i = 0; i < outfits._outfitButtonList.Count; i++) {
            outfits._outfitButtonList[i].SetSelected(false);
        }
    }

    #endregion

}
