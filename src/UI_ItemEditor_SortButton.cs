/*
 * One option label in the item editor's sort list. Setup stores the normal and selected colours
 * and the selected scale. ToggleSelected(true) restyles the label and calls Select, which reports
 * to the owning UI_ItemEditor_Sort and plays tween group 5. ToggleSelected(false) restores the
 * normal colour, a scale of one and the gradient.
 */
using UnityEngine;
using FENSANOR.NGUI;

public class UI_ItemEditor_SortButton : MonoBehaviour
{
	public UILabel label;

	Color defaultColor;
	
	Color selectedColor;
	
	Vector3 selectedSize;
	
	UI_ItemEditor_Sort sortScript;
	
	public void Setup (string inString, Color inDefaultColor, Color inSelectedColor, Vector3 inSelectedSize, 
		UI_Window_ItemEditor inItemEditor, UI_ItemEditor_Sort inSortScript)
	{
		selectedColor = inSelectedColor;
		defaultColor = inDefaultColor;
		selectedSize = inSelectedSize;
		sortScript = inSortScript;
		
		// A null string leaves the prefab's own object name and label text in place.
		if (inString != null)
		{
			gameObject.name = inString;
			label.text = inString;
		}
		
		label.color = defaultColor;
	}
	
	public void ToggleSelected(bool inBool)
	{
		if (inBool)
		{
			label.color = selectedColor;
			label.transform.localScale = selectedSize;
			label.applyGradient = false;
			// Selecting also notifies sortScript, which passes this button to the editor's
			// SetSort, so restyling and sorting always happen together.
			Select();
			Dbg.LogError("Sort by " + label.text);
		}
		else
		{
			label.color = defaultColor;
			label.transform.localScale = SharedUtils.One;
			label.applyGradient = true;
		}
	}
	
	public void Select()
	{
		sortScript.SetSelected(this);
		UIUtils.PlayTweenGroup(base.gameObject, 5, true);
	}
}
