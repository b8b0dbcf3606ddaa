/*
 * Popup listing the avatars required by a treasure hunt, a party's level or a level gate. Each
 * Setup overload stores its source and replaces the title or message text when given non-empty
 * text. It spawns one icon-and-name item per required avatar ID into gridAnimals, repositions the
 * grid and schedules ResetScroll for 0.1 seconds later. The store button opens the avatar-create
 * window and polls in a coroutine until that window's instance exists. It then switches that
 * window to purchase mode limited to the same avatars, and closes this popup along with the
 * treasure hunt map and parties windows. OnClose destroys the spawned items and clears all stored
 * sources.
 */
using FENSANOR.NGUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_Popup_RequiredAvatar : UIWindow
{
    #region Public Editor Fields

    [SerializeField]
    public UIGrid gridAnimals;
    [SerializeField]
    public UIScrollView scrollView;
    [SerializeField]
    public GameObject requiredAvatarItem;
    [SerializeField]
    public UILabel message;
    [SerializeField]
    public UILabel title;

    #endregion

    #region Fields

    /// <summary>
    /// Each Setup sets one of these. SetupAvatarCreate checks them in order, so if more than one is
    /// set, the level gate wins, then the party, then the treasure hunt.
    /// </summary>
    private TreasureHuntDef _treasureHuntDef = null;
    private PartyDef _partyDef = null;
    private LevelDef _partyLevelDef = null;
    private LevelGate _levelGate = null;

    #endregion

    #region Setup

    public void Setup(TreasureHuntDef def, EventDelegate del = null, string messageText = "")
    {
        _treasureHuntDef = def;
        // Empty or null text keeps whatever the label already shows.
        if (message != null && !string.IsNullOrEmpty(messageText))
        {
            message.text = messageText;
        }

        // Each ID must resolve to an AvatarDef, because curDef is used without a null check.
        for (int i = 0; i < _treasureHuntDef.allowedAvatars.Count; i++)
        {
            AvatarDef curDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(_treasureHuntDef.allowedAvatars[i]);
            SpawnRequiredAvatarItem(curDef.iconDefID, curDef.localizedNameID);
        }
        gridAnimals.Reposition();

        Invoke("ResetScroll", 0.1f);
    }

    public void Setup(PartyDef def, EventDelegate del = null, string messageText = "")
    {
        _partyDef = def;
        // Party avatars come from the party's level definition. That definition is cached here so
        // SetupAvatarCreate can use it later.
        _partyLevelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(_partyDef.levelRef);
        if (message != null && !string.IsNullOrEmpty(messageText))
        {
            message.text = messageText;
        }

        for (int i = 0; i < _partyLevelDef.allowedAvatars.Count; i++)
        {
            AvatarDef curDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(_partyLevelDef.allowedAvatars[i]);
            SpawnRequiredAvatarItem(curDef.iconDefID, curDef.localizedNameID);
        }
        gridAnimals.Reposition();

        Invoke("ResetScroll", 0.1f);
    }

    public void Setup(LevelGate gate, string titleText = "", string messageText = "")
    {
        _levelGate = gate;
        if (title != null && !string.IsNullOrEmpty(titleText))
        {
            title.text = titleText;
        }
        if (message != null && !string.IsNullOrEmpty(messageText))
        {
            message.text = messageText;
        }

        for (int i = 0; i < gate.secretAvatarIds.Count; i++)
        {
            AvatarDef curDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(gate.secretAvatarIds[i]);
            SpawnRequiredAvatarItem(curDef.iconDefID, curDef.localizedNameID);
        }
        gridAnimals.Reposition();

        Invoke("ResetScroll", 0.1f);
    }

    #endregion

    #region Button Events

    public void BtnClicked_GotoStore()
    {
        WindowManager.OpenWindow("UI_Window_AvatarCreate");
        GCR.instance.StartCoroutine(WaitForAvatarCreate());
    }

    /// <summary>
    /// Yields one frame at a time until the avatar-create instance exists; there is no timeout.
    /// </summary>
    IEnumerator WaitForAvatarCreate()
    {
        while (UI_Window_AvatarCreate.instance == null)
        {
            yield return null;
        }
        SetupAvatarCreate(UI_Window_AvatarCreate.instance);
    }
    #endregion

    #region Private Functions

    private void ResetScroll()
    {
        scrollView.ResetPosition();
    }
    /// <summary>
    /// If the instance has gone null again by the time this runs, a fresh wait coroutine is
    /// started.
    /// </summary>
    private void SetupAvatarCreate(UIWindow window)
    {
        if (UI_Window_AvatarCreate.instance != null)
        {
            // The empty list is what BuildButtons receives when no source is stored.
            List<AvatarDef> defs = new List<AvatarDef>();
            if (_treasureHuntDef != null)
            {
                defs = ChartDataObject<AvatarDef, AvatarChartData>.GetDefsWithDefIDs(_treasureHuntDef.allowedAvatars);
            }
            if (_partyDef != null)
            {
                defs = ChartDataObject<AvatarDef, AvatarChartData>.GetDefsWithDefIDs(_partyLevelDef.allowedAvatars);
            }
            if (_levelGate != null)
            {
                defs = ChartDataObject<AvatarDef, AvatarChartData>.GetDefsWithDefIDs(_levelGate.secretAvatarIds);
            }

            // Sets purchase mode first, then applies the mode settings, then builds buttons for
            // the required avatars only.
            UI_Window_AvatarCreate.instance.selectionMode.mode = UI_Window_AvatarCreate.SelectionMode.Mode.Purchase;
            UI_Window_AvatarCreate.instance.ApplyModeBasedSettings();
            UI_Window_AvatarCreate.instance.BuildButtons(defs);
            WindowManager.CloseWindow("UI_Window_TreasureHuntMap");
            WindowManager.CloseWindow("UI_Window_Parties");
            this.Close();
        }
        else
        {
            GCR.instance.StartCoroutine(WaitForAvatarCreate());
        }
    }

    public void BtnClicked_Cancel()
    {
        Close();
    }

    private void OnAvatarSelectionClose(IMessage inMsg)
    {
        
    }

    protected override void OnClose()
    {
        //Destroy the spawned items
        int childCount = gridAnimals.transform.childCount;
        for (int i = childCount - 1; i > 0; i--)//set i>0 because we don't want to destroy the template
        {
            // Destroy takes effect at the end of the frame, so the children and childCount read
            // above stay valid for the whole loop.
            Destroy(gridAnimals.transform.GetChild(i).gameObject);
        }

        _partyDef = null;
        _treasureHuntDef = null;
        _levelGate = null;
        base.OnClose();
    }

    /// <summary>
    /// Clones the item template and fills the first UITexture and UILabel found in it with the icon
    /// and the localized name. It parents the clone under the grid at unit scale and zero position.
    /// The caller is responsible for repositioning the grid.
    /// </summary>
    private void SpawnRequiredAvatarItem(string inIconDefID, string inAnimalName)
    {
        GameObject spawnedScoringItem = SharedUtils.Instance(requiredAvatarItem) as GameObject;
        UITexture spawnedTexture = spawnedScoringItem.GetComponentInChildren<UITexture>();
        UILabel spawnedItemName = spawnedScoringItem.GetComponentInChildren<UILabel>();
        spawnedScoringItem.transform.parent = gridAnimals.transform;
        spawnedScoringItem.transform.localScale = Vector3.one;
        spawnedScoringItem.transform.localPosition = SharedUtils.Zero;

        if (spawnedTexture)
        {
            SharedUtils.SetIconUsingImageDefID(inIconDefID, spawnedTexture);
        }
        if (spawnedItemName)
        {
            spawnedItemName.text = LocalizationChartData.GetString(inAnimalName);
        }

    }

    #endregion
}
