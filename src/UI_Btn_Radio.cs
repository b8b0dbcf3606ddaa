/*
 * One option in a UI_RadioButtons set. Selecting it first has the parent deselect every option,
 * then recolors its own label, plays a tween group, shows the selected group, reports its index
 * and plays a sound. Deselect restores the unselected color and groups.
 */
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_Btn_Radio : ManagedBehaviour 
{
	public UI_RadioButtons radioButtonsScript;
	
	public UILabel label;

	public GameObject groupLabel;

	public int index;
	
	public UITexture texture;

    public GameObject groupSelected;
    public GameObject groupUnselected;

	public void BtnClicked_Select()
	{
		radioButtonsScript.DeselectAll();
		
		label.color = SharedUtils.SetColor(73, 103, 38);
		UIUtils.PlayTweenGroup(gameObject, 123);

        SharedUtils.SetActiveUI(groupSelected, true);
        SharedUtils.SetActiveUI(groupUnselected, false);
		
		radioButtonsScript.SetSelected(index);

		//Do sound
		SingletonManagerBase<AudioManager>.instance.PlaySound("17929");
	}

	public void Deselect()
	{
		label.color = SharedUtils.SetColor(103, 69, 38);

        SharedUtils.SetActiveUI(groupSelected, false);
        SharedUtils.SetActiveUI(groupUnselected, true);
	}
}
