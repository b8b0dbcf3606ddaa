using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENSANOR.NGUI;

/// <summary>
/// Search box controller: keeps the item list under searchingTarget filtered by the input text and
/// the selected sort tag, and moves the search bar while the input has focus.
/// </summary>
[ManagedBehaviourManager("WindowManager")]
public class UI_Btn_InventorySearch : ManagedBehaviour 
{
	public bool toggleOnReposition = false;					

	private bool _searchOn;
	private UIInputAJ _inputAJ;
	public Transform searchOffsetObject;					// The thing to move when turning search on and off
	public GameObject[] objectsOffDuringSearch;				// Objects to deactiveate while hence searching
	public Vector3 searchingPosition;						// The location searchOffsetObject is moved to when _searchOn
	public Transform searchingTarget;						// The parent transform of what we are searching against
	public UIButton buttonClear;							// The button used to clear the search string [and search string default text]				
	private UIGrid _searchGrid;								// The grid to reposition
	private UITable _searchTable;							// If being used, the table to reposition
	private UIGrid _searchGrid2;							// The grid to reposition (for things like the bonuspage templates)
	private UIButton[] _targetButtons;						// Optional (just have to add one to the scene then), the buttons on the target search, used to disable buttons during search
	private bool defaultStringTyped;						// Bool so that if someone types a string that matches the defaultSearchString it will still be searched
	private bool refocusInput;								// After using the search, this is used to figure out if the input should be refocused

	public UIScrollView scrollView;							// In case, reset grid position
	public UIScrollView scrollView2;						// ... 2

	public UI_SortList sortList;							// The sortlist that is used to sort the searching target

	public List<SearchableItem> searchItems;				// An alternative way to search objects with strings other than the gameobject name (ex: avatar accessories)

	/// <summary>
	/// Pairs a list child with the tags it can be filtered by; items with no known def get a single
	/// empty tag, so they only match when the selected sort tag is empty.
	/// </summary>
	public struct SearchableItem
	{
		public Transform target;
		public List<string> sortTags;
	}

	private string lastSearchString = string.Empty;			// Remember last search string used
	/// <summary>
	/// -1 means no search has run yet; after a search it holds how many items stayed active, which
	/// lets a backspace from a zero-result query be skipped.
	/// </summary>
	private int resultCount = -1;							// ... [remember last search result as well]
	private string defaultSearchString = string.Empty;		// Default search string ("search") so players can just type and we know not to care about it

	public override void MAwake()
	{
		base.MAwake();
		_inputAJ = GetComponent<UIInputAJ>();
		Setup();
	}

	public override void MOnEnable()
	{
		base.MOnEnable();

		//filtering support
		UI_SortList.FilterItems += OnFilterItems;

		// Text left in the box from before the disable is searched again with force, so the list
		// matches it even though lastSearchString already equals it.
		if (_inputAJ.text != defaultSearchString &&
			!string.IsNullOrEmpty(_inputAJ.text))
		{
			lastSearchString = _inputAJ.text;
			Search(lastSearchString, true);
		}
	}

	public override void MOnDisable()
	{
		base.MOnDisable();

		UI_SortList.FilterItems -= OnFilterItems;
	}

	public override void MUpdate()
	{
		base.MUpdate();
		
		// The refocus is run as a coroutine a frame later instead of here, because the clear
		// button press that set the flag also changes the selected object.
		if (refocusInput)
		{
			GCR.instance.StartCoroutine(RefocusInput());
			refocusInput = false;
		}

		// Just auto update based on focus
		if (_inputAJ.isFocused && !_searchOn)
		{
			BtnCLicked_ToggleSearch();
		}
		else if (!_inputAJ.isFocused && _searchOn)
		{
			BtnCLicked_ToggleSearch();
		}

		// Handle movement of searchOffsetObject
		if (_searchOn && searchOffsetObject.localPosition != searchingPosition)
		{
			searchOffsetObject.localPosition = searchingPosition;
			UpdateClippingAnchors();
			
			if (toggleOnReposition)
			{
			}
		}
		else if (!_searchOn && searchOffsetObject.localPosition != SharedUtils.Zero)
		{
			searchOffsetObject.localPosition = SharedUtils.Zero;
			UpdateClippingAnchors();
			
			if (toggleOnReposition)
			{
			}
		}

		// The clear button is hidden for an empty box and for the placeholder text, unless the
		// player actually typed the placeholder word.
		bool showClearButton = true;
		// Show/hide the clear button based on if the search string is at default
		if (_inputAJ.text == defaultSearchString && !defaultStringTyped)
		{
			showClearButton = false;
		}
		else if (string.IsNullOrEmpty(_inputAJ.text))
		{
			showClearButton = false;
		}
		SharedUtils.SetActiveUI(buttonClear.gameObject, showClearButton);
	}

