using FENSANOR.NGUI;

/// <summary>
/// The window that lists the reasons a player can be reported for ("window_selectReportReason"):
/// the report window fills its grid with one UI_Btn_ReportReason per rule.
/// </summary>
public class UI_Window_SelectReportReason : UIWindow
{
}
