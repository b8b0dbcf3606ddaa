/*
 * A current-colour slot in the item editor. SetColor paints both sprites, and a click tells the
 * editor which slot index, number, to edit.
 */
using UnityEngine;
using FENSANOR.NGUI;

public class UI_ItemEditor_Btn_SelectedColor : UIColorWheelSpriteButton
{
	public UI_Window_ItemEditor itemEditor;
	public int number;
	
	public void SetColor(Color color1, Color color2)
	{
		sprite1.color = color1;
		sprite2.color = color2;
	}
	
	public void BtnClicked()
	{
		Dbg.Log("Selected Current Color Button # " + number);
		itemEditor.SetColorSelectionIndex(number);
	}
}