	/// <summary>
	/// Setup this manager.
	/// </summary>
	public void Setup()
	{
		// Try both grid and table
		_searchGrid = searchingTarget.GetComponent<UIGrid>();
		_searchTable = searchingTarget.GetComponent<UITable>();
		// Default search "string"
		defaultSearchString = LocalizationChartData.GetString(_inputAJ.defaultTextDefID);
	}

	/// <summary>
	/// Sets up the search item list.
	/// </summary>
	private void SetupSearchItemList()
	{
		// Built from the current children of searchingTarget; Search rebuilds it whenever the
		// child count changes or the first entry's transform has been destroyed.
		searchItems = new List<SearchableItem>();

		for (int i = 0; i < searchingTarget.transform.childCount; i++)
		{
			Transform transform = searchingTarget.transform.GetChild(i);
			SearchableItem searchItem;
			searchItem = new SearchableItem();
			searchItem.target = transform;
			// Create default sortTags
			searchItem.sortTags = new List<string>() { string.Empty };

			// Some inventory items we want to be able to find some other way [than by the gameobject name], figure out what things should be tagged so that we can
			UI_ShopItem shopItem = transform.GetComponent<UI_ShopItem>();
			UI_AvatarAccessoryItem avatarItem = transform.GetComponent<UI_AvatarAccessoryItem>();
			UI_DenItem denItem = transform.GetComponent<UI_DenItem>();
			UI_Trade_Item tradeItem = transform.GetComponent<UI_Trade_Item>();
			UI_Btn_RecycleItem recycleItem = transform.GetComponent<UI_Btn_RecycleItem>();

			// Only the first matching component type is used, and a def that is neither an avatar
			// nor a den accessory keeps the default empty tag.
			if (shopItem != null)
			{
				AvatarAccessoryDef avatarAccessoryDef = shopItem.ItemInfo.def as AvatarAccessoryDef;
				DenAccessoryDef denAccessoryDef = shopItem.ItemInfo.def as DenAccessoryDef;

				if (avatarAccessoryDef != null)
				{
					searchItem.sortTags = avatarAccessoryDef.sortTags;
				}
				else if (denAccessoryDef != null)
				{
					searchItem.sortTags = denAccessoryDef.sortTags;
				}
			}
			else if (avatarItem != null)
			{
				AvatarAccessoryDef avatarAccessoryDef = avatarItem.AccessoryInfo.def as AvatarAccessoryDef;

				if (avatarAccessoryDef != null)
				{
					searchItem.sortTags = avatarAccessoryDef.sortTags;
				}
			}
			else if (denItem != null)
			{
				DenAccessoryDef denAccessoryDef = denItem.denAccessoryInfo.def as DenAccessoryDef;
				
				if (denAccessoryDef != null)
				{
					searchItem.sortTags = denAccessoryDef.sortTags;
				}
			}
			else if (tradeItem != null)
			{
				AvatarAccessoryDef avatarAccessoryDef = tradeItem.def as AvatarAccessoryDef;
				DenAccessoryDef denAccessoryDef = tradeItem.def as DenAccessoryDef;
				
				if (avatarAccessoryDef != null)
				{
					searchItem.sortTags = avatarAccessoryDef.sortTags;
				}
				else if (denAccessoryDef != null)
				{
					searchItem.sortTags = denAccessoryDef.sortTags;
				}
			}
			else if (recycleItem != null)
			{
				AvatarAccessoryDef avatarAccessoryDef = recycleItem.itemInfo.def as AvatarAccessoryDef;
				DenAccessoryDef denAccessoryDef = recycleItem.itemInfo.def as DenAccessoryDef;
				
				if (avatarAccessoryDef != null)
				{
					searchItem.sortTags = avatarAccessoryDef.sortTags;
				}
				else if (denAccessoryDef != null)
				{
					searchItem.sortTags = denAccessoryDef.sortTags;
				}
			}

			searchItems.Add(searchItem);
		}
	}

