using UnityEngine;

/// <summary>
/// The player's own avatar. What it does is sent to the server for the other players: its moves,
/// its actions and its chat (which the server hands back to show over its head).
/// </summary>
[RequireComponent(typeof(ActorMesh), typeof(Actor_Mover_World))]
[RequireComponent(typeof(CharacterController))]
public class Avatar_Local : ActorBase
{
	public static Avatar_Local instance;

	public Avatar_Local()
	{
		parentGroup = ActorParentGroup.AvatarLocal;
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

	public override void PlayerAction(AvatarActionDef inAction)
	{
		base.PlayerAction(inAction);
		UserCommXtHandler.SendAvatarAction(inAction.defID);
	}

	public override void Chat(string inChatString, ChatSeverity inSeverity)
	{
		UserCommXtHandler.SendAvatarChat(inChatString);
	}

	/// <summary>
	/// Hosts inDef's PVP game: shows its bubble and tells the other players.
	/// </summary>
	public override void ShowHostPVP(MiniGameDef inDef)
	{
		info.hostPvpDef = inDef;
		base.ShowHostPVP(inDef);
		UserCommXtHandler.SendHostPVP(inDef.defID);
	}

	/// <summary>
	/// Stops hosting; the other players are told "0" only if a game was hosted, so the server's
	/// own "0" coming back (which clears hostPvpDef first) sends nothing.
	/// </summary>
	public override void HideHostPVP()
	{
		bool wasHosting = info != null && info.hostPvpDef != null;
		if (info != null)
		{
			info.hostPvpDef = null;
		}
		base.HideHostPVP();
		if (wasHosting)
		{
			UserCommXtHandler.SendHostPVP("0");
		}
	}

	/// <summary>
	/// Sends where the avatar is and which way it faces.
	/// </summary>
	public void SendUpdate()
	{
		AvatarXtHandler.SendAvatarUpdate(transform.position, transform.rotation);
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		if (ReferenceEquals(instance, this))
		{
			instance = null;
		}
	}
}
