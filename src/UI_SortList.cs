/*
 * Builds a row of category buttons for filtering avatar or den accessories, and tracks which one
 * is selected. Setup reads category IDs, names and icons from chart data into three parallel lists
 * and drops categories with no matching items. BuildList then turns what remains into buttons
 * under a UIGrid, selects the alphabetically first one and sizes the cells. Selecting a button can
 * raise the static FilterItems event, which other code handles to filter its items. Reset forces a
 * rebuild for the current sort type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_SortList : ManagedBehaviour
{

    public enum ESortType
    {
        AVATAR_ACCESSORIES,
        DEN_ACCESSORIES
    };

    /// <summary>
    /// Defaults to AVATAR_ACCESSORIES, so a Reset before any Setup rebuilds that type.
    /// </summary>
    private ESortType _sortType;
    public UI_Btn_SortItem sortButtonPrefab;
    public UIGrid grid;

    /// <summary>
    /// _sortList, _sortIDs and _imageDefs stay parallel by index while Setup filters them.
    /// BuildList later sorts _sortList in place, and from then on its order is alphabetical.
    /// </summary>
    private List<string> _sortList = new List<string>();
    private List<string> _sortIDs = new List<string>();
    private List<UI_Btn_SortItem> _sortButtons = new List<UI_Btn_SortItem>();
    private List<ImageDef> _imageDefs = new List<ImageDef>();

    public List<string> sortList { get { return _sortList; } }
    public List<string> sortIDs { get { return _sortIDs; } }
    public List<UI_Btn_SortItem> SortButtons { get { return _sortButtons; } }

    public UI_Btn_SortItem selectedButton { get; private set; }

    private bool _setup;

    public UIWidget widgetWidth;

    public static event Action FilterItems;

    
    public void Setup(ESortType inSortType, bool isRecycle = false, List<PurchasedItemInfo> inInfos = null)
    {
        // This runs once until Reset clears _setup, and again for another sort type (a shop or
        // recycle window set up for another kind of item).
        if (_setup == false || inSortType != _sortType)
        {
            ClearList();

            grid.cellWidth = 200;

            _imageDefs.Clear();
            _sortIDs.Clear();
            _sortList.Clear();

            _sortType = inSortType;

            switch (inSortType)
            {
                case ESortType.AVATAR_ACCESSORIES:
                    _sortIDs = AvatarAccessorySortChartData.GetDefIDs();
                    _sortList = AvatarAccessorySortChartData.GetDefNames();

                    for (int i = 0; i < _sortIDs.Count; ++i)
                    {
                        AvatarAccessorySortDef sortDef = AvatarAccessorySortChartData.GetDefWithDefID(_sortIDs[i]);
                        ImageDef imageDef = ImageChartData.GetDefWithDefID(sortDef.imageRef);

                        _imageDefs.Add(imageDef);
                    }

                    if (inInfos == null)
                    {
                        // Walks backward so RemoveAt does not shift the entries still to be
                        // checked, and removes the same index from all three lists to keep them
                        // aligned. Example: with four categories where only index 2 has no items,
                        // index 3 is kept and index 2 is removed from each list, leaving three.
                        for (int i = _sortIDs.Count - 1; i >= 0; --i)
                        {
                            List<AvatarAccessoryInfo> items = new List<AvatarAccessoryInfo>();

                            // On the level with this ID, the best-dressed item lookup is used
                            // instead of the regular one.
                            if (SingletonManagerBase<LevelManager>.instance.currentLevelID == "21886")
                                items = SharedUtils.GetAvatarItemsBestDressed(_sortIDs[i]);
                            else
                                items = SharedUtils.GetAvatarItems(_sortIDs[i]);

                            if (items.Count == 0)
                            {
                                _sortList.RemoveAt(i);
                                _sortIDs.RemoveAt(i);
                                _imageDefs.RemoveAt(i);
                            }
                        }
                    }
                    else
                    {
                        // With infos given, a category survives only if at least one of those
                        // infos carries its sort tag.
                        for (int i = _sortIDs.Count - 1; i >= 0; --i)
                        {
                            if (SharedUtils.GetAvatarItemCountWithSortTag(inInfos, _sortIDs[i]) == 0)
                            {
                                _sortList.RemoveAt(i);
                                _sortIDs.RemoveAt(i);
                                _imageDefs.RemoveAt(i);
                            }
                        }
                    }

                    break;

                case ESortType.DEN_ACCESSORIES:
                    _sortIDs = DenAccessorySortChartData.GetDefIDs();
                    _sortList = DenAccessorySortChartData.GetDefNames();

                    for (int i = 0; i < _sortIDs.Count; ++i)
                    {
                        DenAccessorySortDef sortDef = DenAccessorySortChartData.GetDefWithDefID(_sortIDs[i]);
                        ImageDef imageDef = ImageChartData.GetDefWithDefID(sortDef.imageRef);

                        _imageDefs.Add(imageDef);
                    }

                    if (inInfos == null)
                    {
                        for (int i = _sortIDs.Count - 1; i >= 0; --i)
                        {
                            List<DenAccessoryInfo> items = SharedUtils.GetDenItems(_sortIDs[i]);

                            // Den item lookups may return null, which counts as empty.
                            if (items == null || items.Count == 0)
                            {
                                _sortList.RemoveAt(i);
                                _sortIDs.RemoveAt(i);
                                _imageDefs.RemoveAt(i);
                            }
                        }
                    }
                    else
                    {
                        for (int i = _sortIDs.Count - 1; i >= 0; --i)
                        {
                            if (SharedUtils.GetDenItemCountWithSortTag(inInfos, _sortIDs[i]) == 0)
                            {
                                _sortList.RemoveAt(i);
                                _sortIDs.RemoveAt(i);
                                _imageDefs.RemoveAt(i);
                            }
                        }
                    }

                    break;

                default:
                    Dbg.Log(inSortType + " is unsupported as a sort type");
                    break;
            }

            BuildList();
            _setup = true;
        }
    }

    private void ClearList()
    {
        // Always removes child 0 with DestroyImmediate so the child count drops on each pass; a
        // deferred Destroy would leave the count unchanged and the loop would never end.
        while (grid.transform.childCount > 0)
        {
            Transform child = grid.transform.GetChild(0);

            DestroyImmediate(child.gameObject);
        }

        _sortButtons.Clear();
    }

    public void BtnClicked()
    {
        if (this.gameObject.activeSelf == true)
            SharedUtils.SetActiveUI(this.gameObject, false);
        else
            SharedUtils.SetActiveUI(this.gameObject, true);
    }

    private void BuildList()
    {
        grid.sorting = UIGrid.Sorting.Alphabetic;

        // Buttons are created in the filtered chart order; the grid's Alphabetic sorting sets
        // their on-screen order when it repositions them.
        for (int i = 0; i < _imageDefs.Count; ++i)
        {
            UI_Btn_SortItem sortButton = SharedUtils.Instance(sortButtonPrefab) as UI_Btn_SortItem;
            sortButton.transform.parent = grid.transform;
            sortButton.transform.localPosition = SharedUtils.Zero;
            sortButton.transform.localScale = SharedUtils.One;
            sortButton.transform.localRotation = SharedUtils.Identity;

            // Buttons at even indices (0, 2, 4 and so on) get a horizontally flipped background.
            if (i % 2 == 0)
                sortButton.spriteBG.flip = UIBasicSprite.Flip.Horizontally;

            SharedUtils.SetActiveUI(sortButton.gameObject, false);
           SharedUtils.SetActiveUI(sortButton.gameObject, true);

            ImageDef imageDef = _imageDefs[i];
            sortButton.Setup(imageDef, _sortList[i], this);

            _sortButtons.Add(sortButton);
        }

        // The local is the same list object, so this sorts _sortList itself, while _sortIDs and
        // _imageDefs keep the earlier order.
        var sortList = _sortList;
        sortList.Sort();

        //Get the first child and force select it
        for (int i = 0; i < grid.transform.childCount; ++i)
        {
            Transform child = grid.transform.GetChild(i);
            // Buttons are matched by object name against the first sorted entry, and the match is
            // selected without forcing FilterItems.
            if (sortList.Count > 0 && sortList[0] == child.name)
            {
                UI_Btn_SortItem button = child.GetComponent<UI_Btn_SortItem>();

                SetSelectedButton(button, false);
                break;
            }
        }

        SetDepth(sortList);

        int cellWidth;
        if (_imageDefs.Count > 0)
        {
            // Splits the widget width evenly with integer division and caps it at MAX_WIDTH.
            // Example: width 900 over 5 buttons gives 180, capped to 160; width 600 over 5 gives
            // 120; no buttons gives 0.
            cellWidth = widgetWidth.width / _imageDefs.Count;
        }
        else
        {
            cellWidth = 0;
        }

        const int MAX_WIDTH = 160;
        if (cellWidth < MAX_WIDTH)
        {
            grid.cellWidth = cellWidth;
        }
        else
        {
            grid.cellWidth = MAX_WIDTH;
        }

        grid.repositionNow = true;
    }

    private void SetDepth(List<string> inSortedList)
    {
        List<UI_Btn_SortItem> sortedList = new List<UI_Btn_SortItem>();

        // Looks up each name among the grid's children and gives that button a depth equal to its
        // alphabetical position, so the first name gets depth 0.
        for (int i = 0; i < inSortedList.Count; ++i)
        {
            Transform t = grid.transform.FindChildByName(inSortedList[i]);
            UI_Btn_SortItem btn = t.GetComponent<UI_Btn_SortItem>();

            sortedList.Add(btn);
        }

        for (int i = 0; i < sortedList.Count; ++i)
        {
            sortedList[i].SetDepth(i);
        }
    }

    public override void MUpdate()
    {
        base.MUpdate();

		// Only the den sort list recovers from having no selection. It clicks the alphabetically
		// first button on each frame while selectedButton is null.
		if (_sortType == ESortType.DEN_ACCESSORIES)
		{
			if (selectedButton == null)
			{
				List<string> sortList = _sortList;
				sortList.Sort();

				//Get the first child and force select it
				for (int i = 0; i < grid.transform.childCount; ++i)
				{
					Transform child = grid.transform.GetChild(i);
					if (sortList[0] == child.name)
					{
						UI_Btn_SortItem button = child.GetComponent<UI_Btn_SortItem>();

						button.OnClick();

						break;
					}
				}
			}
		}
    }

    public void SetSelectedButton(UI_Btn_SortItem inSelectedButton, bool inForceSort)
    {
        // With no buttons built, the selection is cleared rather than falling back to a button.
        if( _sortButtons.Count == 0 )
        {
            Dbg.LogWarning("No sort buttons");
            selectedButton = null;
            return;
        }

        // A null argument falls back to the first button in build order, not the alphabetically
        // first one.
        if (inSelectedButton == null)
        {
            Dbg.LogWarning("UI_SortList.SetSelectedButton: inSelectedButton is NULL");
            inSelectedButton = _sortButtons[0];
        }

        selectedButton = inSelectedButton;

        // FilterItems fires when forced, or whenever the avatar clothing window instance exists,
        // even for an unforced selection such as the one BuildList makes.
        if (inForceSort == true || UI_Window_AvatarClothing.instance != null)
        {
            if (FilterItems != null)
                FilterItems();
        }
    }

    /// <summary>
    /// Clears both the tracked selection and each button's selected flag, without raising
    /// FilterItems.
    /// </summary>
    public void SetNoneSelected()
    {
        selectedButton = null;

        for (int i = 0; i < SortButtons.Count; ++i)
            SortButtons[i].selected = false;
    }

    /// <summary>
    /// Passes no infos, so the rebuild filters categories by the regular item lookups rather than
    /// by a given list.
    /// </summary>
    public void Reset(bool isRecycle = false)
    {
        _setup = false;
        Setup(_sortType, isRecycle);
    }
}
