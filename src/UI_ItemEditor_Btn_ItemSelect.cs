/*
 * A list entry for one item in the item editor. Setup stores the item's name, the editor and the
 * item def. A click hands this entry to the editor's SetSelectedItem, and SetSelected toggles the
 * highlight group.
 */
using UnityEngine;
using FENSANOR.NGUI;

[ManagedBehaviourManager("WindowManager")]
public class UI_ItemEditor_Btn_ItemSelect : ManagedBehaviour
{
	/// <summary>
	/// This field hides the inherited name, so name.text and name.name below act on the label and
	/// its GameObject.
	/// </summary>
	public UILabel name;
	public GameObject groupSelected;
	public UI_Window_ItemEditor.ItemEditorDef itemDef;
	
	UI_Window_ItemEditor itemEditor;
	
	public void Setup(string inName, UI_Window_ItemEditor inItemEditor, UI_Window_ItemEditor.ItemEditorDef inItemDef)
	{
		name.text = inName;
		name.name = inName;
		itemEditor = inItemEditor;
		itemDef = inItemDef;
	}
	
	
	public void BtnClicked()
	{
		itemEditor.SetSelectedItem(this);
	}
	
	public void SetSelected(bool inValue)
	{
		SharedUtils.SetActiveUI(groupSelected, inValue);
		
		if (inValue)
		{
			// Logs only on selection, not on deselection.
			Dbg.LogWarning("Selected Item " + name.text);
		}
	}
}
