using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Draws another player's avatar for a buddy card or a buddy request: the avatar is spawned under
/// the parent of the chosen spot and its camera renders into renderTextureBuddyCard while isOn.
/// </summary>
[ManagedBehaviourManager("WindowManager")]
public partial class UI_BuddyViewer : ManagedBehaviour
{
	/// <summary>
	/// Where the spawned avatar is placed.
	/// </summary>
	public enum SpawnedPlayerTransform
	{
		buddyCard
	}

	/// <summary>
	/// The actor prefab the viewers show avatars with.
	/// </summary>
	private const string ViewerActorDefID = "22087";

	public static UI_BuddyViewer instance { get; private set; }

	public bool isOn;
	public Camera camViewer;
	public RenderTexture renderTextureBuddyCard;
	public Transform buddyCardParent;

	/// <summary>
	/// The avatar shown on the buddy card; null until one has finished spawning.
	/// </summary>
	public ActorBase spawnedBuddyCardAvatar { get; private set; }

	public override void MAwake()
	{
		base.MAwake();
		instance = this;
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
		if (instance == this)
		{
			instance = null;
		}
	}

	public override void MUpdate()
	{
		base.MUpdate();
		camViewer.enabled = isOn;
	}

	/// <summary>
	/// Shows inInfo's avatar at inSpot and turns the viewer on; inCallback runs once the avatar
	/// has finished building. The avatar is drawn at the viewer actor's own quality, centred on
	/// the spot, without pet or background.
	/// </summary>
	public void Refresh(ActorInfo inInfo, bool inZoomToFit, bool inShowPet, bool inShowBackground, QualityLevel inTextureQuality, QualityLevel inShaderQuality, SpawnedPlayerTransform inSpot, Action inCallback)
	{
		DestroyBuddyCardPlayer();
		isOn = true;
		GCR.instance.StartCoroutine(SpawnBuddyCardPlayer(inInfo, inCallback));
	}

	private IEnumerator SpawnBuddyCardPlayer(ActorInfo inInfo, Action inCallback)
	{
		ActorBase spawned = null;
		yield return GCR.instance.StartCoroutine(AvatarManager.CreateAvatarAndWait(ViewerActorDefID, inInfo, Vector3.zero, Quaternion.identity, delegate(ActorBase inActor)
		{
			spawned = inActor;
		}));

		if (spawned == null)
		{
			yield break;
		}

		DestroyBuddyCardPlayer();
		spawnedBuddyCardAvatar = spawned;
		spawned.transform.parent = buddyCardParent;
		spawned.transform.localPosition = SharedUtils.Zero;
		spawned.transform.localRotation = SharedUtils.Identity;
		spawned.transform.localScale = SharedUtils.One;
		spawned.transform.SetLayer(buddyCardParent.gameObject.layer);

		if (inCallback != null)
		{
			inCallback();
		}
	}

	/// <summary>
	/// Removes the avatar shown on the buddy card, if any.
	/// </summary>
	public void DestroyBuddyCardPlayer()
	{
		if (spawnedBuddyCardAvatar != null)
		{
			Destroy(spawnedBuddyCardAvatar.gameObject);
		}
		spawnedBuddyCardAvatar = null;
	}
}
