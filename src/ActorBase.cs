/*
 * Drives a character in the world. It holds the actor's info record, finds its mesh and mover
 * components on first use, and builds floating UI and a loading spiral under the HUD when the HUD
 * exists. Appearance changes go through UpdateAvatarInfo, which hands off to a coroutine that
 * plays optional switch effects, rebuilds or retextures the mesh, recolours it, reattaches
 * accessories, respawns the pet, loads the icon, and finally calls Init and the callback. For
 * non-local actors, actions and destruction wait until the mover's navigation queue is empty.
 * Slides attach the actor to an animated prefab until the animation ends or a kick-off trigger
 * releases it, and MUpdate blends a weighted random idle value into the animator.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[ManagedBehaviourManager("AvatarManager")]
public class ActorBase : ManagedBehaviour
{
	/// <summary>
	/// Copied into the mesh during UpdateAvatarInfoCoroutine, before the mesh is built.
	/// </summary>
	[RootSelector("Animator Bundle", "BundleIDChartData")]
	public string animatorBundleIDDefID;
	/// <summary>
	/// Pushed into the mover only the first time the Mover getter finds it, so later changes here
	/// do not reach an existing mover.
	/// </summary>
	public ActorMoverNavType navType;

	public ActorBase.ActorParentGroup parentGroup;

	public QualityLevel shaderQuality;
	public QualityLevel textureQuality;
	/// <summary>
	/// Gates SetLoadingSpiralActive only; the actorUILoadingSpiral getter itself does not check it.
	/// </summary>
	public bool usesLoadingSpiral;
	/// <summary>
	/// When false, the actorUI getter logs an error and returns null, so every UI call on such an
	/// actor has to tolerate null.
	/// </summary>
	public bool usesActorUI;
	/// <summary>
	/// When true, UpdateAvatarInfo always requests the switch effect, even if the inventory id did
	/// not change.
	/// </summary>
	public bool usesSpawnFX;
	/// <summary>
	/// Checked after accessories load; without it an existing pet is still destroyed but no new one
	/// is created.
	/// </summary>
	public bool usesPets;

	public GameObject fxSpawnPrefab;
	/// <summary>
	/// A null prefab turns StartSwitchFX and WaitForSwitchFX into no-ops and skips the coroutine's
	/// effect waits.
	/// </summary>
	public GameObject fxSwitchPrefab;

	/// <summary>
	/// Particle system of the running switch effect. It is destroyed after its duration, and
	/// WaitForSwitchFX polls it until it is gone or past 2.8 seconds.
	/// </summary>
	private ParticleSystem _fxSwitchParticleObject;
	[NonSerialized]
	public ActorInfo info;

	[NonSerialized]
	public bool isInNoSwitchTrigger;

	protected ActorMesh _mesh;

	/// <summary>
	/// NavigateToPos, Navigate, DetachFromAnimatedTransform and the rotate step in the action
	/// coroutine read this field directly, so the Mover getter must already have filled it.
	/// </summary>
	protected Actor_Mover_World _mover;

	protected UI_Actor _actorUI;

	protected UI_Actor_LoadingSpiral _actorUILoadingSpiral;

	/// <summary>
	/// Reset to null before each icon load and set by the bundle callback, so it stays null if
	/// loading fails.
	/// </summary>
	private Texture2D _avatarIcon;

	private AvatarActionDef _currentActionDef;

	/// <summary>
	/// Set when a dance accessory starts its music track for the local actor.
	/// </summary>
	protected bool _resetMusicOnFinishAction;

	/// <summary>
	/// Seconds since the last idle pick; a new target is drawn every 2 seconds.
	/// </summary>
	private float _idleTimer;

	/// <summary>
	/// Current blended idle value; it moves toward _destIdleType at 0.75 per second. Both stay
	/// within 0 to 1.
	/// </summary>
	private float _currentIdleType;
	private float _destIdleType;

	private string _username;

	/// <summary>
	/// Handle of the pending action coroutine, kept so that a newer ShowAction can cancel an older
	/// one still waiting on navigation.
	/// </summary>
	private Coroutine _waitForNavigationQueueAndShowActionRoutine;

	/// <summary>
	/// When non-null, it replaces info.EquippedAccessories as the list to attach. An empty list
	/// attaches nothing.
	/// </summary>
	public List<AvatarAccessoryInfo> overrideAccessories;

	public Actor_Pet activePet;

	/// <summary>
	/// Non-null while a slide runs. Slide refuses to start while it is set, and OnTriggerEnter
	/// ignores colliders while it is null.
	/// </summary>
	private LevelSlideItem _currentSlideItem;

	/// <summary>
	/// Set by the kick-off trigger so the slide coroutine skips the detach, camera and landing
	/// steps the trigger already did.
	/// </summary>
	private bool _slideKickOff;

	/// <summary>
	/// Null when info is some other ActorInfo subtype, such as a pet's.
	/// </summary>
	public AvatarInfo avatarInfo
	{
		get
		{
			return this.info as AvatarInfo;
		}
	}

	public PetInfo petInfo
	{
		get
		{
			return this.info as PetInfo;
		}
	}

	/// <summary>
	/// Dereferences info, so reading it before UpdateAvatarInfo has assigned info throws.
	/// </summary>
	public UserInfo userInfo
	{
		get
		{
			return this.info.userInfo;
		}
	}

	public ActorMesh Mesh
	{
		get
		{
			// The this != null check uses Unity's overloaded equality, which is false once the
			// object is destroyed, so a destroyed actor does not try to look up components.
			if (this._mesh == null && this != null && base.gameObject != null)
			{
				this._mesh = base.gameObject.GetComponent<ActorMesh>();
			}
			return this._mesh;
		}
	}

	public Actor_Mover_World Mover
	{
		get
		{
			if (this._mover == null && this != null)
			{
				this._mover = base.GetComponent<Actor_Mover_World>();
				if ((bool)this._mover)
				{
					// The mover gets this actor's nav type only here, at the moment it is first
					// cached.
					this._mover.navType = this.navType;
				}
			}
			return this._mover;
		}
	}

	public UI_Actor actorUI
	{
		get
		{
			if (!usesActorUI)
			{
				Dbg.LogError("Attempt to access actor UI on avatar type that doesn't allow it");
				return null;
			}

			// Created only while a HUD exists. Otherwise null is returned and nothing is cached,
			// so the next access tries again. The implicit bool also treats a destroyed UI object
			// as missing, which makes it rebuild.
			if (!this._actorUI && UI_HUD.instance)
			{
				GameObject gameObject = (GameObject)SharedUtils.Instance(SingletonManagerBase<WindowManager>.instance.uiActorPrefab);
				this._actorUI = gameObject.GetComponent<UI_Actor>();
				// Made a child so that it follows the actor, scaled to 0.002 of its prefab size,
				// and zeroed in position and rotation so it sits on the actor's origin.
				this._actorUI.gameObject.transform.parent = base.gameObject.transform;
				this._actorUI.gameObject.transform.localScale = SharedUtils.One * 0.002f;
				this._actorUI.gameObject.transform.localPosition = SharedUtils.Zero;
				this._actorUI.gameObject.transform.localRotation = SharedUtils.Identity;
				this._actorUI.InitWithAvatar(this);
			}
			return this._actorUI;
		}
	}

	public UI_Actor_LoadingSpiral actorUILoadingSpiral
	{
		get
		{
			// Same lazy creation as actorUI, but with no usesActorUI-style check and no
			// InitWithAvatar call.
			if (!this._actorUILoadingSpiral && UI_HUD.instance)
			{
				GameObject gameObject = (GameObject)SharedUtils.Instance(SingletonManagerBase<WindowManager>.instance.uiActorLoadingPrefab);
				this._actorUILoadingSpiral = gameObject.GetComponent<UI_Actor_LoadingSpiral>();
				this._actorUILoadingSpiral.gameObject.transform.parent = base.gameObject.transform;
				this._actorUILoadingSpiral.gameObject.transform.localScale = SharedUtils.One * 0.002f;
				this._actorUILoadingSpiral.gameObject.transform.localPosition = SharedUtils.Zero;
				this._actorUILoadingSpiral.gameObject.transform.localRotation = SharedUtils.Identity;
			}
			return this._actorUILoadingSpiral;
		}
	}

	public void SetLoadingSpiralActive(bool inBool)
	{
		// Reading actorUILoadingSpiral here may create the spiral, but only for actors that use
		// it.
		if (this.usesLoadingSpiral && this.actorUILoadingSpiral != null)
		{
			this.actorUILoadingSpiral.SetLoadingSpiralActive(inBool);
		}
	}

	public Texture2D avatarIcon
	{
		get
		{
			return this._avatarIcon;
		}
	}

	public AvatarActionDef CurrentActionDef
	{
		get
		{
			return this._currentActionDef;
		}
		private set
		{
			this._currentActionDef = value;
		}
	}

	public bool isLocal
	{
		get
		{
			// Locality is decided purely by runtime type, with no flag involved.
			return this is Avatar_Local;
		}
	}

	public override void MAwake()
	{
		// Touches the getter at wake so the UI exists early. If no HUD exists yet, it stays null
		// and is created on a later access.
		if (this.usesActorUI)
		{
			this._actorUI = this.actorUI;
		}
	}

	public override void MOnDestroy()
	{
		// Unregisters so that info no longer refers to this actor, and destroys the pet along with
		// its owner.
		if (this.info != null)
		{
			this.info.UnregisterActor(this);
		}
		if (this.activePet != null)
		{
			this.DestroyActivePet();
		}
	}

	public virtual void PlayerAction(AvatarActionDef inAction)
	{
		this.ShowAction(inAction);
	}

	/// <summary>
	/// Any pending action is stopped first, so only the latest requested action plays once
	/// navigation finishes.
	/// </summary>
	public void ShowAction(AvatarActionDef inAction)
	{
		if (this._waitForNavigationQueueAndShowActionRoutine != null)
		{
			base.StopCoroutine(_waitForNavigationQueueAndShowActionRoutine);
			_waitForNavigationQueueAndShowActionRoutine = null;
		}
		this._waitForNavigationQueueAndShowActionRoutine = base.StartCoroutine(WaitForNavigationQueueAndShowAction(inAction));
	}

	private IEnumerator WaitForNavigationQueueAndShowAction(AvatarActionDef inAction)
	{

		// Remote actors wait until their queued path is walked, because PlayerAnimation calls
		// NavigateStop and would otherwise cut the path short. The local actor plays at once.
		if (!this.isLocal)
		{
			while (this.Mover.HasNavigationQueue())
			{
				yield return null;
			}
		}

		// Reports the action's animation name as an analytics event, using a fixed analytics def
		// id, when an analytics manager exists.
		if (SingletonManagerBase<AnalyticsManager>.instance != null)
		{
			AnalyticsDef analyticsDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17468");
			SingletonManagerBase<AnalyticsManager>.instance.AJEvent(analyticsDef, inAction.animationName);
		}
		// Recorded before any substitution below, so CurrentActionDef keeps the requested action
		// even when a dance accessory swaps the animation.
		this.CurrentActionDef = inAction;

		// For this one action id, a Dance-type accessory set replaces the action with another one.
		// Its specialPropertyRef is split on '&' and the second part is taken as an action def id,
		// so "a&42" would play def 42. The ref must contain an '&' or indexing [1] throws.
		if (inAction.defID == "1858" && this.Mesh.ActiveAccessorySetDef != null && this.Mesh.ActiveAccessorySetDef.specialPropertyType == SpecialPropertyType.Dance)
		{
			// Music starts only for the local actor and only when the track id is not "-1".
			if (this.Mesh.ActiveAccessorySetDef.musicTrackID != "-1" && this.isLocal)
			{
				this._resetMusicOnFinishAction = true;
				SingletonManagerBase<AudioManager>.instance.PlayMusic(this.Mesh.ActiveAccessorySetDef.musicTrackID, null, null);
			}
			string[] specialPropertyParts = this.Mesh.ActiveAccessorySetDef.specialPropertyRef.Split(new char[]
			{
				'&'
			});

			inAction = ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID(specialPropertyParts[1]);
		}
		this.PlayerAnimation(inAction.animationName, false, false);
		if (inAction.rotateTowardCamera)
		{
			// Rotates by the action's rotateDegrees with speed argument 4.
			this._mover.SnapRotationForward(inAction.rotateDegrees, 4f);
		}
	}

	public void DestroyAfterNavigationQueueFinished()
	{
		base.StartCoroutine(WaitForNavigationQueueAndDestroy());
	}

	private IEnumerator WaitForNavigationQueueAndDestroy()
	{
		if (!this.isLocal)
		{
			// Like actions, remote actors are destroyed only after they finish their queued path;
			// the local actor is destroyed at once.
			while (this.Mover.HasNavigationQueue())
			{
				yield return null;
			}
		}
		UnityEngine.Object.Destroy(base.gameObject);
		yield break;
	}

	public virtual void Chat(string inChatString, ChatSeverity inSeverity)
	{
		this.ShowChat(inChatString, inSeverity);
	}

	public void ShowChat(string inChatString, ChatSeverity inSeverity)
	{
		// Always shows a plain Bubble with the UI's settings-based username. The severity argument
		// is not passed on.
		this.actorUI.ShowChatBubble(inChatString, this.actorUI.SettingsBasedUsername, global::UI_Actor.ChatBubbleType.Bubble, false);
	}

	public virtual void ShowHostPVP(MiniGameDef inDef)
	{
		// The null check covers actors whose usesActorUI is false and the case where no HUD
		// exists.
		if (this.actorUI != null)
		{
			this.actorUI.ShowHostPVPBubble(inDef);
		}
	}

	public virtual void HideHostPVP()
	{
		if (this.actorUI != null)
		{
			this.actorUI.HideHostPVPBubble();
		}
	}

	public virtual void Emote(AvatarEmoteDef inEmote, int inOptionalData = 0)
	{
		this.ShowEmote(inEmote, inOptionalData);
	}

	public void ShowEmote(AvatarEmoteDef inEmote, int inOptionalData = 0)
	{
		if (this.actorUI != null)
		{
			this.actorUI.ShowEmote(inEmote, inOptionalData);
		}
	}

	public void HideEmote()
	{
		if (this.actorUI != null)
		{
			this.actorUI.HideEmoteBubble();
		}
	}

	public void HidePersistentEmote()
	{
		if (this.actorUI != null)
		{
			this.actorUI.HidePersistentEmote();
		}
	}

	public void PlayerAnimation(string inAnimationName, bool inOneShot = false, bool inAllowRepeat = false)
	{
		// Stops navigation before playing, so that starting any animation ends walking.
		if (this._mover != null)
		{
			this._mover.NavigateStop();
		}
		this.Mesh.PlayAnim(inAnimationName, inOneShot, inAllowRepeat);
	}

	public virtual void Slide(string inSlideID)
	{
		// Rejects a second slide while the mover is already in Slide state or a slide item is
		// still active.
		if (this.Mover.State == ActorMoverState.Slide || this._currentSlideItem != null)
		{
			return;
		}

		Dbg.Log(base.gameObject.name + " starting slide " + inSlideID);
		LevelSlideManager instance = LevelSlideManager.instance;
		if (instance == null)
		{
			Dbg.LogError("Missing slide manager " + inSlideID);
			return;
		}
		// The item returned for the id is dereferenced right away, so an unknown slide id must not
		// come back as null.
		this._currentSlideItem = instance.GetSlideItemWithID(inSlideID);
		GameObject mainAnimationObj = this._currentSlideItem.mainAnimationObj;

		if (mainAnimationObj == null)
		{
			Dbg.LogError("Missing slide object " + inSlideID);
			return;
		}
		// Slide sound plays for the local actor only, and only when the sound id is neither empty
		// nor "-1".
		if (this.isLocal && this._currentSlideItem.soundID != "-1" && !string.IsNullOrEmpty(this._currentSlideItem.soundID))
		{
			AudioManager audioManager = SingletonManagerBase<AudioManager>.instance;
			string soundID = this._currentSlideItem.soundID;
			Vector3 position = base.gameObject.transform.position;
			audioManager.PlaySound(soundID, position, null, 0f, true, null, null, true);
		}
		// A fresh copy of the slide animation is spawned at the world origin for each slide. Any
		// refill object left from an earlier slide is destroyed.
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(mainAnimationObj, SharedUtils.Zero, SharedUtils.Identity);
		if (this._currentSlideItem.instantiatedRefillObj != null)
		{
			UnityEngine.Object.Destroy(this._currentSlideItem.instantiatedRefillObj);
		}
			
		// Copies the prefab name so the instance does not carry Unity's "(Clone)" suffix.
		gameObject.name = mainAnimationObj.name;
		// The prefab must have a child named "attach"; without it the slide aborts. By then
		// _currentSlideItem is already set and the spawned copy is left in place.
		Transform transform = gameObject.transform.FindChildByName("attach");
		if (transform == null)
		{
			Dbg.LogError("Unable to find attach node on slide " + gameObject.name);
			return;
		}
		Transform cameraSlideAttach = null;
		if (this.isLocal)
		{
			cameraSlideAttach = gameObject.transform.FindChildByName("cameraattach");
			if (cameraSlideAttach != null)
			{
				Dbg.LogError("Found Camera attach node on slide " + gameObject.name);
			}
		}
		Animation animation = gameObject.GetComponent<Animation>();
		if (animation == null)
		{
			Dbg.LogError("Unable to find animation on slide " + gameObject.name);
			return;
		}
		// Automatic playback is turned off, and the Animation is handed to the mover's
		// ParentToAnimatedTransform.
		animation.playAutomatically = false;
		this.Mover.State = ActorMoverState.Slide;
		if (this._currentSlideItem.disableCameraCollision)
		{
			// The camera switches to a no-collision mode for slides that ask for it; the trigger
			// or the end of the slide restores TargetLocalPlayer.
			PlayerCamera.instance.Mode = PlayerCameraMode.TargetLocalPlayerNoCollide;
		}
		// Runs on the GCR object rather than on this actor, so the coroutine does not depend on
		// this component's own coroutine host.
		GCR.instance.StartCoroutine(this.WalkToSlideAndAttachAndFinish(inSlideID, gameObject, transform, animation, cameraSlideAttach));
	}

	private void OnTriggerEnter(Collider inCollider)
	{
		if (this._currentSlideItem == null)
		{
			return;
		}
		// Only the item's kick-off trigger object counts; other colliders entering during a slide
		// are ignored.
		if (this._currentSlideItem.kickOffTrigger != null && inCollider.gameObject == this._currentSlideItem.kickOffTrigger)
		{
			if (this.isLocal && this._currentSlideItem.kickOffSoundID != "-1" && !string.IsNullOrEmpty(this._currentSlideItem.kickOffSoundID))
			{
                AudioManager audioManager = SingletonManagerBase<AudioManager>.instance;
                string soundID = this._currentSlideItem.kickOffSoundID;
				Vector3 position = base.gameObject.transform.position;
				audioManager.PlaySound(soundID, position, null, 0f, true, null, null, true);
			}
			this._slideKickOff = true;
			if (this._currentSlideItem.disableCameraCollision)
			{
				PlayerCamera.instance.Mode = PlayerCameraMode.TargetLocalPlayer;
			}
			// Clearing the item here makes later trigger entries no-ops and lets the coroutine
			// know the detach already happened.
			this._currentSlideItem = null;
			this.DetachFromAnimatedTransform();
			if (this == Avatar_Local.instance)
			{
				// Picks a landing point 0.5 to 2.5 units ahead, up to 0.5 units to either side,
				// and 2 units up. It is then projected onto the navmesh within 5 units on area
				// mask 1 and raised by 0.1. For example, 1.5 ahead and -0.2 sideways gives a point
				// 1.5 forward, 0.2 left and 2 above. The actor walks there only if sampling
				// succeeds.
				float getRandomRange = UnityEngine.Random.Range(0.5f, 2.5f);
				float getRandomXRange = UnityEngine.Random.Range(-0.5f, 0.5f);
				Vector3 randPoint = base.transform.position + base.transform.forward * getRandomRange + base.transform.right * getRandomXRange + Vector3.up * 2f;
				NavMeshHit navMeshHit;
				bool validPath = NavMesh.SamplePosition(randPoint, out navMeshHit, 5f, 1);
				if (validPath)
				{
					randPoint = navMeshHit.position + Vector3.up * 0.1f;
					this.NavigateToPos(randPoint, null);
				}
			}
			this.Mover.State = ActorMoverState.MoveInWorld;
		}
	}

	private IEnumerator WalkToSlideAndAttachAndFinish(string inSlideID, GameObject inSlideObject, Transform inAttachTransform, Animation inAnimation, Transform inCameraAttachTransform = null)
	{
		// Reads _currentSlideItem before any yield; the trigger may clear it later in the slide.
		PlayerAnimation(_currentSlideItem.animationName);

		LevelSlideItem spinnerSlideItem = null;
		// A spinner item is flagged active for as long as the slide animation plays.
		if (_currentSlideItem.spinner != null) {
			spinnerSlideItem = _currentSlideItem;

			spinnerSlideItem.spinnerActive = true;
		}

		// Waits until the mover has finished its ParentToAnimatedTransform coroutine on the attach
		// node.
		yield return GCR.instance.StartCoroutine(Mover.ParentToAnimatedTransform(inAttachTransform, inAnimation, inCameraAttachTransform, null));

		// The refill object is spawned only once per item, and only if none exists yet; the next
		// Slide on any item destroys the stored one.
		if (spinnerSlideItem != null && spinnerSlideItem.refillAnimationObj != null && spinnerSlideItem.instantiatedRefillObj == null) {
			spinnerSlideItem.instantiatedRefillObj = UnityEngine.Object.Instantiate<GameObject>(spinnerSlideItem.refillAnimationObj);
		}

		if (this == Avatar_Local.instance)
		{
			// Only the local avatar reports the slide id to the server.
			UserCommXtHandler.SendAvatarSlide(inSlideID);
		}

		while (inAnimation.isPlaying)
		{
			yield return null;
		}

		if (spinnerSlideItem != null) {
			spinnerSlideItem.spinnerActive = false;
		}

		// After a kick-off, the trigger has already restored the camera, detached the actor,
		// navigated and set the state, so this path only cleans up.
		if (this._slideKickOff)
		{
			this._slideKickOff = false;
			this._currentSlideItem = null;
			UnityEngine.Object.Destroy(inSlideObject);
			yield break;
		}

		PlayerCamera.instance.Mode = PlayerCameraMode.TargetLocalPlayer;
		DetachFromAnimatedTransform();
		this._currentSlideItem = null;
		UnityEngine.Object.Destroy(inSlideObject);
		// Waits one frame after the Destroy request, which Unity carries out at the end of the
		// frame, before choosing a landing point.
		yield return null;
		// Same random landing-point sampling as the kick-off path in OnTriggerEnter.
		if (this == Avatar_Local.instance)
		{
			float getRandomRange = UnityEngine.Random.Range(0.5f, 2.5f);
			float getRandomXRange = UnityEngine.Random.Range(-0.5f, 0.5f);
			Vector3 randPoint = base.transform.position + base.transform.forward * getRandomRange + base.transform.right * getRandomXRange + Vector3.up * 2f;
			NavMeshHit navMeshHit;
			bool validPath = NavMesh.SamplePosition(randPoint, out navMeshHit, 5f, 1);
			if (validPath)
			{
				randPoint = navMeshHit.position + Vector3.up * 0.1f;
				this.NavigateToPos(randPoint, null);
			}
		}
		this.Mover.State = ActorMoverState.MoveInWorld;
		yield break;
	}

	public virtual void DetachFromAnimatedTransform()
	{
		_mover.DetachFromAnimatedTransform();
	}

	public virtual void NavigateToPos(Vector3 inPos, float? inRotation = null)
	{
		this._mover.NavigateToPos(inPos, inRotation);
	}

	public virtual void Navigate(Vector3[] inPosQueue)
	{
		this._mover.QueuedNavigateToPos(inPosQueue, null, false);
	}

	public virtual void SetRotationFromServer(float inRotation)
	{
		this.Mover.SnapRotationFromServer(inRotation, null);
	}

	public override void MUpdate()
	{
		// Idle blending runs only while the mesh is in a movement state and has finished building.
		if (!this.Mesh.IsMovementState || !this.Mesh.finishedBuilding)
		{
			return;
		}
		this._idleTimer += UnityEngine.Time.deltaTime;
		if (this._idleTimer >= 2f)
		{
			this._idleTimer = 0f;
			// Weighted pool of 15 entries. Each entry times 0.25 gives a target of 0 (5/15), 0.25
			// (4/15), or 0.5, 0.75 or 1 (2/15 each).
			int[] weightedIdleTypes =
			{
				0,0,0,0,0,1,1,1,1,2,2,3,3,4,4
			};
			this._destIdleType = (float)weightedIdleTypes[UnityEngine.Random.Range(0, weightedIdleTypes.Length)] * 0.25f;
		}
		// Moves toward the target at 0.75 per second and clamps so it never overshoots. Going from
		// 0 to 0.5 takes about 0.67 seconds. The animator float is written only while the value is
		// changing.
		if (this._currentIdleType < this._destIdleType)
		{
			this._currentIdleType += 0.75f * UnityEngine.Time.deltaTime;
			if (this._currentIdleType > this._destIdleType)
			{
				this._currentIdleType = this._destIdleType;
			}
			this.Mesh.SetAnimationFloat("IdleType", this._currentIdleType);
		}
		else if (this._currentIdleType > this._destIdleType)
		{
			this._currentIdleType -= 0.75f * UnityEngine.Time.deltaTime;
			if (this._currentIdleType < this._destIdleType)
			{
				this._currentIdleType = this._destIdleType;
			}
			this.Mesh.SetAnimationFloat("IdleType", this._currentIdleType);
		}
	}

	public void SetRandomLook()
	{
		// Fills all four colour slots, the eye texture and the pattern texture at random. It then
		// starts the texture loads without waiting, with the pattern at Low quality.
		this.Mesh.SetBodyColor(0, ChartDataObject<ColorDef, ColorChartData>.GetRandomDef());
		this.Mesh.SetBodyColor(1, ChartDataObject<ColorDef, ColorChartData>.GetRandomDef());
		this.Mesh.SetBodyColor(2, ChartDataObject<ColorDef, ColorChartData>.GetRandomDef());
		this.Mesh.SetBodyColor(3, ChartDataObject<ColorDef, ColorChartData>.GetRandomDef());
		this.Mesh.SetEyeTexture(ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.GetRandomDef().bundleID);
		this.Mesh.SetBodyPatternTexture(ChartDataObject<AvatarPatternDef, AvatarPatternChartData>.GetRandomDef().bundleID);
		GCR.instance.StartCoroutine(this.Mesh.LoadAndApplyEyeTexture());
		GCR.instance.StartCoroutine(this.Mesh.LoadAndApplyBodyPatternTexture(QualityLevel.Low));
	}

	public virtual void UpdateColorsFromInfo()
	{
		ColorDef body1Color = ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(this.info.colorBody1DefID);
		ColorDef body2Color = ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(this.info.colorBody2DefID);
		ColorDef eyeColor = ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(this.info.colorEyeDefID);
		ColorDef patternColor = ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(this.info.colorPatternDefID);
		// Slot order is body1, body2, pattern, eye, which differs from the order the defs are
		// fetched above.
		this.Mesh.SetBodyColor(0, body1Color);
		this.Mesh.SetBodyColor(1, body2Color);
		this.Mesh.SetBodyColor(2, patternColor);
		this.Mesh.SetBodyColor(3, eyeColor);
	}

	public virtual void UpdateEyesFromInfo()
	{
		AvatarEyeDef avatarEyeDef = ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.GetDefWithDefID(this.info.eyeDefID);
		if (avatarEyeDef == null)
		{
			// Falls back to a fixed default eye def id when the info's id has no def.
			avatarEyeDef = ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.GetDefWithDefID("2956");
		}
		this.Mesh.SetEyeTexture(avatarEyeDef.bundleID);
		this.Mesh.SetEyeLash(this.info.hasEyelashes);
		// Texture loading runs on GCR and is not awaited; the method returns before the eyes
		// change.
		GCR.instance.StartCoroutine(this.Mesh.LoadAndApplyEyeTexture());
	}

	public virtual void UpdatePatternFromInfo()
	{
		AvatarPatternDef avatarPatternDef = ChartDataObject<AvatarPatternDef, AvatarPatternChartData>.GetDefWithDefID(this.info.patternDefID);
		if (avatarPatternDef == null)
		{
			// Falls back to a fixed default pattern def id, as the info coroutine also does.
			avatarPatternDef = ChartDataObject<AvatarPatternDef, AvatarPatternChartData>.GetDefWithDefID("1990");
		}
		this.Mesh.SetBodyPatternTexture(avatarPatternDef.bundleID);
		GCR.instance.StartCoroutine(this.Mesh.LoadAndApplyBodyPatternTexture(QualityLevel.Default));
	}

	public virtual void UpdateAvatarInfo(ActorInfo inInfo, QualityLevel inTextureQuality = QualityLevel.Invalid, QualityLevel inShaderQuality = QualityLevel.Invalid, Action<ActorInfo> callback = null)
	{
		if (this.Mover != null)
		{
			this.Mover.State = ActorMoverState.Switch;
		}

		if (this.Mesh != null)
		{
			this.Mesh.StopAnim();
		}

		// Compared before info is replaced, because the old invId is needed. Switching from item A
		// to item B plays the effect, and re-sending the same item does not, unless usesSpawnFX
		// forces it.
		bool playSwitchFx = this.info != null && inInfo != null && this.info.invId != inInfo.invId;
		if (this.info != null)
		{
			this.info.UnregisterActor(this);
		}

		if (this.usesSpawnFX)
		{
			playSwitchFx = true;
		}
		this.info = inInfo;
		// With null info, or info without data, it logs and returns before the coroutine, so no
		// rebuild, Init or callback happens.
		if (this.info == null)
		{
			Dbg.LogError("UpdateAvatarInfo called with null info");
			return;
		}
		if (!this.info.HasData)
		{
			Dbg.LogWarning("UpdateAvatarInfo: no data");
			return;
		}
		GCR.instance.StartCoroutine(this.UpdateAvatarInfoCoroutine(inTextureQuality, inShaderQuality, playSwitchFx, callback));
	}

	/// <summary>
	/// Runs on GCR, started by UpdateAvatarInfo after info has been assigned and checked.
	/// </summary>
	protected IEnumerator UpdateAvatarInfoCoroutine(QualityLevel inTextureQuality = QualityLevel.Invalid, QualityLevel inShaderQuality = QualityLevel.Invalid, bool inSwitch = false, Action<ActorInfo> callback = null)
	{
		if (info == null)
		{
			Dbg.LogError("info is NULL");
		}
		info.RegisterActor(this);

		// Invalid qualities default to Low textures and the platform's shader quality.
		if (inTextureQuality == QualityLevel.Invalid)
		{
			inTextureQuality = QualityLevel.Low;
		}
		if (inShaderQuality == QualityLevel.Invalid)
		{
			inShaderQuality = PlatformManager.Quality;
		}
		FENSANOR.NGUI.UIWindow inputBlockerWindow = WindowManager.GetWindow("UI_Window_InputBlocker");
		// Blocks input only for a local switch, and opens the blocker only if it is not already
		// open or opening.
		if (this.isLocal && inSwitch && inputBlockerWindow != null && !inputBlockerWindow.IsOpen && !inputBlockerWindow.IsOpening)
		{
			inputBlockerWindow.Open(true);
		}
		if (inSwitch && this.fxSwitchPrefab != null)
		{
			yield return StartCoroutine(this.StartSwitchFX());
		}
		AvatarDef adef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(this.info.defID);
		if (adef == null)
		{
			Dbg.LogError("Error: could not find AvatarDef for defID=" + this.info.defID);
			// When no AvatarDef is found, the effect is finished, movement restored and the
			// blocker closed before exiting, so the actor is not left shrunk or frozen.
			if (inSwitch && this.fxSwitchPrefab != null)
			{
				yield return StartCoroutine(this.WaitForSwitchFX());
			}
			if (this.Mover != null)
			{
				this.Mover.State = ActorMoverState.MoveInWorld;
			}
			if (this.isLocal && inSwitch && inputBlockerWindow != null)
			{
				inputBlockerWindow.Close(true, false);
			}
			yield break;
		}
		ActorCheck_Log();
		// The full rebuild happens only when the mesh holds a different AvatarDef instance
		// (compared by reference). For the same def, only the eye and pattern textures are
		// reloaded.
		bool fullLoad = !ReferenceEquals(Mesh.avatarDef, adef);
		Mesh.animatorBundleIDDefID = animatorBundleIDDefID;

		AvatarPatternDef patternDef = ChartDataObject<AvatarPatternDef, AvatarPatternChartData>.GetDefWithDefID(this.info.patternDefID);
		if (patternDef == null)
		{
			patternDef = ChartDataObject<AvatarPatternDef, AvatarPatternChartData>.GetDefWithDefID("1990");
		}
		this.Mesh.SetBodyPatternTexture(patternDef.bundleID);
		AvatarEyeDef eyeDef = ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.GetDefWithDefID(this.info.eyeDefID);
		if (eyeDef == null)
		{
			eyeDef = ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.GetDefWithDefID("2956");
		}
		this.Mesh.SetEyeTexture(eyeDef.bundleID);
		this.Mesh.SetEyeLash(this.info.hasEyelashes);
		if (fullLoad)
		{
			this.Mesh.SetAvatarDef(adef.defID);
			this.Mesh.ClearAll();
			SetLoadingSpiralActive(true);
			yield return GCR.instance.StartCoroutine(this.Mesh.BuildActor(this.isLocal, inTextureQuality, inShaderQuality));
			// Unity's bool conversion is false if the actor was destroyed during the build. In
			// that case the spiral is destroyed directly instead of toggled.
			if (this)
			{
				this.SetLoadingSpiralActive(false);
			}
			else if (this._actorUILoadingSpiral != null)
			{
				Destroy(this._actorUILoadingSpiral.gameObject);
			}
		}
		else
		{
			ActorCheck_Log();
			yield return GCR.instance.StartCoroutine(this.Mesh.LoadAndApplyEyeTexture());
			ActorCheck_Log();
			yield return GCR.instance.StartCoroutine(this.Mesh.LoadAndApplyBodyPatternTexture(inTextureQuality));
		}
		// Colours and accessories are applied after the mesh is built or retextured.
		this.UpdateColorsFromInfo();
		yield return GCR.instance.StartCoroutine(this.UpdateAccessoriesFromInfoCoroutine());

		// Pets apply only to avatar infos. Any existing pet is destroyed, and a new one is created
		// only if usesPets is set and a current pet exists.
		if (this.avatarInfo != null)
		{
			if (this.activePet != null)
			{
				DestroyActivePet();
			}
			if (this.usesPets && this.avatarInfo.CurrentPetInfo != null)
			{
				yield return GCR.instance.StartCoroutine(this.UpdatePetFromInfoCoroutine());
			}
		}

		if (this.Mesh != null)
		{
			this.Mesh.SetQuality(inShaderQuality, true, true, true);
		}
		this._avatarIcon = null;
		ImageDef imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(adef.iconDefID);
		if (imageDef == null)
		{
			Dbg.LogError("Avatar Icon not setup for " + this.Mesh.avatarDef.defName + " id: " + adef.iconDefID);
		}
		else
		{
			// Loads the icon texture from its bundle; the callback stores it.
			yield return GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<Texture2D>(imageDef.bundleID, delegate(Texture2D imageAsset)
            {
                this._avatarIcon = imageAsset;
            }, null, QualityLevel.Default, false, false, false));
		}
		if (this._avatarIcon == null)
		{
			Dbg.LogError("Avatar Icon not setup for " + this.Mesh.avatarDef.defName);
		}
		// Persistent and active emotes and the PvP host bubble are restored only outside minigame
		// levels, and only for local or network avatars.
		bool isMinigame = SingletonManagerBase<LevelManager>.instance.currentLevelDef.levelType == ELevelType.MINIGAME;
		if (!isMinigame)
		{
			if ((this is Avatar_Local || this is Avatar_Network))
			{
				if (this.info.persistentEmote != null)
				{
					this.ShowEmote(this.info.persistentEmote, this.info.persistentEmoteData);
				}
				if (this.info.activeEmote != null)
				{
					this.ShowEmote(this.info.activeEmote, 0);
				}
				if (this.info.hostPvpDef != null)
				{
					this.ShowHostPVP(this.info.hostPvpDef);
				}
			}
		}
		// Grows the mesh back and fades the additive light after the switch effect's particles
		// have run.
		if (inSwitch && this.fxSwitchPrefab != null)
		{
			yield return StartCoroutine(this.WaitForSwitchFX());
		}
		if (this.Mover != null)
		{
			this.Mover.State = ActorMoverState.MoveInWorld;
		}

		if (this.isLocal && inSwitch && inputBlockerWindow != null)
		{
			inputBlockerWindow.Close(true, false);
		}
		
			// Init is the subclass hook, called after every step above; the callback then receives
			// the new info.
			this.Init();
		

		if (callback != null) {
			callback(info);
		}
		
		yield break;
	}

	private void ActorCheck_Log()
	{
		if (Mesh == null)
		{
			Dbg.LogError("Error: Actor is NULL!");
		}
	}

	protected virtual void Init()
	{
	}

	public virtual void UpdateAccessoriesFromInfo()
	{
		// Skips the refresh while the mesh is still building; the build path attaches accessories
		// itself.
		if (this.Mesh.finishedBuilding)
		{
			GCR.instance.StartCoroutine(this.UpdateAccessoriesFromInfoCoroutine());
		}
	}

	public IEnumerator StartSwitchFX()
	{
		if (this.fxSwitchPrefab == null)
		{
			yield break;
		}
		if (this.isLocal)
		{
			// The switch sound, chosen by a fixed sound id, plays only for the local actor.
			SingletonManagerBase<AudioManager>.instance.PlaySound("19640", default(Vector3), null, 0f, true);
		}
		GameObject fxSwitchObj = (GameObject)UnityEngine.Object.Instantiate(this.fxSwitchPrefab, this.Mesh.offsetBase.position, Quaternion.identity);
		this._fxSwitchParticleObject = fxSwitchObj.GetComponent<ParticleSystem>();
		fxSwitchObj.transform.parent = this.Mesh.transform;
		// The effect object is destroyed after its particle duration, which nulls the field that
		// WaitForSwitchFX polls.
		UnityEngine.Object.Destroy(this._fxSwitchParticleObject.gameObject, this._fxSwitchParticleObject.duration);
		yield return new WaitForSeconds(0.3f);
		// After a 0.3 second delay, for 0.5 seconds: the scale lerps from its current value toward
		// 0.01, ending exactly at 0.01 when t reaches 1. The additive light reaches white within
		// 0.2 seconds, since Color.Lerp clamps t.
		for (float sTimer = 0f; sTimer <= 0.5f; sTimer += UnityEngine.Time.deltaTime)
		{
			this.Mesh.offsetBase.localScale = Vector3.Lerp(this.Mesh.offsetBase.localScale, Vector3.one * 0.01f, sTimer / 0.5f);
			this.Mesh.SetAdditiveLightColor(Color.Lerp(Color.black, Color.white, sTimer / 0.2f));
			yield return null;
		}
		yield break;
	}

	public IEnumerator WaitForSwitchFX()
	{
		// Waits until the particle object is gone or its time exceeds 2.8 seconds.
		while (this._fxSwitchParticleObject != null && this._fxSwitchParticleObject.time <= 2.8f)
		{
			yield return null;
		}
		Vector3 destScale = Vector3.one;
		// Over 1 second, the scale returns to one within the first 0.5 seconds and the additive
		// light fades from white back to black.
		for (float sTimer = 0f; sTimer <= 1f; sTimer += UnityEngine.Time.deltaTime)
		{
			this.Mesh.offsetBase.localScale = Vector3.Lerp(this.Mesh.offsetBase.localScale, destScale, Mathf.Clamp01(sTimer / 0.5f));
			this.Mesh.SetAdditiveLightColor(Color.Lerp(Color.white, Color.black, sTimer / 1f));
			yield return null;
		}
		yield break;
	}

	public void ClearAllAccessories()
	{
		this.Mesh.ClearAccessories(ActorMeshAccessoryAttachPoint.All);
	}

	/// <summary>
	/// Returns whether a pet existed and was destroyed.
	/// </summary>
	public bool DestroyActivePet()
	{
		if (this.activePet != null) {
			Destroy (activePet.gameObject);
			activePet = null;

			return true;
		}

		return false;
	}

	private IEnumerator UpdatePetFromInfoCoroutine()
	{
		if (this.activePet != null)
		{
			DestroyActivePet();
		}
		AvatarInfo actorInfo = this.info as AvatarInfo;
		if (actorInfo == null)
		{
			Dbg.LogError("Null avatar info");
		}
		else
		{
			PetInfo petInfo = actorInfo.CurrentPetInfo;
			if (petInfo == null)
			{
				Dbg.LogError("Null pet info");
			}
			else
			{
				// Creates the pet actor from a fixed def id at the owner's position and waits for
				// it; the callback keeps it only if it is an Actor_Pet.
				yield return GCR.instance.StartCoroutine(AvatarManager.CreateAvatarAndWait("27873", petInfo, base.transform.position, Quaternion.identity, delegate(ActorBase loadedPet)
				{
					this.activePet = loadedPet as Actor_Pet;
				}));
				if (this.activePet == null)
				{
					Dbg.LogError("Failed to create pet");
				}
				else
				{
					this.activePet.OwnerActor = this;

					// Names the pet object like "(Pet of A) B", using both infos' localized names.
					this.activePet.gameObject.name = "(Pet of " + info.LocalizedName + ") " + petInfo.LocalizedName;
				}
			}
		}
		yield break;
	}

	private IEnumerator UpdateAccessoriesFromInfoCoroutine()
	{
		// The flag stays false while accessories are cleared and reattached, and is set true at
		// the end even when the list is null.
		this.Mesh.finishedBuildingAccessories = false;
		this.Mesh.ClearAccessories(ActorMeshAccessoryAttachPoint.All);

		List<AvatarAccessoryInfo> accessories = this.overrideAccessories;
		if (accessories == null)
		{
			accessories = this.info.EquippedAccessories;
		}
		if (accessories != null)
		{
			ActorMeshAttachedAccessory attached = null;
			for (int i = 0; i < accessories.Count; i++)
			{
				// This local shadows the info field inside the loop.
				AvatarAccessoryInfo info = accessories[i];
                AvatarAccessoryDef avAccDef = info.def as AvatarAccessoryDef;
				// Entries whose def is not an AvatarAccessoryDef are skipped. The others attach
				// one at a time, each awaited before the next.
				if (avAccDef != null)
				{
					if (SingletonManagerBase<AvatarManager>.instance.debugVerbose)
					{
						Dbg.Log(" - " + info.def.defName);
					}
					yield return GCR.instance.StartCoroutine(this.Mesh.AttachAccessoryWithInfo(info, delegate(ActorMeshAttachedAccessory inAttached)
					{
						attached = inAttached;
					}, false));

					if (SingletonManagerBase<AvatarManager>.instance.debugVerbose && attached != null && SingletonManagerBase<AvatarManager>.instance.debugVerbose)
					{
						Dbg.Log(attached.def.defName + "    - attached!");
					}
				}
			}

			// Runs once after all attachments, only when there was a list.
			this.Mesh.UpdateAttachedAccessoriesForCurrentMesh();
		}
		this.Mesh.finishedBuildingAccessories = true;
		yield break;
	}

	/// <summary>
	/// Explicit numbers fix each member's serialized integer value, so adding or reordering members
	/// does not change stored data.
	/// </summary>
	[Serializable]
	public enum ActorParentGroup
	{
		Actor = 0,
		Avatar = 15,
		AvatarLocal = 20,
		Pet = 25,
		MiniGame = 30
	}
}
