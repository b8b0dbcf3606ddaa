using FENSANOR.NGUI;
using UnityEngine;

/// <summary>
/// The debug log window: a list of log rows (UI_DebugItem) beside a panel that shows the stack
/// trace of the chosen row. The open one is exposed statically.
/// </summary>
public partial class UI_Debug : UIWindow
{
	public static UI_Debug instance;

	public GameObject groupStackTrace;
	public UILabel labelStackTrace;

	/// <summary>
	/// Whether the stack trace panel is shown.
	/// </summary>
	public bool stackTraceSelected;

	protected override void OnOpen()
	{
		base.OnOpen();
		instance = this;
	}

	protected override void OnClose()
	{
		base.OnClose();
		instance = null;
	}

	/// <summary>
	/// Shows the stack trace panel if it is hidden, hides it if it is shown.
	/// </summary>
	public void StackTraceWindowToggle()
	{
		stackTraceSelected = !stackTraceSelected;
		SharedUtils.SetActiveUI(groupStackTrace, stackTraceSelected);
	}
}
