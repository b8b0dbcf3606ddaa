using UnityEngine;

namespace MiniGames
{
///-------------------------------------------------------------------------------
/// <summary>
/// One player's seat in a player-against-player game: whose avatar to spawn, with which actor
/// def, and where.
/// </summary>
public partial struct MiniGameAvatarInfo
{
	public string userName;
	public int avatarInvId;
	public string avatarActorDefID;
	public Transform avatarTransform;
	public bool parentToTransform;
}
}
