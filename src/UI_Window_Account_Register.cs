/*
 * Registers a new account once a parent email is submitted: the email goes into the shared
 * RegisterAccountInfo, a request is sent, and a one-time "Network.uar" listener reads the reply.
 * On success the new login is saved and, once the connection-lost message arrives, AutoLogin sends
 * the player back to the login level. On failure the loading window closes and a localized error
 * popup leads back to the email window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Window_Account_Register : UIWindow {
    public static UI_Window_Account_Register instance;
    public UI_Window_ParentEmail  parentEmail;
    public UI_Window_CreateUsername createUserName;
    public GameObject groupLoading;

    RegisterAccountInfo _registerInfo;
    public RegisterAccountInfo RegisterInfo { get { return _registerInfo; } }
    
    public override void MStart() {
        base.MStart();
        _registerInfo = new RegisterAccountInfo();
    }

    protected override void OnOpen() {
        base.OnOpen();
        instance = this;
        // Subscribed while open and removed again in OnClose, so a submitted email only starts
        // registration while this window is open.
        parentEmail.OnParentEmailSubmit += OnParentEmail;
    }

    protected override void OnClose() {
        base.OnClose();
        instance = null;
        parentEmail.OnParentEmailSubmit -= OnParentEmail;
    }

    public void OnParentEmail(string inEmail) {
        _registerInfo.email = inEmail;
        Register();
    }


    public void Register() {
        WindowManager.OpenWindow("UI_Window_Loading", null);
        Dbg.LogWarning("Attempting to register account");
        CreateAccountXtHandler.RequestRegisterAccount(_registerInfo);
        // The handler removes this listener itself, so each Register call handles exactly one
        // response.
        MessageDispatcher.AddListener("Network.uar", OnRegisterAccountResponse);
    }

    void OnRegisterAccountResponse(IMessage inMsg) {
        DictionaryMessage msg = inMsg as DictionaryMessage;
        RegisterAccountStatus status = (RegisterAccountStatus)(int)msg["status"];
        MessageDispatcher.RemoveListener("Network.uar", OnRegisterAccountResponse);
        // Any status at or above Success counts as success, and every lower value goes to the
        // error switch. Statuses the switch does not name share the server-error key.
        if (status >= RegisterAccountStatus.Success) {
            string token = (string)msg["token"];
            AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17465", true);
            AnalyticsManager.instance.AJEventTimedEnd(analyticsDef, "account registration server response");
            // The connection-lost listener and the RegisterAccount disconnect reason are set here,
            // so the next lost connection starts the auto-login and does not go through the usual
            // handling.
            MessageDispatcher.AddListener("Network.OnSfsConnectionLost", OnConnectionLost);
            NetworkManager.DisconnectReason = DisconnectReason.RegisterAccount;
            // The current user name is removed from the saved account list before the new user
            // name and token replace the login info.
            AccountListManager.instance.RemoveAccountFromList(UserInfo.Me.UserName);
            NetworkManager.SetAndSaveLoginInfo (RegisterInfo.userName, token);
        } else {
            string errorLocKey = null;
            switch (status) {
                case RegisterAccountStatus.TooManyEmails:		errorLocKey = "3573";	break;
			    case RegisterAccountStatus.EmailInvalid:		errorLocKey = "3577";	break;
			    case RegisterAccountStatus.EmailBanned:			errorLocKey = "29285";	break;
			    case RegisterAccountStatus.PasswordInvalid:		errorLocKey = "3568";	break;
			    case RegisterAccountStatus.UserNameInvalid:		errorLocKey = "3181";	break;
			    case RegisterAccountStatus.ServerError:			errorLocKey = "3579";	break;
                default:                                        errorLocKey = "3579";   break;
            }
            ErrorLoading(errorLocKey);
        }
    }

    void ErrorLoading (string inErrorLocDefId) {
        WindowManager.CloseWindow("UI_Window_Loading", true);
        string errorString = LocalizationChartData.GetString(inErrorLocDefId);
        WindowManager.QueuePopupOK(errorString,
                                   string.Empty,
                                   (button) => {
                                       // Closing the popup reopens the parent email window so
                                       // another email can be entered.
                                       parentEmail.Open(false);
                                   },
                                   null);
    }

    void OnConnectionLost (IMessage inMsg) {
        MessageDispatcher.RemoveListener("Network.OnSfsConnectionLost", OnConnectionLost);
        // Started on GCR.instance rather than on this window, so the coroutine keeps running after
        // AutoLogin closes this window.
        GCR.instance.StartCoroutine(AutoLogin());
    }

    IEnumerator AutoLogin () {
        // After a five-second pause, user info is cleared and the login window is flagged to log
        // in by itself when it next opens.
        yield return new WaitForSeconds(5);
        UserInfo.Clear();
        UI_Window_Account_Login.AutoLoginOnNextOpen = true;
        LevelManager.instance.TeleportToLevel(GlobalSettingsManager.instance.loginLevelID, false, true);
        LocalSaveManager.SetBool("JustRegistered", true, true, true);
        Close (true, false);
    }

    public void Loading (bool inValue) {
        SharedUtils.SetActiveUI(this.groupLoading, inValue);
    }
}
