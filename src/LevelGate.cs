using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a level gate does with the local avatar.
/// </summary>
public enum LevelGateType
{
	Teleport,
	SecretAreaTeleport,
	SecretAreaObstacle
}

/// <summary>
/// A gate in a level that leads to another level; a secret-area gate lets through only the avatars
/// listed in secretAvatarIds.
/// </summary>
public partial class LevelGate : ManagedBehaviour
{
	public LevelGateType type;
	public string exitLevelID;
	public List<string> secretAvatarIds = new List<string>();

	/// <summary>
	/// Whether the local player's current avatar is one of the gate's secret avatars.
	/// </summary>
	public bool IsLocalAValidSecretAvatar()
	{
		return Avatar_Local.instance != null && Avatar_Local.instance.info != null && secretAvatarIds.Contains(Avatar_Local.instance.info.defID);
	}

	/// <summary>
	/// Sends the player through the gate to its level.
	/// </summary>
	public void ExitToLevel()
	{
		SingletonManagerBase<LevelManager>.instance.TeleportToLevel(exitLevelID);
	}
}