	/// <summary>
	/// Raises the filter items event. Just re-search when filtering
	/// </summary>
	private void OnFilterItems()
	{
		// Forced because the text has not changed; only the sort tag has, and the unchanged-text
		// check would otherwise skip the search.
		Search(lastSearchString, true);
	}

	/// <summary>
	/// Searches based on the input string. Unity event.
	/// </summary>
	public void OnSearchChanged()
	{
		// Determine whether or not the input text matches the default string (and that the typed string is not the default just minus the last character)
		if (_inputAJ.text == defaultSearchString && lastSearchString == defaultSearchString.Substring(0, defaultSearchString.Length - 1))
		{
			defaultStringTyped = true;
		}
		else if (_inputAJ.text == defaultSearchString)
		{
			defaultStringTyped = false;
		}

		Search(_inputAJ.text);
	}

	/// <summary>
	/// Sets the search to default, either empty or back at default string.
	/// </summary>
	private void SetSearchToDefault()
	{
		// A focused box shows the placeholder text; an unfocused one is emptied.
		if (_inputAJ.isFocused)
		{
			_inputAJ.text = defaultSearchString;
		}
		else
		{
			_inputAJ.text = string.Empty;
		}
	}

	/// <summary>
	/// Do the actual search.
	/// </summary>
	/// <param name="inString">The string to search against.</param>
	/// <param name="forceSearch">If set to <c>true</c>forceSearch will be true. Used for sortlist searching</param>
	public void Search(string inString, bool forceSearch = false)
	{
		// Lazily create the search item list
		if (searchItems == null || searchItems.Count == 0 || searchItems.Count != searchingTarget.childCount || searchItems[0].target == null)
		{
			SetupSearchItemList();
		}

		// Get the selected sort button value
		string searchOnSortTag = string.Empty;

		if (sortList != null && sortList.sortIDs.Count > 0)
		{
			// sortIDs is indexed by the selected button's position in SortButtons, so both lists
			// must be in the same order; with no selected button IndexOf gives -1 and the lookup
			// throws.
			searchOnSortTag = sortList.sortIDs[sortList.SortButtons.IndexOf(sortList.selectedButton)];
		}

		bool startSearch = true;

		// Make sure we're not already searching for this exact search query so that we don't search like crazy
		// This is done by not searching with the same string or when the typed string is the same as the last search string without the last character and the last result is 0
		// The last character check is because we want a blank search to show all things i.e. the last search was "ba" now its "b", the last character isn't the same
		bool isBackspace = inString.Length > 1 ? lastSearchString == inString.Substring(0, inString.Length - 1) : false;
		// Skips empty input right after the placeholder, the untyped placeholder itself, an
		// unchanged string, and an extension of a zero-result query, unless forceSearch is set.
		if ((string.IsNullOrEmpty(inString) && lastSearchString == defaultSearchString && !defaultStringTyped) || 
		    (inString == defaultSearchString && !defaultStringTyped) || 
		    (inString == lastSearchString || (isBackspace && resultCount == 0)))
		{
			startSearch = forceSearch;
		}

		// Search is on
		if (startSearch)
		{
			Dbg.Log("Searching " + inString);

			// Reset result count.
			resultCount = 0;

			for (int i = 0; i < searchItems.Count; i++)
			{
				if (searchItems[i].target != null)
				{
					// Turn items back on if they match the search
					if (SharedUtils.CaseInsensitiveContains(searchItems[i].target.name, inString))
					{
						// An item must match both the name (case-insensitive substring) and
						// contain the selected sort tag; the empty string matches every name.
						if (searchItems[i].sortTags.Contains(searchOnSortTag))
						{
							SharedUtils.SetActiveUI(searchItems[i].target.gameObject, true);
							resultCount++;
							continue;
						}
					}

					// If we weren't a search match or we didn't contain the search tags, deactivate
					SharedUtils.SetActiveUI(searchItems[i].target.gameObject, false);
				}
			}			

			// Important: reposition everything in case we turned anythign on and off so we don't have empty spaces everywhere
			RepositionGrid();
			RepositionScroll();
		}

		// Stored even when the search was skipped, so the next duplicate and backspace checks
		// compare against what is typed now.
		lastSearchString = inString;
	}

