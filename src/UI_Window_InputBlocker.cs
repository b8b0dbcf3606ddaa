/*
 * Covers the screen while open and logs a warning with a tap count for its scrim, reset on each
 * open.
 */
using FENSANOR.NGUI;

public class UI_Window_InputBlocker : UIWindow
{
	private int tapCount;

	protected override void OnOpen()
	{
		base.OnOpen();
		this.tapCount = 0;
	}

	protected override void OnClose()
	{
		base.OnClose();
	}

	public void BtnClicked_Scrim()
	{
		this.tapCount++;
		Dbg.LogWarning("INPUT BLOCKER TAPPED " + this.tapCount + " times");
	}
}
