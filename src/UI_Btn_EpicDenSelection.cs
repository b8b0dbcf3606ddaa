using UnityEngine;

/// <summary>
/// One featured home in the epic dens popup: shows its owner's name and, when clicked, takes the
/// player to that den.
/// </summary>
[ManagedBehaviourManager("WindowManager")]
public partial class UI_Btn_EpicDenSelection : ManagedBehaviour
{
	public UILabel labelPlayerName;

	private string _playerName;

	public void Setup(string inPlayerName)
	{
		_playerName = inPlayerName;
		labelPlayerName.text = inPlayerName;
	}

	/// <summary>
	/// Joins the owner's den ("den" + name) on whichever shard the den is on.
	/// </summary>
	public void BtnClicked_EpicDen()
	{
		DenXtHandler.RequestJoinDen("den" + _playerName, RoomXtHandler.RT_PARAM_GET_SHARD_FROM_DEN, false, false);
	}
}
