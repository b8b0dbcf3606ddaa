using UnityEngine;

namespace MiniGames.BestDressed
{
	/// <summary>
	/// The contest's popups.
	/// </summary>
	public partial class BestDressedUIManager : MonoBehaviour
	{
		[RootSelector("Confirmation Text", "LocalizationChartData", false, false)]
		public string confirmationTextDefID;

		/// <summary>
		/// Asks whether the outfit is the player's best; yes enters it through the customizer.
		/// </summary>
		public void showDressedYourBestConfirmation()
		{
			WindowManager.ShowPopupNowYesNo(LocalizationChartData.GetString(confirmationTextDefID), string.Empty, delegate(string inButton)
			{
				if (inButton == "btn_yes" && UI_AvatarCustomizer.instance != null)
				{
					UI_AvatarCustomizer.instance.BestDressedConfirmClose();
				}
			});
		}
	}
}
