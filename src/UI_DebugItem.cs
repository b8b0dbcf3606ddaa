/*
 * Represents one row of the debug window. MStart enables the button only when isButton is set, and
 * non-button rows get a grey label and the noButtonBG backdrop. Clicking runs callback, and
 * ShowStackTrace copies this row's stackTrace into the shared stack-trace panel.
 */
using System;
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_DebugItem : ManagedBehaviour
{
    public UILabel label;
    public UIButton button;
    public bool isButton = false;
    public GameObject noButtonBG;
    public UIWidget widgetMain;
    public Transform transformScollBG;
    [NonSerialized]
    public string stackTrace = string.Empty;
    [NonSerialized]
    public string category = string.Empty;

    public Action callback;

    public override void MStart()
    {
        base.MStart();

        button.enabled = isButton;
        if (!isButton)
        {
            label.color = SharedUtils.SetColor(107, 107, 107);
        }
        SharedUtils.SetActiveUI(noButtonBG, !isButton);
    }


    public void ShowStackTrace()
    {
        // The toggle runs only when the panel is not already selected, so clicking several rows in
        // turn keeps the panel open and just replaces its text.
        if (!UI_Debug.instance.stackTraceSelected)
            UI_Debug.instance.StackTraceWindowToggle();

        UI_Debug.instance.labelStackTrace.text = stackTrace;
    }

    public void BtnClicked()
    {
        if (callback != null)
            callback();
    }

    //---------------------------------------------------
}
