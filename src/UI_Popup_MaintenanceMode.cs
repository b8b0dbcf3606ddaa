/*
 * Maintenance popup that counts down from 10 seconds, rewrites its message each frame and closes
 * itself at zero.
 */
using FENSANOR;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_MaintenanceMode : UIPopup
{
    #region Members

    private float _localSaveTimer;
    private string _loc;

    #endregion

    #region MonoBehaviour Functions

    public override void MAwake()
    {
        base.MAwake();
        _loc = LocalizationChartData.GetString("20307");
        _localSaveTimer = 10.0f;
        Dbg.Log("UI_Popup_MaintenanceMode");
    }

    public override void MUpdate()
    {
        base.MUpdate();
        // The "f0" format rounds to whole seconds, so 9.6 seconds left shows as "10".
        _message.text = string.Format(_loc, _localSaveTimer.ToString("f0")); ;
        if (_localSaveTimer > 0)
        {
            _localSaveTimer -= Time.deltaTime;
        }
        if (_localSaveTimer <= 0.0f)
        {
            // Close is called every frame once the timer is at or below zero.
            Close();
        }
    }

    #endregion
}
