/*
 * Writes 5 to user variable "20515" whenever this popup closes.
 */
using FENSANOR;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_IAPNotification : UIWindow
{
	#region Event Callbacks

	protected override void OnClose()
	{
		base.OnClose();
		UserInfo.Me.SetUserVar("20515", 5, true, false);
	}

	#endregion
}
