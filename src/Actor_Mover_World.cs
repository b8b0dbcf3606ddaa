/*
 * Moves one avatar through the world and keeps it on the ground. Taps, drags and network-supplied
 * waypoints become either a waypoint queue (_navQueue) or a decaying drag vector
 * (_navDragMoveVector), and MUpdate consumes one of them each frame. MUpdate also rotates the
 * actor, re-grounds it through RaycastToGround, applies surface and accessory speed changes,
 * manages the shadow and LOD, and drives the "MoveSpeed" animation blend. LateUpdate then turns
 * the head, updates lighting and network state, and stores the pose that the next MUpdate measures
 * velocity against. Setting State to Slide, ParentedToAnimatedTransform or Switch drops any queued
 * path.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ManagedBehaviourManager("AvatarManager")]
public class Actor_Mover_World : ManagedBehaviour
{
	/// <summary>
	/// The maximum speed caps drag speed, tops the queued-nav speed ramp and is the divisor for the
	/// speed percentages. The minimum speed is the floor for both drag and local queued navigation.
	/// </summary>
	private const float _navMaxSpeed = 9.0f;
	private const float _navMinSpeed = 1.0f;
	/// <summary>
	/// Top speed for remote actors whose navType is not Normal, where speed follows the current
	/// segment's length.
	/// </summary>
	private const float _navNetworkTopSpeed = 9.0f;
	/// <summary>
	/// Smoothing time for the yaw SmoothDampAngle calls. It is also the start delay armed when a
	/// queue begins from empty without a forced start.
	/// </summary>
	private const float _navRotateSmoothTime = 0.25f;

	//Shadow Progression
	public GameObject shadowObj;
	/// <summary>
	/// Distance the shadow is translated along its own up axis after it is placed on the ground
	/// point.
	/// </summary>
	public float shadowOffset;
	public GameObject spinArrowsObj;

	private bool _debugTouchShapes = false;
	
	/// <summary>
	/// Set at the end of each MUpdate from that frame's displacement divided by deltaTime, in world
	/// units per second.
	/// </summary>
	public float VelocityMagnitude { get; private set; }
	/// <summary>
	/// Example: 4.5 u/s gives 0.5; any speed at or above 9 gives 1.
	/// </summary>
	public float VelocityMaxSpeedPercent { get { return Mathf.Clamp01(VelocityMagnitude / _navMaxSpeed); } }

	private bool _debugNavigationSpheres = false;

	/// <summary>
	/// Written only through State so that the queue-clearing side effect below cannot be skipped.
	/// </summary>
	private ActorMoverState _state;
	public ActorMoverState State
	{
		get { return _state; }
		set 
		{ 
			_state = value;
			// Entering these states discards waypoints and any pending final rotation, so
			// returning to MoveInWorld later does not resume an old path. Other states keep the
			// queue.
			if(_state == ActorMoverState.Slide || _state == ActorMoverState.ParentedToAnimatedTransform || _state == ActorMoverState.Switch)
			{
				ClearNavigationQueue();
			}
		}
	}

	ActorMesh _actor;
	public ActorMesh Actor { get { return _actor; } }

	/// <summary>
	/// Maps each ground collider name to its lowercase form so the per-frame lookup does not build
	/// a new string. It gains one entry per distinct name seen.
	/// </summary>
	Dictionary<string, string> _currentGroundCollisionNameToLowerDict = new Dictionary<string, string>();
	/// <summary>
	/// Lowercased name of the touch-collision ground under this actor, or empty when there is none.
	/// MUpdate matches it against surface names, and it is passed to foot FX and lighting.
	/// </summary>
	string _currentGroundCollisionName = String.Empty;

	private CharacterController _charController;

	/// <summary>
	/// True while a touch is rotating the avatar in place instead of moving it. The drag handler
	/// sets it; release and NavigateStop clear it.
	/// </summary>
	public bool SpinLock { get { return _spinLock; } } 
	private bool _spinLock;

	/// <summary>
	/// Fetched lazily on first access and cached afterwards.
	/// </summary>
	public CharacterController charController 
	{
		get
		{
			if(_charController == null)
			{
				_charController = GetComponent<CharacterController>();
			}

			return _charController;
		}
	}
	
	private bool _forceWalk;
	/// <summary>
	/// Write-only. When set, MUpdate multiplies ground speed by 0.4, and remote non-Normal
	/// navigation speed by a further 0.5.
	/// </summary>
	public bool ForceWalk
	{
		set { _forceWalk = value; }
	}

	/// <summary>
	/// Set by RaycastToGround for this transform when a climbable den item is the chosen ground.
	/// MUpdate then eases offsetBase up to the ground point.
	/// </summary>
	private bool _isAboveAccessory = false;

	/// <summary>
	/// The local plane exists only for the local avatar (created in MStart). The other three are
	/// debug markers, created only when _debugTouchShapes is on.
	/// </summary>
	GameObject _touchLocalPlane;
	GameObject _touchCube;
	GameObject _touchSphere;
	GameObject _touchCylinder;

	/// <summary>
	/// The camera and avatar positions on the horizontal plane, stored as (x, z). They are compared
	/// each frame so the shadow and LOD distance is recomputed only when one of them moved.
	/// </summary>
	Vector2 _lastCamPos;
	Vector2 _lastAvatarPos;

	List<GameObject> _navDebugSpheres = new List<GameObject>();

	[NonSerialized]
	public bool noTriggerGateUntilTeleport = false;
	[NonSerialized]
	public Transform exitDestination;
	[NonSerialized]
	public ActorMoverNavType navType;

	public bool HasNavigationQueue()
	{
		return _navQueue.Count > 0;
	}

	public void OnLevelLoaded(IMessage inMessage)
	{
		// MoveInWorld is not one of the queue-clearing states, so any existing queue survives a
		// level load. The ground point and normal are refreshed for the new geometry.
		State = ActorMoverState.MoveInWorld;
		RaycastToGround(transform, Vector3.zero, ref _groundPoint, ref _groundNormal);
	}

	public void OnDenModified(IMessage inMessage)
	{
		RaycastToGround(transform, Vector3.zero, ref _groundPoint, ref _groundNormal);
	}

	/// <summary>
	/// The listeners added here are removed one-for-one in MOnDestroy, so the two lists must stay
	/// matched.
	/// </summary>
	public override void MAwake()
	{
		_actor = GetComponent<ActorMesh>();
		MessageDispatcher.AddListener("LevelLoaded", OnLevelLoaded);
		MessageDispatcher.AddListener("OnDenModified", OnDenModified);
	}

	public override void MOnDestroy()
	{
		MessageDispatcher.RemoveListener("LevelLoaded", OnLevelLoaded);
		MessageDispatcher.RemoveListener("OnDenModified", OnDenModified);
	}

	public override void MOnEnable()
	{
		// Reseeds the previous pose so the first frame's velocity and moved-checks do not see a
		// jump from a stale position.
		_lastPosition = transform.position;
		_lastRotation = transform.rotation;

		RaycastToGround(transform, Vector3.zero, ref _groundPoint, ref _groundNormal);

		if(String.IsNullOrEmpty(_actor.currentAnim))
		{
			// Defaults the animation name so the "Movement" comparisons elsewhere have something
			// to match.
			_actor.currentAnim = "Movement";
		}
	}

	public void ExitToPos(Transform inDestination)
	{
		if(inDestination != null)
		{
			exitDestination = inDestination;
			// This runs before the state change on purpose: NavigateToPos returns early once State
			// is WorldExitTransition. With a null destination, only the state changes.
			NavigateToPos(inDestination.position);
		}
		State = ActorMoverState.WorldExitTransition;
	}

	public void Teleport(Vector3 inPoint)
	{
		// WorldEnterTransition does not clear the queue. It still allows QueuedNavigateToPos but
		// blocks tap navigation until something sets MoveInWorld.
		State = ActorMoverState.WorldEnterTransition;
		noTriggerGateUntilTeleport = false;

		transform.position = inPoint;
		RaycastToGround(transform, Vector3.zero, ref _groundPoint, ref _groundNormal);

		// Matching _lastPosition to the new point keeps the jump from being read as velocity.
		// Zeroing _smoothVelocity and offsetBase removes any leftover blend or lift.
		_lastPosition = inPoint;
		_smoothVelocity = 0;
		_actor.offsetBase.localPosition = SharedUtils.Zero;
	}

	public void Teleport(Transform inPoint, Transform inDestination = null)
	{
		State = ActorMoverState.WorldEnterTransition;
		noTriggerGateUntilTeleport = false;

		transform.position = inPoint.position;
		RaycastToGround(transform, Vector3.zero, ref _groundPoint, ref _groundNormal);

		_lastPosition = inPoint.position;
		// Only _lastRotation takes the target rotation; transform.rotation itself is left
		// unchanged.
		_lastRotation = inPoint.rotation;
		_smoothVelocity = 0;
		_actor.offsetBase.localPosition = SharedUtils.Zero;

		if(inDestination != null)
		{
			// Navigation waits for the actor mesh to finish building, because NavigateToPos drives
			// animation calls on the actor.
			StartCoroutine(NavigateAfterFinishedBuilding(inDestination.position));
		}
	}

	private IEnumerator NavigateAfterFinishedBuilding(Vector3 inPosition)
	{
		// Polls once per frame. NavigateToPos then runs in whatever State is current at that
		// moment, which may reject it.
		while(!_actor.finishedBuilding)
		{
			yield return null;
		}
		
		NavigateToPos(inPosition);
	}

	public void OffsetBase(Vector3 inDesiredPoint)
	{
		// Exponential approach toward the target. At 60 fps the factor is about 0.167, so roughly
		// a sixth of the remaining gap closes each frame.
		_actor.offsetBase.position = Vector3.Lerp(_actor.offsetBase.position, inDesiredPoint, Time.deltaTime * 10);
	}
	
	/// <summary>
	/// _navTouching brackets a touch (Begin/Release). _navDragging becomes true once a drag passes
	/// the dead zone. MUpdate consumes _navDragMoveVector only while the queue is empty.
	/// </summary>
	private bool _navTouching = false;
	private bool _navDragging = false;
	private Vector3 _navDragMoveVector = Vector3.zero;

	/// <summary>
	/// Works in viewport space (0..1 across the screen), so every threshold below is a fraction of
	/// screen size. Returns true only when a drag move vector was set.
	/// </summary>
	public bool NavigatePlayerOnWorldDrag(Vector2 inTouchPos)
	{
		if(_navTouching == false)
		{
			return false;
		}

		if(State == ActorMoverState.Slide || State == ActorMoverState.WorldExitTransition)
		{
			return false;
		}

		// Any drag, even one rejected below, cancels the queued path, so dragging always overrides
		// tap navigation.
		ClearNavigationQueue();

		Vector2 screenPos = PlayerCamera.instance.cachedCamera.WorldToViewportPoint(transform.position);
		Vector2 screenTouchPos = PlayerCamera.instance.cachedCamera.ScreenToViewportPoint(inTouchPos);

		Vector2 offset = screenTouchPos - screenPos;
		// Screen right maps to world +X and screen up to world +Z, with no correction for the
		// camera's yaw.
		Vector3 moveVector = new Vector3(offset.x, 0, offset.y);

		// The Vector2s convert to Vector3s with z = 0, so this is the planar viewport distance.
		float dragDistance = Vector3.Distance(screenPos, screenTouchPos);

		// Spin-Lock logic
		if(_navDragging == false)
		{
			// Before a drag starts, if the actor is in a non-Movement animation or already
			// spin-locked, a drag of at most 0.1 viewport (or any drag while locked) only turns
			// the actor in place. The 0.01 minimum keeps a near-zero vector out of LookRotation.
			if(_actor.currentAnim != "Movement" || _spinLock)
			{
				if(dragDistance <= 0.1f || _spinLock)
				{
					if(dragDistance >= 0.01f)
					{
						_snapQuaternion = Quaternion.LookRotation(moveVector, Vector3.up);
						_snapSpeed = null;
						_isSnappingRotation = true;
					}
					
					SetSpinLock(true);

					return false;
				}
			}
		}

		// Dead zone: at most 2% of the screen does not start movement.
		if(dragDistance <= 0.02f)
		{
			return false;
		}
	
		_navDragging = true;
		_isSnappingRotation = false;

		// Breaks out of any non-movement animation so walking can take over.
		if(_actor.IsMovementState == false)
		{
			_actor.StopAnim();
		}

		_actor.SetAnimationSpeed(1);

		// Example: an offset of 0.3 gives speed 6. An offset of 0.03 gives 0.6, which is raised to
		// 1. An offset of 0.5 gives 10, which is capped at 9.
		_navDragMoveVector = moveVector * 20;

		if(_navDragMoveVector.magnitude < _navMinSpeed)
		{
			_navDragMoveVector = _navDragMoveVector.normalized * _navMinSpeed;
		}
		else if(_navDragMoveVector.magnitude > _navMaxSpeed)
		{
			_navDragMoveVector = _navDragMoveVector.normalized * 9;
		}

		return true;
	}

	public bool NavigatePlayerOnWorldTap(Vector2 inTouchPos)
	{
		//This function modifies screen tap coordinates to do one of the following (in order of priority):
		// 1. Detect touches on a TouchCollisionLocal object.
		// 2. Detect touches on the world geometry directly (ignoring TouchCollisionLocal), and moving to that point.
		// 3. Attempting to resolve a point near screen floor, as required.

		if(PlayerCamera.instance != null && PlayerCamera.instance.cachedCamera != null && Avatar_Local.instance != null)
		{
			// This checks the local avatar's mover state, not this instance's State.
			if(Avatar_Local.instance == null || Avatar_Local.instance.Mover.State == ActorMoverState.Slide || Avatar_Local.instance.Mover.State == ActorMoverState.WorldExitTransition)
			{
				return false;
			}

			// A tap cancels any in-place rotation that is in progress.
			_isSnappingRotation = false;

			bool hasWorldQueryPoint = false;
			bool hasLocalQueryPoint = false;

			Vector3 cWorldQueryPoint = Vector3.zero;
			Vector3 cLocalQueryPoint = Vector3.zero;

			_navDragMoveVector = Vector3.zero;

			Ray ray = PlayerCamera.instance.cachedCamera.ScreenPointToRay(inTouchPos);
			RaycastHit hit;
			// Masks from GetLayer with the argument true are used directly as raycast masks. The
			// second raycast hits the thin TouchCollisionLocal plane that MStart attaches under
			// the local avatar.
			int cMask = GetLayer.TouchCollision(true);

			// Get a query point from the world
			if (Physics.Raycast(ray, out hit, float.PositiveInfinity, cMask))
			{
				cWorldQueryPoint = hit.point;
				hasWorldQueryPoint = true;

				if (_debugTouchShapes)
				{
					_touchCube.transform.position = cWorldQueryPoint;
				}
			}

			// Get a query-point from the plane, if we hit it, THIS SHOULD ALWAYS TAKE PRIORITY
			cMask = GetLayer.TouchCollisionLocal(true);
			if (Physics.Raycast(ray, out hit, float.PositiveInfinity, cMask))
			{
				cLocalQueryPoint = hit.point;
	
				if (_debugTouchShapes)
				{
					_touchCylinder.transform.position = cLocalQueryPoint;
				}
				
				hasLocalQueryPoint = true;
			}
			
			// We interacted with deep-seat UI, be sure to query around it
			if (SingletonManagerBase<TouchManager>.instance.CurrentSelectionState == TouchSelectionState.Hovering)
			{
				// While a touchable is hovered, its position replaces both query points and the
				// world point is dropped, so the local branch decides the destination.
				if (SingletonManagerBase<TouchManager>.instance.ActiveTouchable != null)
				{
					hasWorldQueryPoint = false;
					hasLocalQueryPoint = true;
					
					cLocalQueryPoint = SingletonManagerBase<TouchManager>.instance.ActiveTouchable.transform.position;
					cWorldQueryPoint = SingletonManagerBase<TouchManager>.instance.ActiveTouchable.transform.position;
				}
			}

			if(hasWorldQueryPoint || hasLocalQueryPoint)
			{
				// Attempt to resolve a point on the second surface found
				// i.e. if you tap a chair, it will try to resolve a Navmesh at the floor point under the chair,
				// we know that the world cannot be around the base of a chair like a wall, so we can safely use a small sample distance
				
				Nullable<Vector3> resultPoint = null;
				bool hasNavPoint = false;
				NavMeshHit navPoint = new NavMeshHit();
				
				// We took priority of the plane pick, thus do not need to re-calculate it
				bool resolvedWorldNavPoint = false;
				
				// But we might override it with the world pick, so do this if needed
				if (hasWorldQueryPoint)
				{
					// The small sample radius keeps a tap on furniture resolving to navmesh just
					// beneath it.
					float sampleDistance = 2.0f;
					resolvedWorldNavPoint = NavMesh.SamplePosition(cWorldQueryPoint, out navPoint, sampleDistance, NavMesh.AllAreas);
				}
				
				NavMeshPath currentPath = new NavMeshPath();
				float worldPathDistance = 0.0f;
				
				if (resolvedWorldNavPoint)
				{
					// The path must both exist and end within 0.1 of the sampled point; a path
					// that stops short is rejected.
					bool foundPath = NavMesh.CalculatePath(transform.position, navPoint.position, NavMesh.AllAreas, currentPath);
					if (foundPath && IsFullPath(currentPath, navPoint.position))
					{
						hasNavPoint = true;
						cWorldQueryPoint = navPoint.position;
						
						worldPathDistance = GetPathLength(currentPath);
					}
				}
				
				bool hasLocalNavPoint = false;
				NavMeshHit localNavPoint = new NavMeshHit();
				
				bool resolvedLocalNavPoint = false;
				
				if (hasLocalQueryPoint)
				{
					resolvedLocalNavPoint = NavMesh.SamplePosition(cLocalQueryPoint, out localNavPoint, 2.0f, NavMesh.AllAreas);
				}
				
				NavMeshPath currentLocalPath = new NavMeshPath();
				float localPathDistance = 0.0f;
				
				if (resolvedLocalNavPoint)
				{
					bool foundPath = NavMesh.CalculatePath(transform.position, localNavPoint.position, NavMesh.AllAreas, currentLocalPath);
					if (foundPath && IsFullPath(currentLocalPath, localNavPoint.position))
					{
						hasLocalNavPoint = true;
						cLocalQueryPoint = localNavPoint.position;
		
						localPathDistance = GetPathLength(currentLocalPath);
					}
				}
				
				///////////////////
				// PATH VARIATION
				///////////////////
				float localPathAngleChange = 0.0f;
				
				// Skipped while hovering a touchable, so that target keeps zero variation and
				// always passes the 20-degree check below.
				if (SingletonManagerBase<TouchManager>.instance.CurrentSelectionState != TouchSelectionState.Hovering || SingletonManagerBase<TouchManager>.instance.ActiveTouchable == null)
				{
					if (resolvedLocalNavPoint)
					{
						localPathAngleChange = GetNavPathAngleVariation(currentLocalPath);
					}
				}
				
				// World Pick BEATS local pick because we cull the skybox and seats
				if (hasNavPoint && hasWorldQueryPoint && worldPathDistance > 0)
				{
					// The world pick wins whenever it produced a full path of positive length.
					resultPoint = cWorldQueryPoint;
				}
				// World Pick SECOND to prevent local pick cheating the path
				else if (hasLocalNavPoint && localPathDistance > 0 && localPathAngleChange <= 20.0f)
				{
					// The local pick is accepted only if its path bends less than 20 degrees in
					// total, as measured by GetNavPathAngleVariation.
					resultPoint = cLocalQueryPoint;
				}
				else if (hasLocalNavPoint)
				{
					// Attempt to resolve a late standing point because we clamped the first search to +-2.0f
					resolvedLocalNavPoint = NavMesh.SamplePosition(cLocalQueryPoint, out localNavPoint, 10.0f, NavMesh.AllAreas);
					
					currentLocalPath = new NavMeshPath();
					localPathDistance = 0.0f;
					
					if (resolvedLocalNavPoint)
					{
						bool foundPath = NavMesh.CalculatePath(transform.position, localNavPoint.position, NavMesh.AllAreas, currentLocalPath);
						if (foundPath && IsFullPath(currentLocalPath, localNavPoint.position))
						{
							hasLocalNavPoint = true;
							cLocalQueryPoint = localNavPoint.position;
							
							localPathDistance = GetPathLength(currentLocalPath);
						}
					}
					
					// Finally if we have a path somewhere, default to it
					if (hasLocalNavPoint && localPathDistance > 0.0f)
					{
						if (Mathf.Abs(localNavPoint.position.y - cLocalQueryPoint.y) < 0.1f)
						{
							// The wider-radius point is accepted, but the tap is still rejected if
							// that path bends more than 20 degrees.
							resultPoint = localNavPoint.position;
						
							localPathAngleChange = GetNavPathAngleVariation(currentLocalPath);
		
							if (localPathAngleChange > 20.0f)
							{
								return false;
							}
						}
						else
						{
							return false;
						}
					}
				}
				
				if (resultPoint.HasValue == false)
				{
					// Neither pick gave a usable point, so the tap is not consumed.
					return false;
				}
				
				if (_debugTouchShapes)
				{
					_touchSphere.transform.position = resultPoint.Value;
				}
				
				// Stops any camera transition so the camera follows the new movement.
				PlayerCamera.instance.StopTransitioning();
				
				// The destination is applied only for a fully built local avatar in MoveInWorld.
				// In any other case the method still returns true, reporting the tap as handled.
				if (Avatar_Local.instance != null && Avatar_Local.instance.Mesh.finishedBuilding && Avatar_Local.instance.Mover.State == ActorMoverState.MoveInWorld)
				{
					SetNavDestination(resultPoint.Value);
				}
				
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Snap target, optional speed and active flag. A null speed means a Slerp factor of deltaTime
	/// * 10. Applied in MUpdate until the flag is cleared.
	/// </summary>
	Quaternion _snapQuaternion = Quaternion.identity;
	Nullable<float> _snapSpeed;
	private bool _isSnappingRotation;

	private void SetSpinLock(bool inBool)
	{
		// Acts only on a change. Turning the lock on restarts the fade; turning it off lets the
		// running fade switch to fading out.
		if(_spinLock != inBool)
		{
			_spinLock = inBool;

			// Play our turn hint
			if(spinArrowsObj != null && inBool == true)
			{
				spinArrowsObj.SetActive(true);
				// Both calls use the same string name, which is what allows StopCoroutine to find
				// the coroutine started here.
				StopCoroutine("FadeSpinLockArrows");
				StartCoroutine("FadeSpinLockArrows");
			}
		}
	}

	private IEnumerator FadeSpinLockArrows()
	{
		// The starting alpha is read from the first child's shared material. Writing
		// sharedMaterial changes every renderer that shares those materials.
		float cAlpha = spinArrowsObj.transform.GetChild(0).GetComponent<Renderer>().sharedMaterial.GetColor("_Color").a;
		
		while(_spinLock == true)
		{
			// Fades in at 3 per second up to 0.85 while locked; from 0 that takes about 0.28 s.
			// After the lock ends it fades out at 2 per second, about 0.43 s from 0.85, then hides
			// the arrows.
			if(cAlpha < 0.85f)
			{
				cAlpha += 3.0f * Time.deltaTime;
				
				for (int index = 0; index < spinArrowsObj.transform.childCount; index += 1)
				{
					Transform child = spinArrowsObj.transform.GetChild(index);
					child.GetComponent<Renderer>().sharedMaterial.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, Mathf.Clamp(cAlpha, 0.0f, 0.85f)));
				}
			}
			
			yield return null;
		}
		
		while(cAlpha > 0.0f)
		{
			cAlpha -= 2.0f * Time.deltaTime;
			
			for (int index = 0; index < spinArrowsObj.transform.childCount; index += 1)
			{
				Transform child = spinArrowsObj.transform.GetChild(index);
				child.GetComponent<Renderer>().sharedMaterial.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, Mathf.Clamp(cAlpha, 0.0f, 0.85f)));
			}
			
			yield return null;
		}
		
		spinArrowsObj.SetActive(false);
	}
	
	public void BeginNavigationTouch()
	{
		// The drag handler ignores all input until this is called.
		_navTouching = true;
	}

	public void ReleaseNavigationTouch()
	{
		// Ending the touch resets drag-start detection, so the next touch re-evaluates spin-lock
		// from scratch.
		_navTouching = false;
		_navDragging = false;
		SetSpinLock(false);
	}

	public void NavigateStop()
	{
		// Cancels every movement source here: the queue, the drag vector, the rotation snap and
		// spin-lock.
		ClearNavigationQueue();
		_navDragMoveVector = Vector3.zero;
		_isSnappingRotation = false;
		SetSpinLock(false);
	}
	
	/// <summary>
	/// _navQueueMoveVector is the unit direction to the current waypoint; null tells MUpdate to
	/// compute totals for a new queue. _navQueue holds world waypoints consumed from the front.
	/// _navStartTimer delays remote actors' movement.
	/// </summary>
	Nullable<Vector3> _navQueueMoveVector = Vector3.zero;
	List<Vector3> _navQueue = new List<Vector3>();
	float _navCurrentSpeed = 0f;
	float _navStartTimer = 0.01f;

	public void ClearNavigationQueue()
	{
		// Nulling the move vector makes the next non-empty queue recompute its total distance.
		_navQueueMoveVector = null;
		if(_navQueue.Count > 0)
		{
			_navQueue.Clear();
		}
		
		// Also drops the rotation that would have been applied on arrival. The debug spheres are
		// not cleared here.
		_navQueueRotation = null;
	}

	/// <summary>
	/// Yaw in degrees, applied through SnapRotationFromServer once the queue empties.
	/// </summary>
	Nullable<float> _navQueueRotation;

	public void QueuedNavigateToPos(Vector3[] inPositions, Nullable<float> inRotation = null, bool inForceStart = false)
	{
		// Only these three states may queue waypoints; any other state logs an error and ignores
		// the call.
		if(State != ActorMoverState.MoveInWorld && State != ActorMoverState.WorldEnterTransition && State != ActorMoverState.WorldExitTransition)
		{
			Dbg.LogError(gameObject.name + " rejecting QueuedNavigateToPos because of actor state: " + State);
			return;
		}

		if(inForceStart)
		{
			// A forced start replaces the queue. Otherwise waypoints are appended, and starting
			// from empty arms the 0.25 s remote start delay.
			ClearNavigationQueue();
		}
		else if(_navQueue.Count == 0)
		{
			_navStartTimer = _navRotateSmoothTime;
		}

		_navQueue.AddRange(inPositions);

		// The debug markers are rebuilt for the whole queue on each call.
		if(_debugNavigationSpheres)
		{
			foreach(var i in _navDebugSpheres)
			{
				GameObject.Destroy(i);
			}

			_navDebugSpheres.Clear();

			for(int i = 0; i < _navQueue.Count; i++)
			{
				GameObject s = GameObject.CreatePrimitive(PrimitiveType.Sphere);
				s.name = "DebugQueuedNavigationSphere " + i;
				s.transform.position = _navQueue[i];
				s.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
				_navDebugSpheres.Add(s);
			}
		}

		// Overwritten even when appending, so passing null cancels an earlier pending rotation.
		_navQueueRotation = inRotation;
	}

	public void NavigateToPos(Vector3 inPos, Nullable<float> inRotation = null)
	{
		// These states reject navigation outright. SetNavDestination later goes through the state
		// check in QueuedNavigateToPos as well.
		if(State == ActorMoverState.Slide || State == ActorMoverState.WorldExitTransition)
		{
			return;
		}
		
		// Just start going :)
		_isSnappingRotation = false;

		// Leaves any non-movement animation so walking plays at normal speed.
		if(_actor.IsMovementState == false)
		{
			_actor.StopAnim();
		}
		
		_actor.SetAnimationSpeed(1);

		SetNavDestination(inPos, inRotation);
	}

	public IEnumerator ParentToAnimatedTransform(Transform inTransform, Animation inAnimation, Transform inCameraTransform = null, Animation inCameraAnimation = null)
	{
		// Stops all navigation first so the mover does not fight the parent animation. This
		// coroutine does not set State itself.
		NavigateStop();
		_parentedToTransformAnimation = inAnimation;

		_parentedToTransformAnimation.enabled = true;
		// Samples the clip at 0.1 s so the target transform is posed before reparenting. The
		// end-of-frame wait lets that sample take effect.
		_parentedToTransformAnimation[_parentedToTransformAnimation.clip.name].time = 0.1f;
		_parentedToTransformAnimation.Sample();

		yield return new WaitForEndOfFrame();

		Vector3 oldWorldPosition = transform.position;
		Quaternion oldWorldRotation = transform.rotation;
		// Restoring the world pose after reparenting prevents a visible jump; the loop below then
		// eases into the attachment point.
		transform.parent = inTransform;

		transform.position = oldWorldPosition;
		transform.rotation = oldWorldRotation;

		if(inCameraTransform != null)
		{
			PlayerCamera.instance.Mode = PlayerCameraMode.TargetTransformNoCollide;
			PlayerCamera.instance.target = inCameraTransform;
		}

		float lerpElapsed = 0;

		// Each step lerps from the current local pose with a growing factor, so the offset shrinks
		// multiplicatively. At 60 fps the factor passes 0.5 after about 30 frames, and the loop
		// lasts about 1 s.
		while(lerpElapsed <= 1)
		{
			transform.localPosition = Vector3.Lerp(transform.localPosition, SharedUtils.Zero, lerpElapsed);
			transform.localRotation = Quaternion.Slerp(transform.localRotation, SharedUtils.Identity, lerpElapsed);
			yield return null;
			lerpElapsed += Time.deltaTime;
		}

		_parentedToTransformAnimation.Play();
	}

	public void DetachFromAnimatedTransform()
	{
		// Clears the animation reference and reparents under the avatar group. Assigning
		// transform.parent keeps the world position.
		State = ActorMoverState.MoveInWorld;
		_parentedToTransformAnimation = null;
		transform.parent = SingletonManagerBase<AvatarManager>.instance.AvatarGroup;
		_actor.PlayAnim("Movement", false, false);
	}

	private Animation _parentedToTransformAnimation = null;
	/// <summary>
	/// The previous frame's pose, written at the end of LateUpdate. MUpdate measures velocity from
	/// it and LateUpdate uses it for head turn and send checks.
	/// </summary>
	private Vector3 _lastPosition;
	private Quaternion _lastRotation;
	/// <summary>
	/// Current head yaw offset in degrees, eased toward 0 or ±25.
	/// </summary>
	private float _currentHeadY;
	
	private void OnDrawGizmos()
	{
	}
		
	/// <summary>
	/// Updated by RaycastToGround. They keep their last values when a ray hits nothing.
	/// </summary>
	Vector3 _groundNormal;
	Vector3 _groundPoint;
	
	/// <summary>
	/// Casts straight down without limit from 1 unit above the point, or 4 units when a DenManager
	/// exists, against the TouchCollision and DenItemCollision layers. Triggers are ignored. It
	/// keeps the nearest touch-collision hit and the last qualifying den-item hit in array order;
	/// the den item wins if it is higher. The refs stay unchanged if neither is found.
	/// </summary>
	public void RaycastToGround(Transform inTransform, Vector3 inOffset, ref Vector3 refGroundPoint, ref Vector3 refGroundNormal)
	{
		Vector3 rayDirection = Vector3.down;
		int collisionMask = 0;
		// The & 31 keeps the shift count within an int's 32 bits.
		collisionMask |= 1 << (GetLayer.TouchCollision(false) & 31);
		collisionMask |= 1 << (GetLayer.DenItemCollision(false) & 31);

		float distance = float.PositiveInfinity;
		float raycastHeight = 1f;

		if(SingletonManagerBase<DenManager>.instance != null)
		{
		   raycastHeight = 4f;
		}

		RaycastHit[] hits;
		Vector3 position = inTransform.position + inOffset + Vector3.up * raycastHeight;
		// The debug line shows only raycastHeight units of the ray, although the cast itself is
		// infinite.
		Dbg.DrawLine(position, position + (rayDirection * raycastHeight), Color.red);
		hits = Physics.RaycastAll(position, rayDirection, distance, collisionMask);

		int index = 0;
		int lowestTouchCollisionIndex = -1;
		
		float lowestTouchCollisionDistance = 10000000f;
		
		// Despite the name, this is the last qualifying index in hit order; height is compared
		// only at the end.
		int highestDenItemCollisionIndex = -1;

		while(index < hits.Length)
		{
			RaycastHit hit = hits[index];

			DenAccessoryDef denAccessoryDef = null;

			DenItem denItem = hit.collider.gameObject.GetComponent<DenItem>();
			if(denItem != null)
			{
				// The as-cast leaves the definition null for non-accessory items, and those never
				// count as climbable.
				denAccessoryDef = (denItem.denAccessoryInfo.def) as DenAccessoryDef;
			}

			if(hit.collider.isTrigger == false && hit.collider.gameObject.layer == GetLayer.DenItemCollision(false))
			{
				// A collider without its own DenItem is looked up through the manager. With no
				// DenItemManager, any solid den-layer hit becomes a ground candidate.
				if(denItem == null)
				{
					if(SingletonManagerBase<DenItemManager>.instance != null)
					{
						denItem = DenItemManager.FindDenItemFromCollider(hit.collider);
						if(denItem == null)
						{
							Dbg.LogError("DenItem is NULL - This should not happen");
						}
					}
					else
					{
						highestDenItemCollisionIndex = index;
					}
				}

				// Only active, climbable items that DenItemManager allows to be climbed become
				// ground.
				if(denItem != null && denItem.gameObject.activeInHierarchy && denAccessoryDef != null && 
				   denAccessoryDef.canClimb == true && DenItemManager.CanClimbGroundItem(denItem) == true)
				{
					highestDenItemCollisionIndex = index;
				}
			}

			if(hit.collider.isTrigger == false)
			{
				if(hits[index].distance < lowestTouchCollisionDistance && hit.collider.gameObject.layer == GetLayer.TouchCollision(false))
				{
					lowestTouchCollisionDistance = hits[index].distance;
					lowestTouchCollisionIndex = index;
				}
				
				index++;
			}
			else
			{
				index++;
			}
		}

		// Collision-name tracking and the accessory flag change only when grounding this actor,
		// not when another transform is passed in.
		if(inTransform == transform)
		{
			if(lowestTouchCollisionIndex != -1)
			{
				string currentCollisionName = hits[lowestTouchCollisionIndex].collider.gameObject.name;
				
				if(!_currentGroundCollisionNameToLowerDict.ContainsKey(currentCollisionName))
				{
					_currentGroundCollisionNameToLowerDict.Add(currentCollisionName, currentCollisionName.ToLower());
				}
				
				currentCollisionName = _currentGroundCollisionNameToLowerDict[currentCollisionName];
				
				if(_currentGroundCollisionName != currentCollisionName)
				{
					_currentGroundCollisionName = currentCollisionName;
				}
			}
			else
			{
				_currentGroundCollisionName = String.Empty;
			}
		}
		
		if(inTransform == transform)
		{
			_isAboveAccessory = false;
		}

		if(highestDenItemCollisionIndex != -1)
		{
			// Example: floor hit at y = 0 and a climbable rug at y = 0.05. The rug wins and
			// _isAboveAccessory becomes true.
			if(lowestTouchCollisionIndex == -1 || hits[highestDenItemCollisionIndex].point.y > hits[lowestTouchCollisionIndex].point.y)
			{
				refGroundPoint = hits[highestDenItemCollisionIndex].point;
				refGroundNormal = hits[highestDenItemCollisionIndex].normal;

				if(inTransform == transform)
				{
					_isAboveAccessory = true;
				}

				return;
			}
		}

		if(lowestTouchCollisionIndex != -1)
		{
			// Falls back to the nearest touch-collision surface.
			refGroundPoint = hits[lowestTouchCollisionIndex].point;
			refGroundNormal = hits[lowestTouchCollisionIndex].normal;
		}
	}

	float GetPathLength(NavMeshPath path)
	{
		// Fewer than two corners gives zero, which the tap code treats as no usable path.
		if(path.corners.Length < 2)
		{
			return 0f;
		}

		// Example: corners (0,0,0), (3,0,0), (3,0,4) give 3 + 4 = 7.
		Vector3 prevPoint = path.corners[0];
		float sum = 0;
		for(int i = 1; i < path.corners.Length; ++i)
		{
			Vector3 point = path.corners[i];
			sum += Vector3.Distance(prevPoint, point);
			prevPoint = point;
		}
		
		return sum;
	}
	
	// This function fails a nav query if it is partially valid
	public bool IsFullPath(NavMeshPath inPath, Vector3 inTargetPosition)
	{
		// A path counts as full when its last corner is within 0.1 units of the target.
		if(Vector3.Distance(inTargetPosition, inPath.corners[inPath.corners.Length - 1]) <= 0.1f)
		{
			return true;
		}
	
		return false;
	}	
	
	public float GetNavPathLengthToPosition(Vector3 inPosition)
	{
		NavMeshPath path = new NavMeshPath();
		// A mask of -1 includes every navmesh area. Returns -1 when there is no full path.
		bool foundPath = NavMesh.CalculatePath(gameObject.transform.position, inPosition, -1, path);
		
		if( foundPath && Vector3.Distance(inPosition, path.corners[path.corners.Length - 1]) <= 0.1f )
		{
			return GetPathLength(path);
		}
		
		return -1.0f;
	}

	/// <summary>
	/// For each pair of consecutive corners, z is zeroed and the angle between the two position
	/// vectors (measured from the world origin) is taken. The absolute changes between successive
	/// angles are summed. Paths with fewer than three corners return 0.
	/// </summary>
	public float GetNavPathAngleVariation(NavMeshPath inPath)
	{
		float lastAngle = 0.0f;
		float totalAngle = 0.0f;
		
		for(int i = 0; i < inPath.corners.Length - 1; i += 1)
		{
			Vector3 a = inPath.corners[i];
			a.z = 0.0f;
			
			Vector3 b = inPath.corners[i + 1];
			b.z = 0.0f;
			
			float angle = Vector3.Angle(a, b);
			
			if(i != 0)
			{
				totalAngle += Mathf.Abs(angle - lastAngle);
			}
			
			lastAngle = Mathf.Abs(angle);
		}
		
		return totalAngle;
	}

	Vector3 SampleClosestWorldCollisionPoint(Vector3 inPoint)
	{
		// Starts 2 units above the point and drops onto WorldCollision. If nothing is hit, the
		// original point is returned unchanged.
		int mask = GetLayer.WorldCollision(true);
		
		Vector3 returnPoint = inPoint;
		
		Vector3 testPoint = inPoint;
		testPoint.y += 2.0f;
		
		RaycastHit hit;
		bool foundPoint = Physics.Raycast(testPoint, Vector3.down, out hit, float.PositiveInfinity, mask);
		
		if(foundPoint)
		{
			returnPoint = hit.point;
		}
		else if(_debugTouchShapes)
		{
			GameObject s = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			s.transform.position = testPoint;
			Dbg.LogError("No World Collision found at point: " + testPoint + ", path too steep?", s);
		}

		return returnPoint;
	}

	/// <summary>
	/// Builds a navmesh path, resamples it at about 1 unit spacing with each sample snapped to
	/// world collision, then replaces the queue with those points. If no path is found, the current
	/// queue is left as it was.
	/// </summary>
	void SetNavDestination(Vector3 inPosition, Nullable<float> inRotation = null)
	{
		NavMeshPath currentPath = new NavMeshPath();
		
		bool foundPath = NavMesh.CalculatePath(transform.position, inPosition, NavMesh.AllAreas, currentPath);
		
		List<Vector3> points = new List<Vector3>();
		
		if(foundPath == false)
		{
			return;
		}

			const float sampleDistance = 1.0f;
			
			for(int i = 0; i < currentPath.corners.Length; i += 1)
			{
				Vector3 currentCorner = currentPath.corners[i];
				
				// The first segment starts at the actor's own position.
				Vector3 previousCorner = i > 0 ? currentPath.corners[i - 1] : transform.position;
				
				float currentDistance = Vector3.Distance(currentCorner, previousCorner);
				
				// Example: a 3.5-unit segment gives 3 subdivisions, a leftover of 0.5 and an
				// offset of about 0.167, so samples fall at 0, 1.17 and 2.33 from the previous
				// corner. A 0.6-unit segment has none and adds only its corner.
				int numSubDivs = (int)(currentDistance / sampleDistance);
				
				float leftOverDistance = currentDistance - (numSubDivs * sampleDistance);
				
				float distanceOffset = leftOverDistance / numSubDivs;
				
				Vector3 direction = currentCorner - previousCorner;
				
				Vector3 samplePoint;
				
				if(numSubDivs == 0)
				{
					points.Add(SampleClosestWorldCollisionPoint(currentCorner));
				}
				else
				{
					for(int j = 0; j < numSubDivs; j += 1)
					{
						samplePoint = previousCorner + direction.normalized * ((sampleDistance + distanceOffset) * j);
						
						samplePoint = SampleClosestWorldCollisionPoint(samplePoint);
						
						points.Add(samplePoint);
					}
				}
				
				// The final corner is added explicitly, because the subdivision samples stop short
				// of each segment's end.
				if(i == currentPath.corners.Length - 1)
				{
					points.Add(SampleClosestWorldCollisionPoint(currentCorner));
				}
			}
			
			
			// The destination is appended as well. Points within 0.1 of each other are popped
			// together in MUpdate.
			points.Add(SampleClosestWorldCollisionPoint(inPosition));
			
			QueuedNavigateToPos(points.ToArray(), inRotation, true);
	}
	
	public bool IsLocal()
	{
		if(Avatar_Local.instance == null)
		{
			return false;
		}
		// Identifies the local player by mesh identity.
		return (Avatar_Local.instance.Mesh == _actor);
	}

	public void SnapRotationForward(float inDegrees, Nullable<float> inSnapSpeed = null)
	{
		_snapSpeed = inSnapSpeed;

		RaycastToGround(transform, Vector3.zero, ref _groundPoint, ref _groundNormal);

		_isSnappingRotation = true;

		// Example: 30 degrees gives candidate yaws of 150 and -150; the one closer to the current
		// rotation is kept.
		Quaternion currentRotation = Quaternion.Euler(0, 180- inDegrees, 0);
		Quaternion currentRotationNeg = Quaternion.Euler(0, -(180- inDegrees), 0);
		
		if(Quaternion.Angle(transform.rotation, currentRotation) < Quaternion.Angle(transform.rotation, currentRotationNeg))
		{
			_snapQuaternion = currentRotation;
		}
		else
		{
			_snapQuaternion = currentRotationNeg;
		}
	}

	public void SnapRotationFromServer(float inDegrees, Nullable<float> inSnapSpeed = null)
	{
		_snapSpeed = inSnapSpeed;
		_isSnappingRotation = true;
		// An exact yaw, with no nearest-side choice.
		_snapQuaternion = Quaternion.Euler(0, inDegrees, 0);
	}

	/// <summary>
	/// Mirrors whether the previous MUpdate found the actor built and the level loaded; LateUpdate
	/// does nothing until it is true.
	/// </summary>
	private bool _lastActorFinishedBuilding;

	private void LateUpdate()
	{
		if(_lastActorFinishedBuilding == false)
		{
			return;
		}

		if(Avatar_Local.instance == null)
		{
			return;
		}

		if(IsLocal() && _actor.currentAnim == "Movement")
		{
			// Head turn for the local avatar. The per-frame yaw change is clamped to ±3 degrees. A
			// change of 1 degree or more targets a head yaw of 25 toward the turn; otherwise the
			// head eases back to 0.
			Vector3 lastDirection = _lastRotation * Vector3.forward;
			Vector3 currentDirection = transform.rotation * Vector3.forward;
			float lastAngleDeg = Mathf.Atan2(lastDirection.x, lastDirection.z)*Mathf.Rad2Deg;
			float currentAngleDeg = Mathf.Atan2(currentDirection.x, currentDirection.z)*Mathf.Rad2Deg;
			float angleDelta = Mathf.DeltaAngle(lastAngleDeg, currentAngleDeg);
			angleDelta = Mathf.Clamp(angleDelta, -3, 3);
			
			float desiredY = 0;
			float smoothFactor = 10;
			
			if(Mathf.Abs(angleDelta) >= 1)
			{
				smoothFactor = 25f;
				desiredY = 25 * Mathf.Sign(angleDelta);
			}
			
			// Scales smoothing by frame time. At 60 fps this divides by about 1.67, so 10 becomes
			// 6 and 25 becomes 15. The floor of 1 makes very slow frames jump straight to the
			// target.
			smoothFactor /= Time.deltaTime * 100;
			
			smoothFactor = Mathf.Max(1, smoothFactor);
			
			_currentHeadY = _currentHeadY + (desiredY - _currentHeadY) / smoothFactor;
			
			if(_actor.HeadNode)
			{
				_actor.HeadNode.localEulerAngles = new Vector3(_actor.HeadNode.localEulerAngles.x, _currentHeadY, _actor.HeadNode.localEulerAngles.z);
			}
		}

		// The second argument tells the actor whether it moved since the last frame.
		_actor.UpdateLightingAndDirtColors(_currentGroundCollisionName, _lastPosition != transform.position);

		// Only position changes trigger a send here; rotation-only changes are sent during
		// snapping in MUpdate.
		if(IsLocal() && _lastPosition != transform.position)
		{
			Avatar_Local.instance.SendUpdate();
		}

		// Must stay last, so the next MUpdate measures velocity from this frame's final pose.
		_lastPosition = transform.position;
		
		_lastRotation = transform.rotation;
	}

	public override void MStart()
	{
		// QualityPreset is compared by order, so presets ordered above High lose the shadow
		// object.
		if(PlatformManager.Quality > PlatformManager.QualityPreset.High)
		{
			if(shadowObj != null)
			{
				Destroy(shadowObj);
			}
		}

		if(IsLocal())
		{
			//Create a Local plane object that allows us to tap on platform game objects at 0,0,0
			_touchLocalPlane = new GameObject("TouchLocalPlane");
			// A 100 x 100, nearly flat box parented at the avatar's origin, so it moves with the
			// avatar. It gives the tap handler a local raycast target.
			BoxCollider bxCol = _touchLocalPlane.AddComponent<BoxCollider>();
			_touchLocalPlane.transform.parent = transform;
			_touchLocalPlane.transform.localPosition = Vector3.zero;
			_touchLocalPlane.layer = LayerMask.NameToLayer("TouchCollisionLocal");
			_touchLocalPlane.transform.localScale = new Vector3(100, 0.0001f, 100);
		}

		if(_debugTouchShapes)
		{
			// The debug markers persist across scene loads.
			_touchCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
			_touchCube.name = "DebugTouchWorldCollision";
			_touchCube.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
			DontDestroyOnLoad(_touchCube);
			
			_touchCylinder = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
			_touchCylinder.name = "DebugTouchPlanePosition";
			_touchCylinder.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
			DontDestroyOnLoad(_touchCylinder);
			
			_touchSphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			_touchSphere.name = "DebugTouchDestination";
			_touchSphere.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
			DontDestroyOnLoad(_touchSphere);
		}
	}

	private void NavTurnToNextWaypoint()
	{
		if(_navQueue.Count > 0)
		{
			// Sets the direction and segment length from the current position rather than from the
			// previous waypoint.
			_navQueueMoveVector = (_navQueue[0] - transform.position).normalized;
			
			_navCurrentSegmentTotalDist = Vector3.Distance(transform.position, _navQueue[0]);
			_navCurrentSegmentTraveledDist = 0.0f;
		}
	}

	private void NavPopWaypointAndTurnToNext()
	{
		if(_navQueue.Count > 0)
		{
			_navQueue.RemoveAt(0);

			if(_debugNavigationSpheres)
			{
				// Keeps the debug markers in step with the queue front.
				Destroy(_navDebugSpheres[0]);
				_navDebugSpheres.RemoveAt(0);
			}
		}

		NavTurnToNextWaypoint();
	}

	/// <summary>
	/// Total queue length, measured from the first waypoint through the last; it excludes the
	/// distance from the actor. Also tracks distance traveled, plus the same two values for the
	/// current segment.
	/// </summary>
	float _navCurrentTotalDist = 0.0f;
	float _navCurrentTraveledDist = 0.0f;
	float _navCurrentSegmentTotalDist = 0.0f;
	float _navCurrentSegmentTraveledDist = 0.0f;
	/// <summary>
	/// Shared by queued and drag rotation, so switching between them keeps the rotational momentum.
	/// </summary>
	float _navRotateSmoothVelocity;

	/// <summary>
	/// Runs in this order: readiness gates, slide handling, first-ready reseed, grounding, foot FX,
	/// surface modifiers, queue bookkeeping, movement by queue or drag, base offset, rotation snap,
	/// shadow/LOD, then velocity and animation.
	/// </summary>
	public override void MUpdate()
	{
		base.MUpdate();

		if(_actor == null || SingletonManagerBase<LevelManager>.instance == null)
		{
			return;
		}

		if(_actor.finishedBuilding == false || SingletonManagerBase<LevelManager>.instance.levelLoaded == false)
		{
			// Until the actor is built and the level loaded, the shadow is hidden and LateUpdate
			// is idled.
			_lastActorFinishedBuilding = false;
			if(shadowObj != null)
			{
				shadowObj.SetActive(false);
			}
			return;
		}

		if(State == ActorMoverState.Slide)
		{
			// While sliding, this code does no movement or grounding; it only re-centers the base
			// and hides set attachments.
			_isAboveAccessory = false;
			OffsetBase(_actor.transform.position);

			Actor.SetAllSetAttachmentsActive(false);

			return;
		}

		if(_lastActorFinishedBuilding == false)
		{
			if(shadowObj != null)
			{
				shadowObj.SetActive(true);
			}
			_lastActorFinishedBuilding = true;
			// On the first ready frame the previous pose is reseeded so velocity does not spike.
			_lastPosition = transform.position;
			_lastRotation = transform.rotation;
		}

		RaycastToGround(transform, Vector3.zero, ref _groundPoint, ref _groundNormal);

		if(IsLocal())
		{
			_actor.UpdateFootStates();

			// Foot effects play when moving at 0.1 u/s or more, or in a non-Movement animation,
			// while on a named surface.
			if((VelocityMagnitude >= 0.1f || Actor.currentAnim != "Movement") && _currentGroundCollisionName != String.Empty)
			{
				_actor.EnableFootFXForCollisionName(_currentGroundCollisionName);
			}
			else
			{
				_actor.EnableFootFXForCollisionName(String.Empty);
			}
		}


		// _speedPercent from the previous frame is compared against this threshold to choose run.
		float walkAndRunAnimThresholdPercent = 0.6f;
		float groundMoveSpeedMultiplier = 1.0f;
		float maxSpeed = _navMaxSpeed;
		float blendRate = 3.0f;
		
		Nullable<float> animationSpeedMaxOverride = null;

		if(_forceWalk)
		{
			groundMoveSpeedMultiplier *= 0.4f;
		}

		ActorMoverRunType runAnimType = ActorMoverRunType.WalkAndRun;

		// An active accessory set replaces the surface switch entirely, so terrain slowdowns do
		// not apply.
		if(Actor.ActiveAccessorySetDef != null && Actor.ActiveAccessorySetDef.specialPropertyType == SpecialPropertyType.SlowMo)
		{
			groundMoveSpeedMultiplier *= 0.75f;
			runAnimType = ActorMoverRunType.Run;
		}
		else if(Actor.ActiveAccessorySetDef != null && Actor.ActiveAccessorySetDef.specialPropertyType == SpecialPropertyType.Hover)
		{
			if(!Actor.ActiveAccessorySetDef.specialPropertyBool)
			{
				runAnimType = ActorMoverRunType.Walk;

				_actor.SetAnimationFloat("WalkType", Actor.ActiveAccessorySetDef.specialPropertyFloat);

				if(VelocityMagnitude > 0.1f)
				{
					_actor.SetAllSetAttachmentsActive(true);
				}
				else
				{
					_actor.SetAllSetAttachmentsActive(false);
				}
			}
			else
			{
				runAnimType = ActorMoverRunType.WalkAndRun;
				_actor.SetAnimationFloat("RunType", Actor.ActiveAccessorySetDef.specialPropertyFloat);

				// Uses the speed percent from the previous frame.
				if(_speedPercent >= walkAndRunAnimThresholdPercent)
				{
					_actor.SetAllSetAttachmentsActive(true);
				}
				else
				{
					_actor.SetAllSetAttachmentsActive(false);
				}
				blendRate = 1.0f;
			}
		}
		else
		{
			// Names are already lowercased by the cache. Example: ice with ForceWalk gives 0.4 ×
			// 0.8 = 0.32 of normal speed.
			switch(_currentGroundCollisionName)
			{
			case("collision_ice"):
				groundMoveSpeedMultiplier *= 0.8f;
				runAnimType = ActorMoverRunType.Walk;
				_actor.SetAnimationFloat("WalkType", 1.0f);
				_actor.SetAnimationFloat("RunType", 0.0f);
				break;
			case("collision_water"):
			case("collision_mud"):
				groundMoveSpeedMultiplier *= 0.65f;
				_actor.SetAnimationFloat("WalkType", 0.0f);
				_actor.SetAnimationFloat("RunType", 0.0f);
				runAnimType = ActorMoverRunType.Walk;
				break;
			case("collision_cloud"):
				groundMoveSpeedMultiplier *= 0.75f;
				_actor.SetAnimationFloat("WalkType", 0.0f);
				_actor.SetAnimationFloat("RunType", 0.0f);
				runAnimType = ActorMoverRunType.Walk;
				animationSpeedMaxOverride = 0.75f;
				break;
			default:
				_actor.SetAnimationFloat("WalkType", 0.5f);
				_actor.SetAnimationFloat("RunType", 0.0f);
				break;
			}
		}


		if(_navQueue.Count == 0)
		{
			_navQueueMoveVector = null;
			
			// The pending final rotation is applied once, on the first frame the queue is empty.
			if(_navQueueRotation != null)
			{
				SnapRotationFromServer(_navQueueRotation.Value);
				_navQueueRotation = null;
			}
		}
		else
		{
			if(_navStartTimer > 0)
			{
				// The start timer counts down only while there are waypoints.
				_navStartTimer -= Time.deltaTime;
			}
		
			// A null vector marks a fresh queue, so the totals are computed once here.
			if(_navQueueMoveVector == null)
			{
				_navCurrentTotalDist = 0.0f;
				Vector3 point = _navQueue[0];
				for(int i = 1; i < _navQueue.Count; i++)
				{
					_navCurrentTotalDist += Vector3.Distance(point, _navQueue[i]);
					point = _navQueue[i];
				}
				
				_navCurrentTraveledDist = 0.0f;
				
				NavTurnToNextWaypoint();
			}

			// Pops every waypoint already reached or whose segment distance is used up, which can
			// be several in one frame.
			while(_navQueue.Count > 0 && (Vector3.Distance(transform.position, _navQueue[0]) <= 0.1f || _navCurrentSegmentTraveledDist >= _navCurrentSegmentTotalDist))
			{
				NavPopWaypointAndTurnToNext();
			}
		}

		if(_navQueue.Count > 0)
		{
			if(_actor.IsMovementState == false)
			{
				_actor.StopAnim();
			}
			
			
			// The local avatar moves immediately; remote actors wait for the start delay.
			if(IsLocal() || _navStartTimer <= 0.0f)
			{
				if(IsLocal() || navType == ActorMoverNavType.Normal)
				{
					// Ramps from 1 to 9 over the last 3 units. Example: 1.5 units remaining gives
					// 1 + 0.5 × 8 = 5; 3 or more gives 9.
					_navCurrentSpeed = _navMinSpeed + (Mathf.Clamp01((_navCurrentTotalDist - _navCurrentTraveledDist) / 3.0f) * (maxSpeed - _navMinSpeed));
				}
				else
				{
					// Example: a 1.5-unit segment gives 0.5 × 9 = 4.5, or 2.25 with ForceWalk.
					_navCurrentSpeed = Mathf.Clamp01(_navCurrentSegmentTotalDist / 3.0f) * _navNetworkTopSpeed * (_forceWalk ? 0.5f : 1.0f);
				}

				// This holds the distance to the waypoint, not a frame count.
				float numFramesNeeded = Vector3.Distance(transform.position, _navQueue[0]);
				float currentTravelDist = (_navCurrentSpeed * groundMoveSpeedMultiplier * Time.deltaTime);

				// Each step covers at most 1/1.1 of the remaining gap, so the waypoint is never
				// overshot; it is popped by the 0.1 check or the traveled-distance check.
				currentTravelDist = Math.Min(numFramesNeeded / 1.1f, currentTravelDist);

				_navCurrentTraveledDist += currentTravelDist;
				_navCurrentSegmentTraveledDist += currentTravelDist;
				
				Vector3 moveVector = (_navQueue[0] - transform.position).normalized * currentTravelDist;
				// Queued movement uses Translate, which bypasses CharacterController collision;
				// drag movement uses SimpleMove.
				transform.Translate(moveVector, Space.World);

				Vector3 distanceToPoint = _navQueue[0] - transform.position;

				bool needsPopping = _navQueue.Count == 0 && Vector3.Dot(distanceToPoint, moveVector) < 0;

				if(needsPopping) // we moved past our point, lets just pop and stop movement
				{
					charController.Move(distanceToPoint);

					NavPopWaypointAndTurnToNext();
				}
				else
				{
					// Eases yaw toward the segment direction while keeping pitch and roll.
					Vector3 targetEulerAngles = Quaternion.LookRotation((Vector3)_navQueueMoveVector).eulerAngles;
					
					Vector3 currentEulerAngles = transform.rotation.eulerAngles;

					transform.rotation = Quaternion.Euler(
						currentEulerAngles.x,
						Mathf.SmoothDampAngle(currentEulerAngles.y, targetEulerAngles.y, ref _navRotateSmoothVelocity, _navRotateSmoothTime),
						currentEulerAngles.z);
				}
			}
		}
		else if(IsLocal() && _navDragMoveVector.magnitude != 0.0f)
		{
			// Drag movement runs only for the local avatar and only while no queue exists.
			Vector3 targetEulerAngles = _navDragMoveVector != Vector3.zero ? Quaternion.LookRotation(_navDragMoveVector).eulerAngles : Vector3.zero;
			
			Vector3 currentEulerAngles = transform.rotation.eulerAngles;
			
			transform.rotation = Quaternion.Euler(
				currentEulerAngles.x,
				Mathf.SmoothDampAngle(currentEulerAngles.y, targetEulerAngles.y, ref _navRotateSmoothVelocity, _navRotateSmoothTime),
				currentEulerAngles.z);
			
			// SimpleMove takes units per second and applies gravity.
			charController.SimpleMove(_navDragMoveVector * groundMoveSpeedMultiplier);
			
			// Decays 10% per frame, so it depends on frame rate. From 9 it falls below 0.05 after
			// about 50 frames.
			_navDragMoveVector *= 0.9f;
			
			if(_navDragMoveVector.magnitude <= 0.05f)
			{
				_navDragMoveVector = Vector3.zero;
			}
		}

		// Rotation aligned to the ground normal, used only to orient the shadow.
		Quaternion groundRot = Quaternion.FromToRotation(transform.up, _groundNormal) * transform.rotation;

		// The visual base rises to a climbed accessory's surface; otherwise it eases back to the
		// actor's root.
		if(_isAboveAccessory)
		{
			OffsetBase(_groundPoint);
		}
		else
		{
			OffsetBase(_actor.transform.position);
		}
		
		if(_isSnappingRotation)
		{
			if(_snapSpeed == null)
			{
				// At 60 fps this closes about a sixth of the angle per frame. The snap stays
				// active until drag, tap, navigation or stop clears it.
				transform.rotation = Quaternion.Slerp(transform.rotation, _snapQuaternion, Time.deltaTime * 10);
			}
			else
			{
				transform.rotation = Quaternion.Slerp(transform.rotation, _snapQuaternion, Time.deltaTime * _snapSpeed.Value);
			}
			
			if(IsLocal())
			{
				// While snapping, the local avatar sends its rotation every frame.
				AvatarXtHandler.SendAvatarRotation(transform.rotation);
			}
		}
		
		// Shadow and LOD depend on the horizontal camera–avatar distance and are recomputed only
		// when either position changed.
		if(PlatformManager.Quality <= PlatformManager.QualityPreset.High)
		{
			bool camChanged = false;
			if(_lastCamPos.x != PlayerCamera.instance.cachedCamera.transform.position.x)
			{
				_lastCamPos.x = PlayerCamera.instance.cachedCamera.transform.position.x;
				camChanged = true;
			}

			if(_lastCamPos.y != PlayerCamera.instance.cachedCamera.transform.position.z)
			{
				_lastCamPos.y = PlayerCamera.instance.cachedCamera.transform.position.z;
				camChanged = true;
			}
			
			if(_lastAvatarPos.x != transform.position.x)
			{
				_lastAvatarPos.x = transform.position.x;
				camChanged = true;
			}

			if(_lastAvatarPos.y != transform.position.z)
			{
				_lastAvatarPos.y = transform.position.z;
				camChanged = true;
			}

			if(camChanged)
			{
				float dist = Vector2.Distance(_lastCamPos, _lastAvatarPos);
				float minDist = 8;
				float maxDist = 14;

				// Example: a distance of 8 or less gives 1, 11 gives 0.5, and 14 or more gives 0,
				// which hides the shadow and switches to low LOD.
				float distPerc = (Mathf.Max(dist - minDist, 0) / (maxDist - minDist));
				distPerc = Mathf.Clamp(1 - distPerc, 0, 1);

				// Toggles only on transitions, so the active state is not reset every frame.
				if(shadowObj.activeInHierarchy && distPerc <= 0)
				{
					SharedUtils.SetActiveUI(shadowObj, false);
					_actor.SetLowLOD(true);
				}
				else if(!shadowObj.activeInHierarchy && distPerc > 0)
				{
					SharedUtils.SetActiveUI(shadowObj, true);
					_actor.SetLowLOD(false);
				}

				if(shadowObj.activeInHierarchy)
				{
					// Places the shadow at the ground point, tilted to the ground normal, then
					// lifts it along its own up axis.
					shadowObj.transform.position = _groundPoint;
					shadowObj.transform.rotation = groundRot;
					shadowObj.transform.Translate(0f, shadowOffset, 0);
				}
			}
		}

		VelocityMagnitude = (transform.position - _lastPosition).magnitude / Time.deltaTime;
		
		// Example: turning 0.75 degrees in a frame adds 0.05, which is enough to reach the walk
		// threshold while turning in place.
		float angularVelocity = Mathf.Clamp(Quaternion.Angle(transform.rotation, _lastRotation) / 15, 0, 0.1f);
		
		if(VelocityMagnitude > _smoothVelocity)
		{
			_smoothVelocity = _smoothVelocity + ((VelocityMagnitude - _smoothVelocity) * 1);
		}
		else
		{
			_smoothVelocity = _smoothVelocity + ((VelocityMagnitude - _smoothVelocity) / 1);
		}
		
		// Example: 5.4 u/s gives 0.6, which selects run under WalkAndRun.
		_speedPercent = Mathf.Clamp(_smoothVelocity / _navMaxSpeed + angularVelocity, 0, 1.0f);

		float desiredAnimSpeed = 0;

		// Chooses the blend target: 0 for idle, 0.5 for walk, 1 for run.
		switch(runAnimType)
		{
		case(ActorMoverRunType.WalkAndRun):
			if(_speedPercent >= walkAndRunAnimThresholdPercent)
			{
				desiredAnimSpeed = 1;
			}
			else if(_speedPercent >= 0.05f)
			{
				desiredAnimSpeed = 0.5f;
			}
			else
			{
				desiredAnimSpeed = 0;
			}
			break;
		case(ActorMoverRunType.Walk):
			if(_speedPercent >= 0.05f)
			{
				desiredAnimSpeed = 0.5f;
			}
			else
			{
				desiredAnimSpeed = 0;
			}
			break;
		case(ActorMoverRunType.Run):
			if(_speedPercent >= 0.05f)
			{
				desiredAnimSpeed = 1;
			}
			else
			{
				desiredAnimSpeed = 0;
			}
			break;
		}

		if(_blendToAnimSpeed < desiredAnimSpeed)
		{
			// Moves toward the target at blendRate per second, clamped so it never overshoots. At
			// 3 per second, idle to run takes about 0.33 s; the hover-run rate of 1 takes 1 s.
			_blendToAnimSpeed += blendRate * Time.deltaTime;
			if(_blendToAnimSpeed > desiredAnimSpeed)
			{
				_blendToAnimSpeed = desiredAnimSpeed;
			}
		}

		if(_blendToAnimSpeed > desiredAnimSpeed)
		{
			_blendToAnimSpeed -= blendRate * Time.deltaTime;
			if(_blendToAnimSpeed < desiredAnimSpeed)
			{
				_blendToAnimSpeed = desiredAnimSpeed;
			}
		}

		if(desiredAnimSpeed == 3)
		{
			float blendAmount = Mathf.Clamp(_speedPercent / walkAndRunAnimThresholdPercent, 0.75f, 1.0f);

			if(animationSpeedMaxOverride != null)
			{
				blendAmount *= animationSpeedMaxOverride.Value;
			}

			_actor.SetAnimationSpeed(blendAmount);
		}
		else if(desiredAnimSpeed == 1)
		{
			float blendAmount = 1.0f;

			if(animationSpeedMaxOverride != null)
			{
				blendAmount *= animationSpeedMaxOverride.Value;
			}

			_actor.SetAnimationSpeed(blendAmount);
		}
		else
		{
			float blendAmount = 1.0f;

			if(animationSpeedMaxOverride != null)
			{
				blendAmount *= animationSpeedMaxOverride.Value;
			}

			// The playback speed is 1, or 0.75 on cloud surfaces through the override.
			_actor.SetAnimationSpeed(blendAmount);
		}
		
		// The animator receives the smoothed blend value rather than the raw target.
		_actor.SetAnimationFloat("MoveSpeed", _blendToAnimSpeed);
	}

	/// <summary>
	/// Eased speed, the 0..1 speed fraction (including the turn term), and the current animation
	/// blend; all persist across frames.
	/// </summary>
	private float _smoothVelocity = 0;
	private float _speedPercent = 0;

	private float _blendToAnimSpeed;
}