	/// <summary>
	/// A Unity event used when clearing the current search string.
	/// </summary>
	public void BtnClicked_ClearSearch()
	{
		_inputAJ.text = string.Empty;
		defaultStringTyped = false;

		// If we were focused, we're going to set the search back to default, i.e. refocus on the text
		if (_inputAJ.isFocused)
		{
			// Only flagged here; MUpdate starts the refocus coroutine on the next frame.
			refocusInput = true;
		}
	}

	/// <summary>
	/// Refocuses the input field.
	/// </summary>
	private IEnumerator RefocusInput()
	{
		// Wait one so UICamera rebuilds its known objects
		yield return null;
		UICamera.selectedObject = _inputAJ.gameObject;
	}

	/// <summary>
	/// Used by the sort list, if the user selects a search tag that means show everything, clear the search
	/// </summary>
	public void SearchShowAll()
	{
		Search(string.Empty);
	}

	/// <summary>
	/// Toggle search on and off.
	/// </summary>
	public void BtnCLicked_ToggleSearch()
	{
		_searchOn = !_searchOn;
		// Focus is set together with the mode so the focus-driven toggle in MUpdate does not flip
		// it straight back.
		_inputAJ.isFocused = _searchOn;

		// Turning search off, handle logic for if nothing was searched
		if (!_searchOn)
		{
			// Leaving search with an empty box shows every item again and puts the placeholder
			// back.
			if (string.IsNullOrEmpty(_inputAJ.text))
			{
				SearchShowAll();
				SetSearchToDefault();
			}			
		}
		else if (_inputAJ.label.text == defaultSearchString && !defaultStringTyped)
		{
			_inputAJ.text = string.Empty;
		}

		// Turn objects on/off for the search
		for (int i = 0; i < objectsOffDuringSearch.Length; i++)
		{
			SharedUtils.SetActiveUI(objectsOffDuringSearch[i], !_searchOn);
		}

		// Disable 'normal' mode buttons if we are in search mode
		ToggleSearchItemButtons();
	}

	/// <summary>
	/// Toggles the search item buttons.
	/// </summary>
	private void ToggleSearchItemButtons()
	{
		if (_targetButtons == null || _targetButtons.Length == 0)
		{
			// Cached on first use; buttons on children added later are not picked up while the
			// cache is non-empty.
			_targetButtons = searchingTarget.GetComponentsInChildren<UIButton>();
		}

		for (int i = 0; i < _targetButtons.Length; i++)
		{
			if (_targetButtons[i] != null)
			{
				_targetButtons[i].enabled = !_searchOn;
			}
		}
	}

	/// <summary>
	/// Reposition the grid after searching.
	/// </summary>
	private void RepositionGrid()
	{
		if (_searchGrid != null)
		{
			_searchGrid.Reposition();
		}

		if (_searchTable != null)
		{
			_searchTable.Reposition();
		}
	}

	/// <summary>
	/// Resets the scroll position after searching.
	/// </summary>
	private void RepositionScroll()
	{
		if (scrollView != null)
		{
			scrollView.ResetPosition();
		}

		if (scrollView2 != null)
		{
			scrollView2.ResetPosition();
		}
	}

	/// <summary>
	/// Used to 'flash' target objects after repositioning, since clipping anchor won't update until the object is updated
	/// </summary>
	private void ToggleTargets()
	{
		Vector3 oldPos = searchingTarget.position;
		
		SharedUtils.SetActiveUI(searchingTarget.gameObject, false);
		SharedUtils.SetActiveUI(searchingTarget.gameObject, true);
	}

	/// <summary>
	/// Updates the clipping anchors since windows weren't resizing the anchors after repositioning the window. Only problem is that if scollbars are in use, this resets their position.
	/// </summary>
	private void UpdateClippingAnchors()
	{
		// Expects searchingTarget to have a parent; per the summary, this also resets scrollbar
		// positions.
		UIPanel panel = (searchingTarget.parent.GetComponent<UIPanel>());
		
		if (panel != null)
		{
			panel.UpdateAnchors();
		}
	}
}
