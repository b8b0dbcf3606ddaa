/*
 * A colour-swatch button in the item editor. Setup stores its colour, its name and its ColorDef. A
 * click hands this button to the editor's SetSelectedColor, and SetSelected toggles the highlight
 * group.
 */
using UnityEngine;
using FENSANOR.NGUI;

public class UI_ItemEditor_Btn_ColorSelect : UIColorWheelSpriteButton
{

	UI_Window_ItemEditor itemEditor;
	public GameObject groupSelected;
	public UILabel labelName;

    public ColorDef colorDef;

	public void Setup(Color inColor, string inName, UI_Window_ItemEditor inItemEditor, ColorDef inColorDef)
	{
		sprite1.color = inColor;
		itemEditor = inItemEditor;
		labelName.text = inName;
		// This renames the label's GameObject, not this button's.
		labelName.name = inName;
        colorDef = inColorDef;
	}
	
	public void BtnClicked()
	{
		itemEditor.SetSelectedColor(this);
	}
	
	public void SetSelected(bool inValue)
	{
		SharedUtils.SetActiveUI(groupSelected, inValue);
		
		Dbg.Log("Selected Color " + labelName.text);
	}
}
