using FENSANOR.NGUI;
using UnityEngine;

//-----------------------------------------------------------------------------
// This will determine which in-game window to open: the create-account
// window (if the current user is a guest) or the current user's Journal Window.
//-----------------------------------------------------------------------------

[ManagedBehaviourManager("WindowManager")]
public class UI_Btn_JamaaCentral : ManagedBehaviour
{
    //*****************************************************************************
    #region BUTTON EVENTS
    
	public void BtnClicked_JamaaCentral()
	{
		// Guests get the account-creation offer, focused on the journal, in place of the Journal
		// itself.
		if (UserInfo.Me.IsGuest)
        {
			// Open the create-account window in lieu of the Journal.
			GCR.instance.StartCoroutine(WindowManager.OpenBundledWindow("UI_Window_Upsell", delegate(FENSANOR.NGUI.UIWindow inWindow) {
				OnWindowDownloaded(inWindow);			
			}));			
		}
		else
        {
			// Open the Journal window.
			if (SingletonManagerBase<GameUIManager>.instance != null)
			{
				SingletonManagerBase<GameUIManager>.instance.ShowJamaaJournal();
			}
			else
            {
				Dbg.LogError("GameUIManager is null");
			}
		}
	}

	/// <summary>
	/// Touch entry point, sharing the click logic.
	/// </summary>
	public void TouchTap(Touchable inTouchable)
	{
		BtnClicked_JamaaCentral();
	}
	#endregion

	#region CALLBACKS
	
	private void OnWindowDownloaded(UIWindow inWindow)
	{
		// The downloaded bundle is checked to be an upsell window; anything else is ignored
		// without an error.
		UI_Window_Upsell theWindow = inWindow as UI_Window_Upsell;
		if (theWindow != null)
			GCR.instance.StartCoroutine(theWindow.Setup(
				UI_Window_Upsell.ETYPE.CREATEACCOUNT,
				UI_Window_Upsell.ECreateAccountFocus.JOURNAL));
	}

	#endregion
}
