/*
 * Runs a hidden developer menu: taps on four numbered buttons build a code, and when it equals the
 * code loaded from global chart data, a login window opens. A submitted login goes to
 * NetworkManager.DeveloperLogin. The reply arrives later as a Network.OnDeveloperLogin message,
 * which on success turns on developer mode and smoke mode and opens the smoke window. Smoke mode
 * is stored as the server deploy state, RC when on and LIVE when off, and the on/off groups and
 * HUD label mirror it.
 */
using FENSANOR.NGUI;
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_SmokeMenu : ManagedBehaviour
{
    private bool IsDevMode
    {
        get { return NetworkManager.instance.isDeveloperMode; }
        set { NetworkManager.instance.isDeveloperMode = value; }
    }

    public UIWindow windowSmokeLogin;
    public UIWindow windowSmoke;

    public UIInput inputSmokeUsername;
    public UIInput inputSmokePassword;

    private string _enableCode = string.Empty;
    private string _currentCode;

    public GameObject groupSmokeOn;
    public GameObject groupSmokeOff;

    public GameObject groupDevModeOn;

    private bool IsSmokeMode
    {
        // Smoke mode has no flag of its own; it is on exactly when the deploy state is RC.
        get { return NetworkManager.ServerDeployState == ServerDeployState.RC; }
        set
        {
            if(value)
            {
                NetworkManager.ServerDeployState = ServerDeployState.RC;
            }
            else
            {
                NetworkManager.ServerDeployState = ServerDeployState.LIVE;
            }
        }
    }

    public override void MAwake()
    {
        base.MAwake();

        ClearCode();
        // Falls back to an empty string when the chart has no such entry.
        _enableCode = GlobalChartData.GetStringWithDefID("20597", string.Empty);

        MessageDispatcher.AddListener("Network.OnDeveloperLogin", OnDeveloperLoginEvent);
    }

    public override void MOnEnable()
    {
        base.MOnEnable();

        SharedUtils.SetActiveUI(groupSmokeOn, IsSmokeMode);
        SharedUtils.SetActiveUI(groupSmokeOff, !IsSmokeMode);
    }

    public override void MUpdate()
    {
        base.MUpdate();

        // Re-read every frame, so the badge follows developer mode however it is changed.
        SharedUtils.SetActiveUI(groupDevModeOn, IsDevMode);
    }

    private void CheckCode()
    {
        Dbg.Log("Current code = " + _currentCode);
        // Each tap must extend a prefix of the enable code. A mismatch at any position discards
        // the whole entry, including the new digit, so the user starts over.
        for(int i = 0; i < _currentCode.Length; i++)
        {
            if(_currentCode[i] != _enableCode[i])
            {
                ClearCode();
                break;
            }
        }

        if(_currentCode == _enableCode)
        {
            Dbg.Log("Code correct!");
            windowSmokeLogin.Open();
            ClearCode();
        }
    }

    public void ClearCode()
    {
        _currentCode = string.Empty;
    }

    private void OnDeveloperLoginEvent(IMessage inMsg)
    {
        DictionaryMessage dict = inMsg as DictionaryMessage;
        var success = (bool)dict["success"];

        if(success)
        {
            ToggleDevMode(true);
            ToggleSmokeMode(true);
            windowSmoke.Open();
        }
    }

    private void ToggleDevMode(bool enable)
    {
        IsDevMode = enable;

        // Turning developer mode off also clears the release candidate token and forces the LIVE
        // deploy state.
        if(!enable)
        {
            NetworkManager.ReleaseCandidateToken = string.Empty;
            NetworkManager.ServerDeployState = ServerDeployState.LIVE;
        }
    }

    private void ToggleSmokeMode(bool enable)
    {
        IsSmokeMode = enable;

        SharedUtils.SetActiveUI(groupSmokeOn, IsSmokeMode);
        SharedUtils.SetActiveUI(groupSmokeOff, !IsSmokeMode);
        SharedUtils.SetActiveUI(UI_HUD.instance.labelSmokeMode.gameObject, enable);
    }

    public void BtnClicked_SmokeLogin()
    {
        if(string.IsNullOrEmpty(inputSmokeUsername.value) || string.IsNullOrEmpty(inputSmokePassword.value))
        {
            return;
        }

        NetworkManager.DeveloperLogin(inputSmokeUsername.value, inputSmokePassword.value);

        // The fields are cleared and the window closed right after sending; the outcome is handled
        // only in OnDeveloperLoginEvent.
        inputSmokeUsername.value = string.Empty;
        inputSmokePassword.value = string.Empty;

        windowSmokeLogin.Close();
    }

    public void BtnClicked_SmokeLogOut()
    {
        Dbg.Log("BtnClicked_LogOutSmokeMenu");
        windowSmoke.Close();
        ToggleDevMode(false);
    }

    public void BtnClicked_ToggleSmoke()
    {
        ToggleSmokeMode(!IsSmokeMode);
    }

    public void BtnClicked_SmokeEnable1()
    {
        _currentCode += "1";
        CheckCode();
    }

    public void BtnClicked_SmokeEnable2()
    {
        _currentCode += "2";
        CheckCode();
    }

    public void BtnClicked_SmokeEnable3()
    {
        _currentCode += "3";
        CheckCode();
    }

    public void BtnClicked_SmokeEnable4()
    {
        _currentCode += "4";
        CheckCode();
    }

    public void BtnClicked_OpenSmokeMenu()
    {
        windowSmoke.Open();
    }
}
