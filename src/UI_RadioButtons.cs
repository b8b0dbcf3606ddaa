/*
 * Records which radio button is selected and, on each selection, makes the create-username window
 * reread its input. It can also clear every listed button.
 */
using UnityEngine;
using System.Collections.Generic;

[ManagedBehaviourManagerAttribute("WindowManager")]
public class UI_RadioButtons : ManagedBehaviour
{
	public int selectedRadioButton = 0;
    public List<UI_Btn_Radio> _buttons = new List<UI_Btn_Radio>();

    public void SetSelected(int inIndex)
	{
		Dbg.Log("Radio Button # " + inIndex + " selected");
		selectedRadioButton = inIndex;

        // Needs a UI_Window_CreateUsername instance to exist while the buttons are used.
        UI_Window_CreateUsername.instance.UpdateInputData();
	}

    public void DeselectAll()
    {
        for(int i = 0; i < _buttons.Count; i++)
        {
            _buttons[i].Deselect();
        }
    }
}
