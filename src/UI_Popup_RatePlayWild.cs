/*
 * Rate-the-app prompt with three panels, which SetMode shows one at a time. The main question
 * leads to the rating request on yes and to the feedback request on no. "No thanks" stores the
 * value of SharedUtils.DateToInt in user variable "28308" and closes. The store button passes the
 * localized string "28272" to the parent challenge window as a URL challenge.
 */
using UnityEngine;
using FENSANOR;
using FENSANOR.NGUI;


public class UI_Popup_RatePlayWild : UIWindow
{
    #region Types

    public enum Mode
    {
        None,
        Main,
        RequestRate,
        RequestFeedback
    };

    #endregion

    #region Member Variables

    private Mode _mode = Mode.None;

    #endregion

    #region Inspector Variables

    [SerializeField]
    public GameObject groupDoYouLikePW;
    [SerializeField]
    public GameObject groupPleaseRate;
    [SerializeField]
    public GameObject groupFeedback;

    #endregion

    #region MonoBehaviour Functions

    /// <summary>
    /// SetMode runs only in Awake, so the main panel is set when the window is created, not on each
    /// open.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        SetMode(Mode.Main);
    }

    protected override void OnOpen()
    {
        base.OnOpen();
    }

    #endregion

    #region Button Events

    public void BtnCicked_Main_Yes()
    {
        SetMode(Mode.RequestRate);
    }

    public void BtnClicked_Main_No()
    {
        SetMode(Mode.RequestFeedback);
    }

    public void BtnClicked_NoThanks()
    {
        SetAppRateDate();
        Close();
    }

    public void BtnClicked_Feedback_Yes()
    {
        // Closes every window and shows the HUD loading state before opening the feedback window.
        WindowManager.CloseAll();
        UI_HUD.instance.Loading(true);
        WindowManager.OpenWindow("UI_Window_Feedback");
    }

    public void BtnClicked_Close()
    {
        Close();
    }

    public void BtnClicked_Rate_GotoAppStore()
    {
        string url = null;

        url = LocalizationChartData.GetString("28272");
        UI_Window_ParentChallenge.Open(UI_Window_ParentChallenge.EChallengeType.URL, this, url);
    }
 
	#endregion
	
	#region Private Functions

    /// <summary>
    /// Each of Main, RequestRate and RequestFeedback activates exactly one group; None hides all
    /// three.
    /// </summary>
    public void SetMode(Mode inMode)
    {
        SharedUtils.SetActiveUI(groupDoYouLikePW, inMode == Mode.Main);
        SharedUtils.SetActiveUI(groupPleaseRate, inMode == Mode.RequestRate);
        SharedUtils.SetActiveUI(groupFeedback, inMode == Mode.RequestFeedback);
    }

    private void SetAppRateDate()
    {
        Dbg.Log("Set latest app rate date to " + SharedUtils.DateToInt());
        UserInfo.Me.SetUserVar("28308", SharedUtils.DateToInt(), true, false);
    }

    #endregion    
}
