/*
 * Popup that adds nothing to its base class's open step.
 */
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Window_Account_Register_Reward : UIPopup {
    protected override void OnOpen () {
        base.OnOpen();
    }
}
