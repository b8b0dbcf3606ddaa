/*
 * Builds the item editor's sort options as a scrollable, centering list. MAwake spawns one
 * UI_ItemEditor_SortButton per string under the grid, then centres the first after a short delay.
 * Each time a button is centred, OnButtonCentered deselects the previous one and selects the new
 * one. The selection flows through the button back to SetSelected, which records the name and
 * tells the editor to sort.
 */
using UnityEngine;
using System.Collections.Generic;
using FENSANOR.NGUI;

[ManagedBehaviourManager("WindowManager")]
public class UI_ItemEditor_Sort : ManagedBehaviour
{
	public List<string> stringList;
	
	public UI_ItemEditor_SortButton sortButtonPrefab;
	
	/// <summary>
	/// Also acts as the guard in BuildList: once it holds any buttons, later calls build nothing.
	/// </summary>
	public List<UI_ItemEditor_SortButton> _spawnedStrings;
	
	public UI_Window_ItemEditor itemEditor;
	
	public Color defaultColor;
	
	public Color selectedColor;
	
	public Vector3 selectedSize = new Vector3(1.2f,1.2f,1);
	
	public string selectedName;
	
	public UIGrid grid;
	
	public UIScrollView scrollView;
	
	public UICenterOnChild centerOnChild;
	
	UI_ItemEditor_SortButton _prevCentered;
	
	
	public override void MAwake ()
	{
		base.MAwake ();
		BuildList();
	}
	
	public override void MOnEnable()
	{
		base.MOnEnable ();
		
		// Centering, whether from a drag or from SelectDefault, is the only path by which this
		// script selects a sort.
		centerOnChild.onCenter += OnButtonCentered;
	}
	
	public void BuildList ()
	{
		if (_spawnedStrings.Count < 1)
		{
			for (int ii = 0; ii < stringList.Count; ii++)
			{
				UI_ItemEditor_SortButton sortScript = SharedUtils.Instance(sortButtonPrefab) as UI_ItemEditor_SortButton;
				
				sortScript.transform.parent = grid.gameObject.transform;
				
				sortScript.transform.localPosition = SharedUtils.Zero;
				sortScript.transform.localRotation = SharedUtils.Identity;
				sortScript.transform.localScale = SharedUtils.One;
				
				sortScript.Setup(stringList[ii], defaultColor, selectedColor, selectedSize, itemEditor, this);
			
				sortScript.transform.SetLayer(grid.gameObject.layer);
				
				_spawnedStrings.Add(sortScript);
			}
			
			grid.repositionNow = true;
			scrollView.ResetPosition();
			// The delay lets the grid reposition first. SelectDefault needs at least one button to
			// exist.
			Invoke("SelectDefault", 0.2f);
		}
	}
	
	void OnButtonCentered(GameObject centered)
	{
		if (centered)
		{
			UI_ItemEditor_SortButton sortButton = centered.GetComponent<UI_ItemEditor_SortButton>();
			// Centering the same button again changes nothing. _prevCentered is still updated on
			// the next line, even when the centred object has no sort button.
			if (sortButton && sortButton != _prevCentered)
			{
				if (_prevCentered)
				{
					_prevCentered.ToggleSelected(false);
				}
				
				sortButton.ToggleSelected(true);
			}
			_prevCentered = sortButton;
		}
	}
	
	public void SetSelected(UI_ItemEditor_SortButton button)
	{
		// The GameObject name, which UI_ItemEditor_SortButton.Setup sets to the sort string.
		selectedName = button.name;
		
		UIUtils.PlayTweenGroup(base.gameObject, 4, true);
		
		itemEditor.SetSort(button);
	}
	
	void SelectDefault()
	{
		centerOnChild.CenterOn(_spawnedStrings[0].transform);
	}
}
