using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The data asset bundled beside each den accessory (loaded from "bundleID" + "Data"): the box that
/// the item's trigger collider covers, whether its animation always plays, the props attached to it
/// and the social props that appear when enough avatars perform its actions nearby.
/// </summary>
public partial class DenAccessoryDataObject : ScriptableObject
{
	/// <summary>
	/// Extra behaviour a spawned prop carries: none, a book that opens the e-book, or a claw machine
	/// that starts its mini game.
	/// </summary>
	public enum ECustomLogic
	{
		NONE,
		EBOOK,
		MINIGAME_CLAW
	}

	/// <summary>
	/// A prop spawned under the node named attachNodeName (the item's root when not found), at the
	/// given local pose.
	/// </summary>
	[System.Serializable]
	public class AttachmentInfo
	{
		public string attachNodeName = string.Empty;
		public Object objectReference;
		public Vector3 localPosition;
		public Vector3 localRotation;
		public ECustomLogic customLogic = ECustomLogic.NONE;
	}

	/// <summary>
	/// One avatar action (an AvatarActionDef id) that counts as interacting with the item.
	/// </summary>
	[System.Serializable]
	public class InteractiveAction
	{
		public string interactiveAction = string.Empty;
	}

	/// <summary>
	/// A social prop: shown while at least interactiveCount avatars within interactiveRadius play
	/// one of interactiveActions.
	/// </summary>
	[System.Serializable]
	public class SocialInfo : AttachmentInfo
	{
		public List<InteractiveAction> interactiveActions = new List<InteractiveAction>();
		public float interactiveRadius;
		public int interactiveCount;
	}

	public Vector3 collisionCenter;
	public Vector3 collisionSize = Vector3.one;
	public bool forceAnimate;
	public List<AttachmentInfo> attachmentInfo = new List<AttachmentInfo>();
	public List<SocialInfo> socialInfo = new List<SocialInfo>();
}
