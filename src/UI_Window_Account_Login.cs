/*
 * Runs the account login screen: it picks a stored account to show, sends a login request, and
 * routes the server's answer to the next screen. OnOpen chooses the account in this order: the
 * current account, then the first listed one, then a legacy saved username and token. It then
 * shows the logged-in, logged-out or first-play panels, and may log in automatically. AttemptLogin
 * registers an "OnLogin" listener and sends either a token login or a username/password login,
 * then starts a 15-second timeout. OnLogin handles the result. On success the flow waits for
 * "Network.ad" avatar data, then optionally for "Network.zg" user vars, then fades to the load
 * screen, where OnLoadScreen may join a pending auto-login room. _savedToken, _requirePassword and
 * SavedUsername are shared by all these steps and decide which kind of login is sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Window_Account_Login : UIWindow
{
    [SerializeField] private GameObject InputGroup;
    /// <summary>
    /// Two parallel input pairs exist. UserName and Password use the AJ pair whenever its object is
    /// active in the hierarchy and fall back to the plain UIInput pair otherwise.
    /// OnPopupClosed_NoInput chooses between the pairs by KeyboardManager.CustomKeyboardAvailable
    /// instead.
    /// </summary>
    [SerializeField] private UIInputAJ  UserNameInputAJ;
    [SerializeField] private UIInputAJ  PasswordInputAJ;
    [SerializeField] private UIInput    UserNameInput;
    [SerializeField] private UIInput    PasswordInput;

    /// <summary>
    /// Timeout only reports a connection failure while this group is still active.
    /// </summary>
    [SerializeField] private GameObject WaitGroup;
    [SerializeField] private UILabel    WaitLabel;

    public  GameObject          groupOnOff                 = null;
    public  Camera              camera3D                   = null;
    /// <summary>
    /// groupLoggedIn and groupLoggedOut are always switched as a pair. groupSavedData and
    /// groupNoSavedData follow whether the selected account yielded avatar info.
    /// </summary>
    public  GameObject          groupLoggedIn              = null;
    public  GameObject          groupLoggedInChild         = null;
    public  GameObject          groupLoggedOut             = null;
    public  GameObject          groupSavedData             = null;
    public  GameObject          groupNoSavedData           = null;
    public  UILabel             labelLoggedInAs            = null;
    public  UILabel             labelLoggedInAs_NoSavedData = null;
    public  GameObject          groupCreateAccountButton   = null;
    public  Transform           transformCurrentAvatar     = null;
    public  UIButton            buttonLogin                = null;

    /// <summary>
    /// Fetched in OnOpen. MonitorButton null-checks it, so MUpdate running before the first open
    /// does nothing with it.
    /// </summary>
    private UI_Btn_Master _buttonLoginMaster = null;

    /// <summary>
    /// MUpdate copies the local position of transformLoggedIn or transformLoggedOut onto
    /// transform3DCamera, depending on which panels are active.
    /// </summary>
    public Transform        transform3DCamera          = null;
    public Transform        transformLoggedIn          = null;
    public Transform        transformLoggedOut         = null;

    public  UIButton            buttonNotMe                = null;
    public  GameObject          groupLoading               = null;
    public  GameObject          groupNotLoading            = null;
    public  GameObject          groupFirstPlay             = null;
    public  GameObject          firstPlayBackBtn           = null;
    public  UI_Window_AccountList windowAccountList        = null;
    public  UIButton            buttonHelp                 = null;
    public  UIButton            buttonPlay                 = null;

    /// <summary>
    /// Fetched in OnOpen. AccountSelected writes its label without a null check, so OnOpen must run
    /// before any account is selected.
    /// </summary>
    private UI_Btn_Master _buttonPlayMaster = null;

    /// <summary>
    /// Set while CheckVersion runs so that a second maintenance error does not start another check.
    /// It is cleared only when the versions match; both reset paths leave it set.
    /// </summary>
    private bool _isCheckingVersion = false;
    /// <summary>
    /// Set by OnOpen and cleared by AddAccountSelected(true). It decides whether
    /// BtnClicked_CloseLogin restores an account or goes to first play, and whether the first-play
    /// back button is shown.
    /// </summary>
    private bool _lastAccountFound  = false;

    /// <summary>
    /// AttemptLogin sends a token login only when _savedToken is non-null and this flag is false.
    /// Any other combination sends the typed username and password.
    /// </summary>
    private bool   _requirePassword          = true;
    private string _savedToken               = null;
    /// <summary>
    /// Paired with _savedToken: the token login sends this name, not the text in the input field.
    /// </summary>
    public  string SavedUsername             = null;
    /// <summary>
    /// Distinguishes the first OnOpen from later ones when no account exists. The first open goes
    /// straight to first play; later opens show the logged-out form.
    /// </summary>
    private bool   _hasOpened                = false;
    /// <summary>
    /// The single preview avatar. SpawnAvatar destroys the previous one before creating a new one,
    /// and OnClose destroys it.
    /// </summary>
    private ActorBase _spawnedAvatar            = null;
    /// <summary>
    /// Handle of the running Timeout coroutine, so that OnLogin can stop it once any response
    /// arrives.
    /// </summary>
    private Coroutine _timeout                = null;
    
    /// <summary>
    /// AccountSelected ignores a call with this same reference, so it must be nulled to force a
    /// refresh.
    /// </summary>
    public AccountListItem SelectedAccount = null;

    public string UserName
    {
        get
        {
            if (UserNameInputAJ.gameObject.activeInHierarchy)
            {
                return UserNameInputAJ.value;
            }
            return UserNameInput.value;
        }
        set
        {
            if (UserNameInputAJ.gameObject.activeInHierarchy)
            {
                UserNameInputAJ.value = value;
            }
            else
            {
                UserNameInput.value = value;
            }
        }
    }

    public string Password
    {
        get
        {
            if (PasswordInputAJ.gameObject.activeInHierarchy)
            {
                return PasswordInputAJ.value;
            }
            return PasswordInput.value;
        }
        set
        {
            if (PasswordInputAJ.gameObject.activeInHierarchy)
            {
                PasswordInputAJ.value = value;
            }
            else
            {
                PasswordInput.value = value;
            }
        }
    }

    /// <summary>
    /// Consumed by the next OnOpen, which copies it and resets it to false. A single request
    /// therefore triggers at most one automatic login.
    /// </summary>
    public static bool AutoLoginOnNextOpen { get; set; }

    /// <summary>
    /// Read and cleared by OnLoadScreen after a successful login. A value starting with "den" loads
    /// a den level; any other value requests a buddy room join.
    /// </summary>
    public static string AutoLoginRoomName { get; set; }
    
    //==================================================================================================================
    // UIWindow 
    //==================================================================================================================
    public override void MStart()
    {
        base.MStart();

        // Both input pairs get the same limits, so the maximum length holds whichever pair is
        // active.
        PasswordInput.characterLimit = SharedUtils.PasswordLengthMax;
        UserNameInput.characterLimit = SharedUtils.UserNameLengthMax;

        PasswordInputAJ.characterLimit = SharedUtils.PasswordLengthMax;
        UserNameInputAJ.characterLimit = SharedUtils.UserNameLengthMax;

        if (SingletonManagerBase<PlatformManager>.instance.IsPhone())
        {
            labelLoggedInAs.transform.localPosition = new Vector3(25, 50, 0);
        }
    }

    override protected void OnOpen()
    {
        base.OnOpen();

        _buttonLoginMaster = buttonLogin.transform.GetComponent<UI_Btn_Master>();
        _buttonPlayMaster = buttonPlay.transform.GetComponent<UI_Btn_Master>();

        // The previous value is captured before setting the flag, because the no-account branch
        // below needs to know whether this is the first open.
        var oldHasOpened = _hasOpened;
        _hasOpened = true;

        camera3D.enabled = true;

        // Account choice order: current account, then the first account in the list. If neither
        // exists, the code falls back to the legacy saved name and token.
        AccountListItem lastAccountUsed = SingletonManagerBase<AccountListManager>.instance.GetCurrentAccount();
        if(lastAccountUsed == null)
        {
            //If there are no current logged account use the first
            lastAccountUsed = SingletonManagerBase<AccountListManager>.instance.GetFirstAccount();
        }

        _lastAccountFound = lastAccountUsed != null;
        bool isLegacyAccount = false;

        string lastUserNameSaved = string.Empty;
        string currentSavedToken = string.Empty;
        if(_lastAccountFound == false)
        {
            // Ok fallback on the legacy account
            lastUserNameSaved = NetworkManager.GetSavedUserName();
            currentSavedToken = NetworkManager.GetSavedToken();
            // A legacy account counts only when both the saved username and the saved token are
            // non-empty.
            if (!String.IsNullOrEmpty(lastUserNameSaved) && !String.IsNullOrEmpty(currentSavedToken))
            {
                isLegacyAccount = true;
                Dbg.LogWarning("There was no saved account list but a Legacy account was found!");
            }
        }

        if (!_lastAccountFound && !isLegacyAccount)
        {
            // Neither a listed nor a legacy account exists. On the first open this shows first
            // play and returns early, skipping UserInfo.Clear and ResetMessagedPlayers. On later
            // opens the logged-out form is shown.
            if (oldHasOpened == true)
            {
                SharedUtils.SetActiveUI(groupLoggedIn, false);
                SharedUtils.SetActiveUI(groupLoggedOut, true);
            }
            else
            {
                StopWaiting();
                LevelManager.FadeInFromLoadScreen();
                GotoFirstPlay();
                return;
            }
        }
        else
        {
            SharedUtils.SetActiveUI(groupLoggedIn, true);
            SharedUtils.SetActiveUI(groupLoggedOut, false);
            
            //If there is a request to auto login then we need to keep that info to make the request AFTER we go to the account list
            bool autoLogin      = AutoLoginOnNextOpen;
            // The flag is cleared before AttemptLogin runs, so a re-open triggered by the login
            // path cannot loop into another automatic login.
            AutoLoginOnNextOpen = false;
            
            if (_lastAccountFound == true)
            {
                // The token login request is issued before AccountSelected runs. Any password
                // requirement that AccountSelected then sets only affects later attempts.
                if (autoLogin == true)
                {
                    SavedUsername   = lastAccountUsed.Username;
                    _savedToken     = lastAccountUsed.Token;
                    _requirePassword = false;
                    AttemptLogin();
                }
                AccountSelected(lastAccountUsed);
            }
            else if (isLegacyAccount == true)
            {
                if (autoLogin == true)
                {
                    SavedUsername   = lastUserNameSaved;
                    _savedToken     = currentSavedToken;
                    _requirePassword = false;
                    AttemptLogin();
                }
                // Also copies the legacy account into the account list when an avatar can be
                // decoded.
                LegacySetloggedInAs(lastUserNameSaved, currentSavedToken);
            }
        }

        // Reached only on paths that did not return early above.
        UserInfo.Clear();

        StopWaiting();
        LevelManager.FadeInFromLoadScreen();

        JagXtHandler.ResetMessagedPlayers();
    }

    /// <summary>
    /// Stores the account as selected and clears the password field. When requirePassword is true
    /// the token is discarded, so AttemptLogin must take the password path. The saved/no-saved-data
    /// panels are chosen by whether GetAvatarInfo returned avatar info, and the avatar is spawned
    /// only in that case.
    /// </summary>
    private void SetLoggedInAs(AccountListItem accountItem, bool requirePassword = false)
    {
        SelectedAccount = accountItem;
        _requirePassword = requirePassword;

        UserName        = accountItem.Username;
        SavedUsername   = accountItem.Username;
        Password        = string.Empty;

        if(requirePassword == false)
        {
            _savedToken = accountItem.Token;
        }
        else
        {
            _savedToken = null;
        }
        
        List<AvatarAccessoryInfo> accessories = null;
        AvatarInfo avatarInfo = accountItem.GetAvatarInfo(out accessories);

        labelLoggedInAs.text            = accountItem.GetUsernameForDisplay();
        labelLoggedInAs_NoSavedData.text = labelLoggedInAs.text;

        bool hasAvatarInfo = (avatarInfo != null);
        if(hasAvatarInfo == true)
        {
            GCR.instance.StartCoroutine(SpawnAvatar(avatarInfo, accessories));
        }
        
        SharedUtils.SetActiveUI(groupSavedData, hasAvatarInfo);
        SharedUtils.SetActiveUI(groupNoSavedData, !hasAvatarInfo);

        MarketingEvent(accountItem.Username);
    }

    /// <summary>
    /// Shows a legacy saved login, which always uses token login. If the "last-avatar" save
    /// decodes, it spawns that avatar and adds the account, with its avatar re-encoded, to the
    /// account list, so later opens find a listed account.
    /// </summary>
    private void LegacySetloggedInAs(string username, string token)
    {
        _requirePassword    = false;
        UserName            = username;
        SavedUsername       = username;
        _savedToken         = token;

        bool valid = false;
        AvatarInfo avatarInfo = null;
        List<AvatarAccessoryInfo> accessories = null;
        string lastAvatarStr = (string)LocalSaveManager.GetString("last-avatar");
        if (!string.IsNullOrEmpty(lastAvatarStr))
        {
            avatarInfo = AvatarInfo.FromBase64String(lastAvatarStr, out accessories);
        }

        valid = avatarInfo != null;
        if (valid)
        {
            GCR.instance.StartCoroutine(SpawnAvatar(avatarInfo, accessories));
            // StartCoroutine runs SpawnAvatar up to its first yield immediately, so _spawnedAvatar
            // has already been assigned at this point.
            _spawnedAvatar.UpdateAccessoriesFromInfo();

            SingletonManagerBase<AccountListManager>.instance.AddAccountToList(username, avatarInfo.ToBase64String(accessories), token);
        }

        SharedUtils.SetActiveUI(groupSavedData, valid);
        SharedUtils.SetActiveUI(groupNoSavedData, !valid);

        // A username containing '-' is treated as a guest and shown with a localized label instead
        // of the name. The same test appears in the token-expired handler and in OnConfirmNotMe.
        bool isGuest = username.Contains("-");
        labelLoggedInAs.text = isGuest ? LocalizationChartData.GetString("20970") : username;
        labelLoggedInAs_NoSavedData.text = labelLoggedInAs.text;

        // Labels longer than five characters resize freely; shorter ones are clamped to width 300.
        // For example, "Sam" (3) is clamped at 300 and "Alexander" (9) resizes.
        if (labelLoggedInAs.text.Length > 5)
        {
            labelLoggedInAs.overflowMethod = UILabel.Overflow.ResizeFreely;
        }
        else
        {
            labelLoggedInAs.overflowMethod = UILabel.Overflow.ClampContent;
            labelLoggedInAs.width = 300;
        }

        MarketingEvent(username);
    }

    protected override void OnOpenComplete()
    {
        base.OnOpenComplete();
    }

    protected override void OnClose()
    {
        base.OnClose();
        // Unity's object truth test also treats an avatar that has already been destroyed as
        // false.
        if (_spawnedAvatar)
        {
            Destroy(_spawnedAvatar.gameObject);
        }
    }

    protected override void OnCloseComplete()
    {
        base.OnCloseComplete();
        // The play button stays disabled until the creation callback of a later SpawnAvatar
        // enables it again.
        buttonPlay.isEnabled = false;
    }
    
    /// <summary>
    /// All of the work happens before the single yield break, so starting this coroutine completes
    /// it at once. The new avatar is parented under transformCurrentAvatar, given that object's
    /// layer, and its local transform is reset.
    /// </summary>
    private IEnumerator SpawnAvatar(AvatarInfo inAvInfo, List<AvatarAccessoryInfo> inAccessories)
    {
        if (_spawnedAvatar != null)
        {
            Destroy(_spawnedAvatar.gameObject);
        }

        // The callback enables the play button once the avatar has been created. buttonPlay is
        // null-checked because the callback may run after the window is gone.
        _spawnedAvatar = AvatarManager.CreateAvatarNow("22087", inAvInfo, Vector3.zero, Quaternion.identity, (ActorInfo createdInfo) =>
        {
            if (buttonPlay != null)
            {
                buttonPlay.isEnabled = true;
            }
            return;
        });
        _spawnedAvatar.transform.SetLayer(transformCurrentAvatar.gameObject.layer);
        _spawnedAvatar.transform.parent = transformCurrentAvatar;
        _spawnedAvatar.transform.localPosition = SharedUtils.Zero;
        _spawnedAvatar.transform.localRotation = SharedUtils.Identity;
        _spawnedAvatar.transform.localScale = SharedUtils.One;
        _spawnedAvatar.overrideAccessories = inAccessories;
        
        yield break;
    }

    private void OpenAvatarCreateWindow()
    {
        UI_Window_AvatarCreate window = WindowManager.OpenWindow("UI_Window_AvatarCreate") as UI_Window_AvatarCreate;
        if (window)
        {
            window.SetCreateAccountMode();
        }
    }

    /// <summary>
    /// Usernames containing "eventjammer" hide the Not Me and create-account buttons. This class
    /// never activates them again.
    /// </summary>
    private void MarketingEvent(string inUserName)
    {
        if (string.IsNullOrEmpty(inUserName)) { return; }

        bool marketing = inUserName.Contains("eventjammer");
        if (marketing)
        {
            SharedUtils.SetActiveUI(buttonNotMe.gameObject, false);
            SharedUtils.SetActiveUI(groupCreateAccountButton, false);
        }
    }

    public override void MUpdate()
    {
        base.MUpdate();

        if (UnityEngine.Event.current != null &&
            UnityEngine.Event.current.isKey == true)
        {
            Dbg.LogError("Current Event: " + UnityEngine.Event.current.type);
        }

        // Check Login Button
        buttonLogin.isEnabled = UserName.Length >= SharedUtils.UserNameLengthMin && Password.Length >= 3;
        MonitorButton();

        // Update Camera
        if (groupLoggedIn.activeSelf)
        {
            if (groupSavedData.activeSelf)
            {
                if (transform3DCamera.localPosition != transformLoggedIn.localPosition)
                {
                    transform3DCamera.localPosition = transformLoggedIn.localPosition;
                }
            }

            if (groupNoSavedData.activeSelf)
            {
                if (transform3DCamera.localPosition != transformLoggedOut.localPosition)
                {
                    transform3DCamera.localPosition = transformLoggedOut.localPosition;
                }
            }
        }
        else if (groupLoggedOut.activeSelf)
        {
            if (transform3DCamera.localPosition != transformLoggedOut.localPosition)
            {
                transform3DCamera.localPosition = transformLoggedOut.localPosition;
            }
        }
    }

    /// <summary>
    /// Keeps the button's visual type in step with buttonLogin.isEnabled and changes it only on a
    /// transition. An enabled button that already has any non-DISABLED type is left as it is.
    /// </summary>
    void MonitorButton()
    {
        if (buttonLogin != null && _buttonLoginMaster != null)
        {
            bool isEnabled = buttonLogin.isEnabled;
            if (_buttonLoginMaster.type == UI_Btn_Master.EType.DISABLED && isEnabled == true)
            {
                _buttonLoginMaster.SetType(UI_Btn_Master.EType.GREEN);
            }
            else if (_buttonLoginMaster.type != UI_Btn_Master.EType.DISABLED && isEnabled == false)
            {
                _buttonLoginMaster.SetType(UI_Btn_Master.EType.DISABLED);
            }
        }
    }

    //==================================================================================================================
    // Control
    //==================================================================================================================

    public void Wait(string inMessage) { Loading(true); WaitLabel.text = inMessage; }
    public void StopWaiting() { Loading(false); }

    /// <summary>
    /// Handles the single login response. The status arrives boxed and is cast through int;
    /// "loginObj" is read only on success. The listener is removed before OnLogin runs, so each
    /// AttemptLogin handles one response.
    /// </summary>
    public void OnNetworkLogin(IMessage inMsg)
    {
        var      msg    = (DictionaryMessage)inMsg;
        LoginStatus status = (LoginStatus)(int)msg["status"];
        LoginObj    obj    = null;
        if (status == LoginStatus.Success)
            obj = (LoginObj)msg["loginObj"];
        MessageDispatcher.RemoveListener("OnLogin", OnNetworkLogin);
        OnLogin(status, obj);
    }

    /// <summary>
    /// Stops the timeout first, because any response, success or failure, ends the wait. On success
    /// it saves the login info and closes the window. It then opens avatar creation if a fast pass
    /// is needed; otherwise it waits for the player's avatar data.
    /// </summary>
    private void OnLogin(LoginStatus status, LoginObj loginObj = null, string message = "")
    {
        Dbg.Log("**** login status=" + status);

        if (_timeout != null)
        {
            GCR.instance.StopCoroutine(_timeout);
            _timeout = null;
        }

        if (status == LoginStatus.Success)
        {
            NetworkManager.SaveLoginInfo(false);
            Close();

            if (UserInfo.Me.NeedsFastPass)
            {
                Close();
                UI_Window_AvatarCreate window = WindowManager.OpenWindow("UI_Window_AvatarCreate") as UI_Window_AvatarCreate;
                window.SetCreateAccountMode();
                //After avatar creation is completed, we can go to the LoadScreen from the AvatarCreateWindow
            }
            else
            {
                MessageDispatcher.AddListener("Network.ad", OnAvatarData);
            }
        }
        else
        {
            StopWaiting();
            #region error message handling
            string error = string.Empty;
            // Applies only when a token was used. When the popup is confirmed, the saved token is
            // cleared and the password is emptied. The username is also emptied if the saved name
            // is null or a guest name. Focus goes to the password field and the logged-out form is
            // shown, so the next attempt uses a password.
            if (status == LoginStatus.Error_TokenExpired && this._savedToken != null)
            {
                WindowManager.QueuePopupOK(LocalizationChartData.GetString("18079"), string.Empty,
                    (btn) =>
                    {
                        StopWaiting();
                        NetworkManager.ClearSavedToken();
                        
                        if (NetworkManager.GetSavedUserName() == null || NetworkManager.GetSavedUserName().Contains("-"))
                        {
                            UserName    = string.Empty;
                        }
                        Password        = string.Empty;
                        UICamera.selectedObject = PasswordInput.gameObject;
                        _savedToken             = null;

                        SharedUtils.SetActiveUI(groupLoggedIn, false);
                        SharedUtils.SetActiveUI(groupLoggedOut, true);
                        
                    }, null);
            }
            else if (status == LoginStatus.Error_AccountExpired)
            {
                WindowManager.OpenWindow("UI_Window_ParentPermission");
            }
            else
            {
                // Each status maps to a localized message shown through
                // OnPopupClosed_OpenLoginWindow. Server maintenance instead queues its own popup
                // and starts a version check, and the condition below stops a second popup for it.
                switch (status)
                {
                    case LoginStatus.Error_UserNameInvalid:
                        error = LocalizationChartData.GetString("2667");
                        break;
                    case LoginStatus.Error_PasswordInvalid:
                        error = LocalizationChartData.GetString("28274");
                        break;
                    case LoginStatus.Error_InUse:
                        error = LocalizationChartData.GetString("2661");
                        break;
                    case LoginStatus.Error_AccountMaintenance:
                        error = LocalizationChartData.GetString("2662");
                        break;
                    case LoginStatus.Error_ServerMaintenance:
					WindowManager.QueuePopupOK(LocalizationChartData.GetString("2663"), string.Empty);
                    GCR.instance.StartCoroutine(CheckVersion());
                        break;
                    case LoginStatus.Error_Suspended:
                        error = LocalizationChartData.GetString("2665");
                        break;
                    case LoginStatus.Error_Connection:
                        error = LocalizationChartData.GetString("2670");
                        break;
                    case LoginStatus.Error_ClientVersionMismatch:
                        error = LocalizationChartData.GetString("21017");
                        break;
                    case LoginStatus.Error_AccountDisabled:
                        error = LocalizationChartData.GetString("21254");
                        break;
                    default:
                        error = LocalizationChartData.GetString("2666");
                        break;
                }
                if (status != LoginStatus.Error_ServerMaintenance)
                {
                    WindowManager.QueuePopupOK(error, string.Empty, OnPopupClosed_OpenLoginWindow);
                }
            }
            #endregion
        }
    }

    /// <summary>
    /// Reloads the global chart data and waits for the maintenance popup to close. It then compares
    /// the client version with the required version from the chart. A missing chart entry resets
    /// with NO_INTERNET, and a mismatch resets with WRONG_VERSION; only a match clears the guard,
    /// allowing later checks.
    /// </summary>
    private IEnumerator CheckVersion()
    {
        if (_isCheckingVersion == true)
        {  // we recheck the version when maintenance mode is off
            yield break;
        }

        _isCheckingVersion = true;
        yield return StartCoroutine(SingletonManagerBase<ChartDataManager>.instance.globalChartData.DownloadCSVChartRunTime());
        SingletonManagerBase<ChartDataManager>.instance.globalChartData.ReloadCSVChart();
        yield return StartCoroutine(SingletonManagerBase<ChartDataManager>.instance.globalChartData.Init());

        // wait until maintenance popup window has closed
        UIWindow maintenanceWindow = WindowManager.GetWindow("UI_Popup_MaintenanceMode");
        if (maintenanceWindow != null)
        {
            while (maintenanceWindow.IsOpen == true || maintenanceWindow.IsOpening == true)
            {
                yield return null;
            }
        }

        string currentVersion = SingletonManagerBase<GlobalSettingsManager>.instance.version;

        GlobalDef def = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID("17379", true);
        if(def == null)
        {
            Dbg.LogError("Can't find GlobalDefDefines.REQUIREDVERSION");
            SharedUtils.CoreReset(SplashError.NO_INTERNET);
            yield break;
        }
        string storeVersion = def.stringValue;
        
        if (currentVersion != storeVersion)
        {
            Dbg.LogError("Client version " + currentVersion + " doesn't match global chart version " + storeVersion);
            SharedUtils.CoreReset(SplashError.WRONG_VERSION);
        }
        else
        {
            _isCheckingVersion = false;
        }
        yield break;
    }
    
    /// <summary>
    /// If already logged in, it fades to the load screen and continues in OnLoadScreen. Otherwise
    /// it refuses while inside the maintenance cooldown, or sends a login.
    /// </summary>
    public void AttemptLogin()
    {
        // check for already logged in
        if (NetworkManager.IsLoggedIn )
        {
            LevelManager.FadeToLoadScreen(() =>
            {
                Close();
                OnLoadScreen();
            });
        }
        else
        {
            // The elapsed time is truncated to whole seconds. For example, 30 s since maintenance
            // mode with a chart value of 60 shows the popup. With the default 0, a login 0.7 s
            // after maintenance truncates to 0 and is still refused.
            if ((int)(DateTime.Now - SingletonManagerBase<NetworkManager>.instance.LastMaintenanceMode).TotalSeconds <= GlobalChartData.GetIntWithDefID("20352", 0))
            {
                WindowManager.QueuePopupOK(LocalizationChartData.GetString("2663"), string.Empty);
            }
            else
            {
                Wait(LocalizationChartData.GetString("2671"));
                // we need to listen for a response
                MessageDispatcher.AddListener("OnLogin", OnNetworkLogin);
                if (_savedToken == null || _requirePassword)
                {
                    // Empty input undoes the listener and the wait and returns before the timeout
                    // below is started.
                    if (UserName.Length == 0 || Password.Length == 0)
                    {
                        MessageDispatcher.RemoveListener("OnLogin", OnNetworkLogin);
                        StopWaiting();
                        WindowManager.QueuePopupOK(LocalizationChartData.GetString("2667"), string.Empty, OnPopupClosed_NoInput);
                        return ;
                    }

                    NetworkManager.Login(UserName, Password, ServerMode.RealServer);
                }
                else
                {
                    NetworkManager.LoginWithGameAuthToken(SavedUsername, _savedToken, ServerMode.RealServer);
                }
            }
            _timeout = GCR.instance.StartCoroutine(Timeout());
        }
    }

    /// <summary>
    /// Whichever of the success and error messages arrives first removes both listeners, so the
    /// pair fires once.
    /// </summary>
    private void OnJoinRoomFromAutoRoomJoin(IMessage inMsg)
    {
        MessageDispatcher.RemoveListener("Network.rj", OnJoinRoomFromAutoRoomJoin);
        MessageDispatcher.RemoveListener("Network.rj.error", OnJoinRoomErrorFromAutoRoomJoin);
    }

    private void OnJoinRoomErrorFromAutoRoomJoin(IMessage inMsg)
    {
        MessageDispatcher.RemoveListener("Network.rj", OnJoinRoomFromAutoRoomJoin);
        MessageDispatcher.RemoveListener("Network.rj.error", OnJoinRoomErrorFromAutoRoomJoin);

        //Wait a few frames to give a pop-up a chance to occur.
        GCR.instance.StartCoroutine(CoroutineToWaitForPopupForFailedAutoRoomJoin());

    }

    private IEnumerator CoroutineToWaitForPopupForFailedAutoRoomJoin()
    {
        //Popup will not show if there is already an OK Popup being shown. that's why it's stored.
        UIPopup okPopup                                 = null;
        while(okPopup == null)
        {
            okPopup                                     = WindowManager.GetWindow("UI_Popup_OK") as UIPopup;
            if(okPopup == null)
            {
                yield return null;
            }
        }
        // Subscribing only once the OK popup exists ensures that closing it leads to the logout
        // and reset.
        okPopup.OnConfirmEvent                          += OnCloseAutoRoomJoinErrorPopup;
    }

    /// <summary>
    /// Unsubscribes, applies the account's language, then fades out, logs out and resets the game.
    /// </summary>
    private void OnCloseAutoRoomJoinErrorPopup(string button)
    {
        UIPopup okPopup                                 = WindowManager.GetWindow("UI_Popup_OK") as UIPopup;
        if(okPopup)
        {
            okPopup.OnConfirmEvent                      -= OnCloseAutoRoomJoinErrorPopup;
        }

        //Need to change the language to have the EndGame pop-up also use the proper language.
        SingletonManagerBase<GlobalSettingsManager>.instance.language = LocalizationChartData.LanguageIdToSystemLanguage(UserInfo.Me.AccountLanguageId);

        LevelManager.FadeToLoadScreen(() =>
            {
                NetworkManager.Logout(false);
                SharedUtils.CoreReset(SplashError.NONE);
            });
    }
    

    /// <summary>
    /// Only clears the loading state; the window is already open behind the popup.
    /// </summary>
    private void OnPopupClosed_OpenLoginWindow(string button)
    {
        StopWaiting();
    }

    /// <summary>
    /// Puts focus on the empty field: the username field if it is empty, otherwise the password
    /// field.
    /// </summary>
    private void OnPopupClosed_NoInput(string button)
    {
        if (KeyboardManager.CustomKeyboardAvailable)
        {
            UICamera.selectedObject = UserName.Length == 0 ? UserNameInputAJ.gameObject : PasswordInputAJ.gameObject;
        }
        else
        {
            UICamera.selectedObject = UserName.Length == 0 ? UserNameInput.gameObject : PasswordInput.gameObject;
        }
    }

    public void OnSubmit_UserName()
    {
    }

    public void OnSubmit_Password()
    {
        AttemptLogin();
    }

    public void BtnClicked_LogIn()
    {
        AttemptLogin();
    }

    public void BtnClicked_CreateAccount()
    {
        GoToCreate();
    }

    void GoToCreate()
    {
        Close();
        UI_Window_AvatarCreate window = WindowManager.OpenWindow("UI_Window_AvatarCreate") as UI_Window_AvatarCreate;
        window.SetCreateAccountMode();
    }

    /// <summary>
    /// Uses the same "OnLogin" handler as a real login, so a fake-server response passes through
    /// OnLogin as well.
    /// </summary>
    public void BtnClicked_Skip()
    {
        // Skip login process so we can see the map
        MessageDispatcher.AddListener("OnLogin", OnNetworkLogin);
        Wait(LocalizationChartData.GetString("2671"));
        NetworkManager.LoginToFakeServer();
    }

    public void BtnCLicked_Log()
    {
        
    }

    /// <summary>
    /// Closes the account list first. A token login is sent only if the selected account needs no
    /// password; otherwise the password form is shown.
    /// </summary>
    public void BtnClicked_PlayNow()
    {
        if (windowAccountList.IsOpen)
        {
            windowAccountList.ResetCameraAnimations();
            windowAccountList.Close();
        }

        //Here we should the check for what account we want to play with.
        if (_requirePassword == false)
        {
            AttemptLogin();
        }
        else
        {
            SharedUtils.SetActiveUI(groupLoggedIn, false);
            SharedUtils.SetActiveUI(groupLoggedOut, true);
        }
    }

    public void BtnClicked_CloseLogin()
    {
        if(_lastAccountFound == true)
        {
            SharedUtils.SetActiveUI(groupLoggedIn, true);
            SharedUtils.SetActiveUI(groupLoggedOut, false);

            // SelectedAccount is nulled first so that AccountSelected's same-reference guard does
            // not skip re-applying the account.
            var lastLoggedIn = SelectedAccount;
            SelectedAccount = null;
            AccountSelected(lastLoggedIn);
        }
        else
        {
            GotoFirstPlay();
        }
    }

    public void BtnClicked_FirstPlayBackBtn()
    {
        SharedUtils.SetActiveUI(groupNotLoading, true);
        SharedUtils.SetActiveUI(groupFirstPlay, false);
    }

    public void BtnClicked_NotMe()
    {
        GoToAccountList();
    }

    /// <summary>
    /// On "btn_yes", a guest saved name needs a second yes/no before the login info is cleared,
    /// while other names are cleared at once. groupLoading is hidden immediately on yes or no, even
    /// while the second popup is still open.
    /// </summary>
    private void OnConfirmNotMe(string inButton)
    {
        if (inButton == "btn_yes")
        {
            string userName = NetworkManager.GetSavedUserName();
            bool guest = (userName == null ? false : userName.Contains("-"));
            if (guest)
            {
                WindowManager.QueuePopupYesNo(LocalizationChartData.GetString("21025"), string.Empty,
                (inButtonInner) =>
                {
                    if (inButtonInner == "btn_yes")
                    {
                        ClearLoginInfo();
                    }
                }, LocalizationChartData.GetString("2594"), LocalizationChartData.GetString("2561"));
            }
            else
            {
                ClearLoginInfo();
            }
            SharedUtils.SetActiveUI(groupLoading, false);
        }
        if (inButton == "btn_no")
        {
            SharedUtils.SetActiveUI(groupLoading, false);
        }
    }

    /// <summary>
    /// Clears the token, the saved login, the inputs and the "last-avatar" save. Without that save,
    /// a later LegacySetloggedInAs finds no avatar to show.
    /// </summary>
    private void ClearLoginInfo()
    {
        _savedToken = null;
        NetworkManager.ClearSavedLoginInfo();
        SharedUtils.SetActiveUI(groupLoggedIn, false);
        SharedUtils.SetActiveUI(groupLoggedOut, true);
        UserName = string.Empty;
        Password = string.Empty;
        GotoFirstPlay();

        LocalSaveManager.DeleteKey("last-avatar");
    }

    /// <summary>
    /// Started by AttemptLogin and stopped by OnLogin. It fires only if no response came within 15
    /// s, the connection is still down and the wait group is still shown. It then reports the
    /// error, disconnects and drops the login listener, so a late response is ignored.
    /// </summary>
    private IEnumerator Timeout()
    {
        // 15 seconds to hit home server
        yield return new WaitForSeconds(15);
        if (!NetworkManager.IsConnected && WaitGroup.activeSelf)
        {
            WindowManager.QueuePopupOK(LocalizationChartData.GetString("2670"), string.Empty);
            StopWaiting();
            NetworkManager.Disconnect(DisconnectReason.Manual);
            MessageDispatcher.RemoveListener("OnLogin", OnNetworkLogin);
        }
        yield break;
    }
    #region Other Functions
    //Local spawn testing
    public void BtnClicked_OfflineMode()
    {
        Dbg.LogWarning("BtnClicked_OfflineMode");
        WindowManager.OpenWindow("UI_Window_OfflineMode");
        Close(true, false);
    }

    public void BtnClicked_ItemEditor()
    {
        GCR.instance.StartCoroutine(SingletonManagerBase<LevelManager>.instance.LoadLevel("18590"));
    }

    /// <summary>
    /// The help button stays disabled and the loading group stays shown until the internet check
    /// calls back, whatever its result.
    /// </summary>
    public void BtnClicked_Help()
    {
        buttonHelp.isEnabled = false;
        Loading(true);
        GCR.instance.StartCoroutine(NetworkManager.CheckForInternet((bool connected) =>
        {
            if (connected)
            {
                GCR.instance.StartCoroutine(WindowManager.OpenBundledWindow("UI_Window_Help"));
            }
            else
            {
                WindowManager.QueuePopupOK(LocalizationChartData.GetString("18156"), string.Empty);
            }
            buttonHelp.isEnabled = true;
            Loading(false);
        }));
    }

    public void BtnClicked_ForgotPassword()
    {
        WindowManager.OpenWindow("UI_Window_ForgotPassword");
    }

    #endregion //Other Functions

    /// <summary>
    /// Runs after the load-screen fade and consumes AutoLoginRoomName. For a den target, the first
    /// three characters are dropped and everything from '#' on is cut. For example, "denAbc#2"
    /// becomes "Abc#2", then "Abc". If there is no '#', an error is logged and the whole remainder
    /// is used.
    /// </summary>
    private void OnLoadScreen()
    {
        if(string.IsNullOrEmpty(AutoLoginRoomName) == false)
        {
            string autoLoginTarget = AutoLoginRoomName;
            AutoLoginRoomName = null;

            if(autoLoginTarget.StartsWith("den"))
            {
                string denLevelName = autoLoginTarget.Substring(3);
                int indexOfRoomSubID = denLevelName.IndexOf('#');
                if(indexOfRoomSubID >= 0)
                {
                    denLevelName = denLevelName.Remove(indexOfRoomSubID);
                }
                else
                {
                    Dbg.LogError("# is index: " + indexOfRoomSubID + ". This is not valid in removing from string: " + denLevelName);
                }

                SingletonManagerBase<LevelManager>.instance.LoadDenLevel(denLevelName, true);
                Close();
            }
            else
            {
                MessageDispatcher.AddListener("Network.rj", OnJoinRoomFromAutoRoomJoin);
                MessageDispatcher.AddListener("Network.rj.error", OnJoinRoomErrorFromAutoRoomJoin);

                RoomXtHandler.RequestJoinBuddyRoom(autoLoginTarget);
            }

        }
        else
        {
            // Without a pending auto-login room, the default level loads.
            GCR.instance.StartCoroutine(SingletonManagerBase<LevelManager>.instance.LoadLevel("1446"));
        }
    }

    /// <summary>
    /// The listener is removed before the ownership check, so only the first "Network.ad" message
    /// counts. For the local player, if the chart flag is set (default true), it requests user vars
    /// and waits for "Network.zg". Otherwise it fades only when the loading window exists and is
    /// neither opening nor open.
    /// </summary>
    private void OnAvatarData(IMessage inMsg)
    {
        var    msg      = (DictionaryMessage)inMsg;
        AvatarInfo avInfo   = (AvatarInfo)msg["avInfo"];

        if (SingletonManagerBase<NetworkManager>.instance.debugVerbose)
        {
            Dbg.Log("OnAvatarData: " + avInfo.LocalizedName);
        }
        MessageDispatcher.RemoveListener("Network.ad", OnAvatarData);
        if (avInfo.userInfo == UserInfo.Me.User)
        {
            bool needstutorial = DebugChartData.GetBoolWithDefID("19567", true);
            if (needstutorial)
            {
                MessageDispatcher.AddListener("Network.zg", WaitForUserVars);
                UserVarHandler.RequestUserVars();
            }
            else if (UI_Window_Loading.instance != null && !UI_Window_Loading.instance.IsOpening && !UI_Window_Loading.instance.IsOpen)
            {
                LevelManager.FadeToLoadScreen(OnLoadScreen);
            }
        }
    }

    /// <summary>
    /// A user var value of 0 fades without a callback and requests the FFM room instead of calling
    /// OnLoadScreen. Any other value continues to OnLoadScreen.
    /// </summary>
    private void WaitForUserVars(IMessage inMsg)
    {
        MessageDispatcher.RemoveListener("Network.zg", WaitForUserVars);
        int hasCompleted_FFM = UserInfo.Me.GetUserVar("19813");
        if (hasCompleted_FFM == 0)
        {
            LevelManager.FadeToLoadScreen(null);
            RoomXtHandler.RequestRoomFFM();
        }
        else
        {
            LevelManager.FadeToLoadScreen(OnLoadScreen);
        }
    }

    public void BtnClicked_FirstPlay_StartNew()
    {
        SharedUtils.SetActiveUI(groupNotLoading, true);
        SharedUtils.SetActiveUI(groupFirstPlay, false);
        BtnClicked_CreateAccount();
    }

    /// <summary>
    /// Switches to the credential form and forces password login, so a leftover token is not used.
    /// </summary>
    public void BtnClicked_FirstPlay_LogIn()
    {
        SharedUtils.SetActiveUI(groupNotLoading, true);
        SharedUtils.SetActiveUI(groupFirstPlay, false);

        SharedUtils.SetActiveUI(groupLoggedIn, false);
        SharedUtils.SetActiveUI(groupLoggedOut, true);
        _requirePassword = true;
        UserName = string.Empty;
        Password = string.Empty;
    }

    public void GotoFirstPlay()
    {
        SharedUtils.SetActiveUI(groupNotLoading, false);
        SharedUtils.SetActiveUI(groupFirstPlay, true);

        // The back button appears only when an account exists to return to.
        SharedUtils.SetActiveUI(firstPlayBackBtn, _lastAccountFound);
    }
    
    public void GoToAccountList()
    {
        windowAccountList.Open(false);
    }

    /// <summary>
    /// A password is required unless the account is a guest or has the current account's username.
    /// In that case SetLoggedInAs drops the token, and the play button gets a different label. For
    /// example, with current account "alice", selecting non-guest "bob" requires a password;
    /// re-selecting "alice" keeps her token.
    /// </summary>
    public void AccountSelected(AccountListItem account)
    {
        if(SelectedAccount != account)
        {
            AccountListItem currentUser = SingletonManagerBase<AccountListManager>.instance.GetCurrentAccount();
            
            bool isSameAsCurrentUser = false;
            if(currentUser != null)
            {
                isSameAsCurrentUser     = currentUser.Username == account.Username;
            }

            SetLoggedInAs(account, !account.IsGuest && !isSameAsCurrentUser);
            if (!account.IsGuest && !isSameAsCurrentUser)
            {
                _buttonPlayMaster.labelButton.text = LocalizationChartData.GetString("17490");
            }
            else
            {
                _buttonPlayMaster.labelButton.text = LocalizationChartData.GetString("17602");
            }
        }
    }

    /// <summary>
    /// After all accounts are deleted, _lastAccountFound is cleared. This hides the first-play back
    /// button and makes BtnClicked_CloseLogin go to first play.
    /// </summary>
    public void AddAccountSelected(bool allAccountsDeleted = false)
    {
        if(allAccountsDeleted == true)
        {
            _lastAccountFound = false;
        }

        windowAccountList.Close(false, false);
        GotoFirstPlay();
    }

    /// <summary>
    /// groupLoading and groupNotLoading are always shown in opposite states.
    /// </summary>
    private void Loading(bool inValue) 
    { 
        SharedUtils.SetActiveUI(groupLoading, inValue); 
        SharedUtils.SetActiveUI(groupNotLoading, !inValue); 
    }
}
