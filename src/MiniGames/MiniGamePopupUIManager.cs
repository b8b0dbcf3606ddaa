using UnityEngine;

namespace MiniGames
{
///-------------------------------------------------------------------------------
/// <summary>
/// The kinds of popup a mini-game shows.
/// </summary>
public enum MiniGamePopupType
{
	AlertChoice = 0
}

///-------------------------------------------------------------------------------
/// <summary>
/// Shows a mini-game's popups and hands their buttons to the scene's MiniGameUIActions.
/// </summary>
public static partial class MiniGamePopupUIManager
{
	/// <summary>
	/// Whether popups are drawn on the mini-game's own UI camera rather than the world HUD's.
	/// </summary>
	public static bool useMiniGameUICamera;

	public static void UseMiniGameUICamera(bool inUse)
	{
		useMiniGameUICamera = inUse;
	}

	/// <summary>
	/// A two-button choice: the green button (yes) and the red one (no) go to the scene's
	/// MiniGameUIActions.
	/// </summary>
	public static void PopupAlertChoice(string inBody, string inGreenText, string inRedText)
	{
		WindowManager.ShowPopupNowYesNo(inBody, string.Empty, delegate(string inButton)
		{
			MiniGameUIActions actions = Object.FindObjectOfType<MiniGameUIActions>();
			if (actions == null)
			{
				return;
			}
			if (inButton == "btn_yes")
			{
				actions.ButtonGreen(MiniGamePopupType.AlertChoice);
			}
			else
			{
				actions.ButtonRed(MiniGamePopupType.AlertChoice);
			}
		}, inGreenText, inRedText);
	}
}
}
