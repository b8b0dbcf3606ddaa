using UnityEngine;

/// <summary>
/// Another player's avatar in the room: it walks the paths, plays the actions and shows the chat
/// that the server sends for that player.
/// </summary>
[RequireComponent(typeof(ActorMesh), typeof(Actor_Mover_World))]
public class Avatar_Network : ActorBase
{
	/// <summary>
	/// Other players' moves come as short paths, so each segment is paced by its own length.
	/// </summary>
	public Avatar_Network()
	{
		parentGroup = ActorParentGroup.Avatar;
		navType = ActorMoverNavType.Network;
		usesActorUI = true;
		usesPets = true;
	}

	/// <summary>
	/// Once built, the name bar shows the avatar's name.
	/// </summary>
	protected override void Init()
	{
		if (actorUI != null)
		{
			actorUI.UpdateNameBar();
		}
	}
}
