/*
 * Shows a localized OK popup when clicked, using message and title keys picked in the inspector,
 * then calls the shared notification-registration popup helper.
 */
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_Help_Button : ManagedBehaviour {
	[RootSelector("Message", "LocalizationChartData", false, false)]
	public string errorMessage;
	[RootSelector("Title", "LocalizationChartData", false, false)]
	public string errorTitle;
	public void BtnClicked_Help() {
		WindowManager.QueuePopupOK(LocalizationChartData.GetString(errorMessage), 
		                             LocalizationChartData.GetString(errorTitle), null, null);

		SharedUtils.QueueRegisterForNotificationsPopupIfNeverSeen();
	}
}
