using UnityEngine;

namespace MiniGames
{
///-------------------------------------------------------------------------------
/// <summary>
/// Receives the buttons of a mini-game's choice popup; each game overrides what green and red do.
/// The X button counts as red unless a game says otherwise.
/// </summary>
public partial class MiniGameUIActions : MonoBehaviour
{
	public virtual void ButtonGreen(MiniGamePopupType inType)
	{
	}

	public virtual void ButtonRed(MiniGamePopupType inType)
	{
	}

	public virtual void ButtonX(MiniGamePopupType inType)
	{
		ButtonRed(inType);
	}
}
}
