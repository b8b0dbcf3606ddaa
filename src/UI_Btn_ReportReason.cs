using UnityEngine;

using DeftTech.ChatFiltering;

[ManagedBehaviourManager("WindowManager")]
//-----------------------------------------------------------------
// UI_Btn_ReportReason
//		Handles each selecteable option in a UI_Window_SelectReportReason
//		Each button is its own category with a matching rule number.
//-----------------------------------------------------------------
public class UI_Btn_ReportReason : ManagedBehaviour 
{
	public UILabel labelReason;

    /// <summary>
    /// Static, so all buttons share the window from the most recent Setup. Each Setup overwrites
    /// it.
    /// </summary>
    private static UI_Window_Report mainWindow;

    public ReportPlayerRule Rule { get; private set; }
	
	public void Setup(string inLabel, ReportPlayerRule inRule, UI_Window_Report inWindow)
	{
		labelReason.text = inLabel;
        Rule = inRule;

        mainWindow = inWindow;
	}
	
	public void BtnClicked()
	{
        // The reason is passed to the report window before the selection window closes.
        mainWindow.SetReason(this);
        WindowManager.CloseWindow("window_selectReportReason");
	}
}
