using UnityEngine;

namespace MiniGames.ClawMachine
{
/// <summary>
/// The 3D claw machine: the joystick steers the crane over the prize pit within its bounds; the
/// exit popup pauses the game until it is answered.
/// </summary>
public partial class Claw3DGameManager : MiniGameBase<Claw3DGameManager>
{
	public Transform crane;
	public float moveSpeed = 2f;
	public Vector2 bounds = new Vector2(2f, 2f);

	/// <summary>
	/// The joystick's deflection, each axis from -1 to 1; ClawJoystickHandler sets it every frame.
	/// </summary>
	public Vector2 joystickPos;

	public override void MUpdate()
	{
		base.MUpdate();

		if (IsPaused() || crane == null)
		{
			return;
		}

		Vector3 position = crane.localPosition;
		position.x = Mathf.Clamp(position.x + joystickPos.x * moveSpeed * Time.deltaTime, -bounds.x, bounds.x);
		position.z = Mathf.Clamp(position.z + joystickPos.y * moveSpeed * Time.deltaTime, -bounds.y, bounds.y);
		crane.localPosition = position;
	}

	/// <summary>
	/// Pauses and asks whether to leave; ClawUIEventHandler answers the popup.
	/// </summary>
	public void BtnClicked_TryClose()
	{
		Pause();
		MiniGamePopupUIManager.PopupAlertChoice(LocalizationChartData.GetString("27069"), LocalizationChartData.GetString("2550"), LocalizationChartData.GetString("2551"));
	}

	/// <summary>
	/// The player chose to stay: play goes on.
	/// </summary>
	public void CancelExit()
	{
		UnPause();
	}
}
}
