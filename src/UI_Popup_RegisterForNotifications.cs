
/*
 * Notification popup: OK registers for notifications and closes; every close writes 7 to user
 * variable "20515".
 */
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_RegisterForNotifications : UIWindow
{
	#region Event Callbacks

	protected override void OnClose()
	{
		base.OnClose();
		UserInfo.Me.SetUserVar("20515", 7, true, false);
	}

	#endregion

	#region Button Events

	public void BtnClicked_OK()
	{
        NotificationManager.RegisterForNotifications();
        Close();
	}

	#endregion

}
