/*
 * Builds a scrolling, wrapping list of name labels for one name barrel and reports the centred
 * label as the chosen name. BuildList makes one UI_SelectNameLabel for each localization def found
 * for BarrelIndex, puts it under the grid and records it in _spawnedStrings. When the scroll view
 * centres a child, OnButtonCentered deselects the previous label and selects the new one. The
 * label then calls SetSelectedName, which stores it and tells the create-name or pet-shop window
 * to refresh. Random and by-ID selection also work by centring a label, so they go through the
 * same path.
 */
using UnityEngine;
using System.Collections.Generic;

[ManagedBehaviourManagerAttribute("WindowManager")]
public class UI_SelectName : ManagedBehaviour
{
	/// <summary>
	/// Either window may be unset; SetSelectedName checks each one for null before notifying it.
	/// </summary>
	public UI_Window_CreateAName createNameWindow;
	public UI_Window_PetShop_CreateName petShopNameWindow;
	public List<string> stringList;
	/// <summary>
	/// Holds the GameObject of each label BuildList spawned, in list order; random selection,
	/// SelectName and gender relabelling all iterate it.
	/// </summary>
	public List<GameObject> _spawnedStrings;
	public UI_SelectNameLabel labelName;
	public Color defaultColor;
	public Color selectedColor;
	public string selectedName;
	/// <summary>
	/// Passed to AvatarNameUtils.GetNameDefListForBarrel; a value of 2 also makes SetSelectedName
	/// push the chosen label's gender to the owning window.
	/// </summary>
	public int BarrelIndex = 1;
	public Vector3 selectedSize = new Vector3(1.2f, 1.2f, 1f);
	public UIGrid grid;
	public UIScrollView scrollView;
	public UICenterOnChild centerOnChild;
  
	private UI_SelectNameLabel _prevCentered;
	private UI_SelectNameLabel _selected;
	/// <summary>
	/// Null until the first selection on barrel 2, so that selection always triggers a gender
	/// update; afterwards it holds the last selected label's gender.
	/// </summary>
	private bool? _lastWasFemale;
	/// <summary>
	/// Returns "-1" until a label has been selected, otherwise the defID of the selected label's
	/// localization def.
	/// </summary>
	public string LocalizedID {
	  get { return (_selected != null) ? _selected.LocalizedNameDef.defID : "-1"; }
	}
  

	public override void MStart()
	{
		base.MStart();
		BuildList();

		// Selection is driven by centring: each centre event from the scroll view goes to
		// OnButtonCentered.
		centerOnChild.onCenter += OnButtonCentered;
	}
	
	public void BuildList()
	{
		List<string> _stringList = AvatarNameUtils.GetNameDefListForBarrel(BarrelIndex);
		
		for (int i = 0; i < _stringList.Count; i++)
		{
			// IDs with no localization def are skipped, so _spawnedStrings can be shorter than the
			// ID list.
			LocalizationDef _def = ChartDataObject<LocalizationDef, LocalizationChartData>.GetDefWithDefID(_stringList[i], true);
			
			if (_def != null)
			{
				UI_SelectNameLabel _instance = SharedUtils.Instance(labelName) as UI_SelectNameLabel;
				_instance.transform.parent = grid.gameObject.transform;
				_instance.transform.localPosition = SharedUtils.Zero;
				_instance.transform.localRotation = SharedUtils.Identity;
				_instance.transform.localScale = SharedUtils.One;
				_instance.Setup(_def, defaultColor, selectedColor, selectedSize, this);
				_instance.transform.SetLayer(grid.gameObject.layer);
				_spawnedStrings.Add(_instance.gameObject);
			}
		}
		
		// The UIWrapContent is added after all labels exist so it wraps the full set; with
		// cullContent off, off-screen labels are not culled.
		UIWrapContent wrapContent = grid.gameObject.AddComponent<UIWrapContent>();
		wrapContent.cullContent = false;
		wrapContent.SortBasedOnScrollMovement();
		grid.repositionNow = true;
		
		scrollView.ResetPosition();
	}
	
	private void OnButtonCentered(GameObject centered)
	{
		// A null or destroyed object is ignored, because Unity's bool conversion treats both as
		// false.
		if (centered)
		{
			UI_SelectNameLabel _selectedNameLabl = centered.GetComponent<UI_SelectNameLabel>();
			
			// Re-centring the same label does nothing, so ToggleSelected(true), and with it
			// SetSelectedName, runs once per change.
			if (_selectedNameLabl && _selectedNameLabl != _prevCentered)
			{
			  if (_prevCentered)
			  {
				  _prevCentered.ToggleSelected(false);
			  }
			  _selectedNameLabl.ToggleSelected(true);
			}
			
			// Recorded even when the centred object has no UI_SelectNameLabel; it then becomes
			// null, and the next label is selected without deselecting anything.
			_prevCentered = _selectedNameLabl;
		}
	}
	
	public void SetSelectedName(UI_SelectNameLabel label)
	{
		_selected = label;
		
		// Takes the label's current text, which is its male or female form depending on the last
		// UpdateLabel call.
		this.selectedName = label.Text;
				
		UIUtils.PlayTweenGroup(gameObject, 4, true, true);
		
		if (createNameWindow != null)
		{
			createNameWindow.UpdateName();
		}
		
		if (petShopNameWindow != null)
		{
			petShopNameWindow.UpdateName();
		}

		// Only barrel 2 passes its gender on: the create-name window updates its third barrel and
		// the pet-shop window its second.
		if (BarrelIndex == 2)
		{
			// Example: first selection is female, with _lastWasFemale null, so labels update with
			// true; a second female pick causes no update; a male pick then updates with false.
			if (_lastWasFemale != label.IsFemale || _lastWasFemale == null)
			{
				if (createNameWindow != null)
				{
					createNameWindow.UpdateThirdBarrelLabelsWithGender(label.IsFemale);
				}
				if (petShopNameWindow != null)
				{
					petShopNameWindow.UpdateSecondBarrelLabelsWithGender(label.IsFemale);
				}
			}

			_lastWasFemale = label.IsFemale;
		}
	  
	}
	
	/// <summary>
	/// Switches every spawned label between male and female text; selectedName is read again
	/// afterwards because the selected label's text may have changed.
	/// </summary>
	public void UpdateLabelsWithGender(bool inFemale)
	{
		for (int i = 0; i < _spawnedStrings.Count; i++)
		{
			UI_SelectNameLabel uilab = _spawnedStrings[i].GetComponent<UI_SelectNameLabel>();
			uilab.UpdateLabel(inFemale);
		}
		if (_selected != null)
		{
			selectedName = _selected.Text;
		}
	}
	
	public void SelectRandomName()
	{
		// Builds the list on demand if it is still empty, such as when this runs before MStart.
		if (_spawnedStrings == null || _spawnedStrings.Count < 1)
		{
			BuildList();
		}
		
		// The int overload of Random.Range excludes the upper bound, so rand is 0 to Count-1;
		// centring then fires OnButtonCentered, which performs the selection.
		int rand = Random.Range(0, _spawnedStrings.Count);
		centerOnChild.CenterOn(_spawnedStrings[rand].transform);
	}
	
	public void SelectName(string localizedID)
	{
		// Centres each label whose def ID matches; labels without the component are skipped.
		for (int i = 0; i < _spawnedStrings.Count; i++)
		{
			UI_SelectNameLabel uilab = _spawnedStrings[i].GetComponent<UI_SelectNameLabel>();
			if(uilab != null && uilab.LocalizedNameDef.defID == localizedID)
			{
				centerOnChild.CenterOn(_spawnedStrings[i].transform);
			}
		}
	}
}
