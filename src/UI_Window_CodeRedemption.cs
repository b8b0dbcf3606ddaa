/*
 * Redeems a typed code. Of the two input fields, whichever is active in the hierarchy is the one
 * read and written. Submitting shows the loading group and sends the code through
 * NetworkManager.RedeemCode. The callback closes the window on status 200; otherwise it queues a
 * popup chosen by the status and hides the loading group again.
 */
using UnityEngine;

public class UI_Window_CodeRedemption : FENSANOR.NGUI.UIWindow
{
    #region Fields
    [SerializeField] UIInputAJ CodeInputAJ;
    [SerializeField] UIInput CodeInputIOS;
    public GameObject groupLoading;
    public UIButton buttonSubmit;
    #endregion Fields
    protected override void OnOpen()
    {
        base.OnOpen();
        // Only the input that is active in the hierarchy ends up focused or selected.
        CodeInputAJ.isFocused = CodeInputAJ.gameObject.activeInHierarchy;
        CodeInputIOS.isSelected = CodeInputIOS.gameObject.activeInHierarchy;
    }

    public string EnteredCode
    {
        get
        {
            return CodeInputAJ.gameObject.activeInHierarchy ? CodeInputAJ.value : CodeInputIOS.value;
        }
        set
        {
            if (CodeInputAJ.gameObject.activeInHierarchy)
            {
                CodeInputAJ.value = value;
            }
            else
            {
                CodeInputIOS.value = value;
            }
        }
    }

    public void BtnClicked_SubmitCode()
    {
        Loading(true);
        Dbg.Log("Submit Redemption Code");
        NetworkManager.RedeemCode(EnteredCode, OnCodeRedemption);
    }

    public void OnCodeRedemption(int httpCode, string response)
    {
        string description = string.Empty;
        // A 422 status gets its own message, and every other non-200 status gets the generic one.
        switch (httpCode)
        {
            case 200:
                Close();
                return;
            case 422:
                description = LocalizationChartData.GetString("29167");
                break;
            default:
                description = LocalizationChartData.GetString("29168");
                break;
        }
        SharedUtils.QueuePopup(description, LocalizationChartData.GetString("28988"));
        Loading(false);
    }

    public void OnInputChanged()
    {
        // Submit is enabled only from two characters upward, so a single character keeps it
        // disabled.
        buttonSubmit.isEnabled = EnteredCode.Length > 1;
    }

    public void Loading(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoading, inValue);
    }
}
