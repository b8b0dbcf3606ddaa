/*
 * Shows one accessory in the den customization list. InitialSetup binds the accessory, fills in
 * the label and duplicate badge, and decides whether the row can be dragged into the den. MUpdate
 * watches the background's visibility: becoming visible starts Show, which loads a 3D preview
 * under an "Attachment" child, and becoming hidden destroys that preview. The same pass highlights
 * the row when its accessory is placed as an item, flooring or wallpaper. Selecting the row places
 * or removes the item, and a mostly vertical drag out of the row spawns it for dragging.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_DenItem : ManagedBehaviour
{
    public UITexture m_icon;
    public UILabel m_label;
    public UIWidget widgetLabelBG;
    public GameObject highlight;
    public UIWidget background;

    /// <summary>
    /// _uiSpawned is set once a preview is loaded and kept. _spawned mirrors the placed check in
    /// MUpdate. _loading tracks the indicator state. _showRunning lets only one Show run at a time.
    /// </summary>
    private bool _uiSpawned = false;
    private bool _spawned = false;
    private bool _loading = false;
    private bool _showRunning = false;

    private Vector2 _pressPosition;
    private bool _canDragOut = false;

    public DenAccessoryInfo denAccessoryInfo { get; private set; }
    public int inventoryIndex { get; private set; }

    public GameObject groupLoading;

    private bool _isVisible = false;

    /// <summary>
    /// True only when the local avatar and its mover exist and the mover is in MoveInWorld.
    /// Pressing and dragging the row both require this.
    /// </summary>
    private bool _playerInProperState
    {
        get
        {
            bool inProperState = false;
            if (Avatar_Local.instance != null && Avatar_Local.instance.Mover != null && Avatar_Local.instance.Mover.State == ActorMoverState.MoveInWorld)
                inProperState = true; ;

            return inProperState;
        }
    }

    private GameObject _attachGameObject = null;

    public UILabel labelDuplicate;
    public GameObject groupDuplicate;
    public GameObject groupIsInteractive;
    public GameObject groupNewInventoryItem;
    private int _duplicates = 0;

    //---------------------------------------------------
    public void InitialSetup(DenAccessoryInfo inInfo, int inDuplicates, int index)
    {
        if(inInfo == null)
            Dbg.LogError("inInfo is NULL for: " +name);
        
		
        denAccessoryInfo = inInfo;
        _duplicates = inDuplicates;
        inventoryIndex = index;

        DenAccessoryDef def = denAccessoryInfo.def as DenAccessoryDef;

        string label = LocalizationChartData.GetString(def.localizedNameID);
        m_label.text = label;
        // The GameObject is renamed to the localized label.
        name = label; 


        // Labels longer than 18 characters switch to ShrinkContent inside a 225 by 60 area.
        if(m_label.text.Length > 18)
        {
            m_label.overflowMethod = UILabel.Overflow.ShrinkContent;
              m_label.width = 225;
             m_label.height = 60;
        }

        // Fish, flooring and wallpaper cannot be dragged out, though their rows can still be
        // selected.
        _canDragOut =
            def.itemType != DenAccessoryDef.EItemType.FISH &&
            def.itemType != DenAccessoryDef.EItemType.FLOORING &&
            def.itemType != DenAccessoryDef.EItemType.WALLPAPER;


        // The badge appears only for two or more copies, but its text is always written.
        SharedUtils.SetActiveUI(groupDuplicate, _duplicates > 1);
        labelDuplicate.text = SharedUtils.FormatNumber(_duplicates);


        SharedUtils.SetActiveUI(groupIsInteractive, false);
    }

    //---------------------------------------------------
    public void BtnClicked_OnPress()
    {
        if (!_canDragOut || !_playerInProperState)
            return;

        // Stores the press position so BtnClicked_OnDragOut can measure how far the pointer moved.
        _pressPosition = Input.mousePosition;
        SharedUtils.SetActiveUI(groupNewInventoryItem, false);
    }

    //---------------------------------------------------
    public void BtnClicked_OnDragOver()
    {

    }

    //---------------------------------------------------
    public void BtnClicked_OnDragOut()
    {
        if (!_canDragOut || !_playerInProperState)
            return;

        // A drag that is more horizontal than vertical is ignored. For a press at (100,100),
        // moving to (140,120) gives x=40 and y=20, so it returns. Moving to (110,160) gives x=10
        // and y=60, so it proceeds, and equal distances proceed too.
        float x = Mathf.Abs(_pressPosition.x - Input.mousePosition.x);
        float y = Mathf.Abs(_pressPosition.y - Input.mousePosition.y);

        if (y < x)
            return;

        UI_DenCustomize.instance.DragOut();

        // The item is spawned only if it is not already placed in the den.
        if (!_spawned)
            GCR.instance.StartCoroutine(SpawnDenItemInWorld(true));
    }

    //---------------------------------------------------
    void SpawnAttachPoint()
    {
        if (_attachGameObject == null)
        {
            // Created once and reused, parented with an identity transform, and given this row's
            // layer.
            _attachGameObject = new GameObject("Attachment");
            _attachGameObject.transform.parent = gameObject.transform;
            _attachGameObject.transform.localPosition = SharedUtils.Zero;
            _attachGameObject.transform.localRotation = SharedUtils.Identity;
            _attachGameObject.transform.localScale = SharedUtils.One;
            SharedUtils.SetLayerRecursively(_attachGameObject, gameObject.layer);
        }
    }


    //---------------------------------------------------
    private IEnumerator Show()
    {
        // Waits for any earlier Show to finish. MOnDisable clears the flag in case that earlier
        // run was stopped.
        while (_showRunning)
            yield return null;
        _showRunning = true;

        SpawnAttachPoint();
        SharedUtils.SetActive(_attachGameObject, true);

        // The load is skipped when a preview has already been kept.
        if (!_uiSpawned)
        {
            Loading(true);

            if (denAccessoryInfo == null)
            {
                Dbg.LogError("NULL denAccessoryInfo - UI_DenItem");
                Loading(false);
                _showRunning = false;
                yield break;
            }

            DenAccessoryDef denAccDef = denAccessoryInfo.def as DenAccessoryDef;

            // Flooring and wallpaper skip the data asset. For other items, the interactive badge
            // turns on when the loaded data has social entries, and a missing asset leaves the
            // badge off as set in InitialSetup.
            if (denAccDef.itemType != DenAccessoryDef.EItemType.FLOORING && denAccDef.itemType != DenAccessoryDef.EItemType.WALLPAPER)
            {
                DenAccessoryDataObject data = null;
                string dataPath = "DenAccessories/" + denAccDef.bundleID + "/Data";
                yield return StartCoroutine(BundleManager.instance.LoadBundledAssetAtPath<DenAccessoryDataObject>(dataPath, delegate (DenAccessoryDataObject loadedAsset) { data = loadedAsset; }));


                if (data != null)
                {
                    SharedUtils.SetActiveUI(groupIsInteractive, data.socialInfo.Count > 0);
                }
            }


            yield return GCR.instance.StartCoroutine(SharedUtils.GetModel
                (
                _attachGameObject,
                m_icon,
                denAccessoryInfo.def,
                denAccessoryInfo.color1DefID,
                denAccessoryInfo.color2DefID,
                denAccessoryInfo.color3DefID,
                denAccessoryInfo.color4DefID,
                true,
                true,
                true
                ));

            // If the row scrolled out of view during the load, or the attach point is gone, the
            // preview is discarded. Otherwise it is kept, so later Show calls skip the load.
            if (!_isVisible || _attachGameObject == null)
            {
                Destroy(_attachGameObject);
            }
            else
            {
                _uiSpawned = true;
            }
            Loading(false);
        }
        _showRunning = false;
        
    }

    //---------------------------------------------------
    private void Hide()
    {
        // Destroys the attach point and clears _uiSpawned so the next Show loads again. Unity's
        // null check on the destroyed object lets SpawnAttachPoint create a new one.
        if (_uiSpawned)
        {
            Destroy(_attachGameObject);
            _uiSpawned = false;
        }

        Destroy(_attachGameObject);
        _uiSpawned = false;
    }
    

    //---------------------------------------------------
    private IEnumerator SpawnDenItemInWorld(bool inDrag)
    {
        // The loading indicator stays on for as long as the world spawn coroutine runs.
        Loading(true);
        yield return GCR.instance.StartCoroutine(UI_DenCustomize.instance.External_SpawnDenItemInWorld(denAccessoryInfo, inDrag));
        Loading(false);
    }

    //---------------------------------------------------
    public void BtnClicked_Select()
    {
        DenAccessoryDef def = denAccessoryInfo.def as DenAccessoryDef;

        // With more than one copy, selecting opens the duplicate drawer and stops. Otherwise it
        // closes the drawer and either spawns the item or removes whatever placed item, flooring
        // or wallpaper shares this invId.
        if (_duplicates > 1)
        {
            UI_DenCustomize.instance.dupItemDrawerOpen = true;
            UI_DenCustomize.instance.ShowDuplicateItems(def);
            return;
        }

        UI_DenCustomize.instance.dupItemDrawerOpen = false;

        if (!_spawned)
        {
            GCR.instance.StartCoroutine(SpawnDenItemInWorld(false));
        }
        else
        {

            for (int i = 0; i < DenItemManager.instance.denItems.Count; i++)
            {
                DenItem denItem = DenItemManager.instance.denItems[i];
                if (denItem.denAccessoryInfo.invId == denAccessoryInfo.invId)
                {
                    DenItemManager.instance.RemoveAccessory(denItem);
                    break;
                }
            }

            if (DenItemManager.instance.flooring != null)
            {
                if (denAccessoryInfo.invId == DenItemManager.instance.flooring.invId)
                    DenItemManager.instance.RevertFlooring();
            }

            if (DenItemManager.instance.wallPaper != null)
            {
                if (denAccessoryInfo.invId == DenItemManager.instance.wallPaper.invId)
                    DenItemManager.instance.RevertWallpaper();
            }
        }
    }

    //---------------------------------------------------
    public override void MOnDisable()
    {
        base.MOnDisable();
        // Deactivation stops a running Show, so the next Show must not wait for it.
        _showRunning = false;
    }

    //---------------------------------------------------
    public override void MUpdate()
    {
        base.MUpdate();

        // Show and Hide fire only when the visibility changes. For example, going from false to
        // true starts Show once and not on every frame.
        bool isVisible = background.isVisible;

        if (_isVisible != isVisible)
        {
            if (isVisible)
            {
                StartCoroutine(Show());
            }
            else
            {
                Hide();
            }
            _isVisible = isVisible;
        }


        // Rows with duplicates are never highlighted and skip the placed check.
        if (_duplicates > 1)
        {
            SharedUtils.SetActiveUI(highlight, false);
            return;
        }
		
		// A row without an accessory deactivates itself.
		if (denAccessoryInfo == null)
        {
            SharedUtils.SetActiveUI(gameObject, false);
            return;
        }

        bool spawned = false;
        // The row counts as placed if any den item shares its invId. Otherwise, the current
        // flooring or wallpaper invId is checked.
        if(DenItemManager.instance)
        {
            for (int i = 0; i < DenItemManager.instance.denItems.Count; i++)
            {
                DenItem denItem = DenItemManager.instance.denItems[i];
                if (denItem.denAccessoryInfo.invId == denAccessoryInfo.invId)
                {
                    spawned = true;
                    break;
                }
            }
        }

        if (!spawned && DenItemManager.instance != null)
        {
            if (DenItemManager.instance.flooring != null && denAccessoryInfo.invId == DenItemManager.instance.flooring.invId ||
                DenItemManager.instance.wallPaper != null && denAccessoryInfo.invId == DenItemManager.instance.wallPaper.invId)
            {
                spawned = true;
            }
        }


        _spawned = spawned;
        

        SharedUtils.SetActiveUI(highlight, _spawned);
    }

    //---------------------------------------------------
    public void Loading(bool InBool)
    {
        // Repeated calls with the same value do nothing.
        if (_loading == InBool)
            return;

        SharedUtils.SetActiveUI(groupLoading, InBool);

        _loading = InBool;
    }
}
