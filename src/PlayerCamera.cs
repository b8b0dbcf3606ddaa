/*
 * Drives the main camera. Each managed update it builds a destination pose around a target or a
 * panned ground point, moves a helper CharacterController to that pose so the move can collide,
 * then eases a parent transform and the camera's zoom offset toward it. Mode changes toggle the
 * helper objects, collision layers and den colliders, while level-load and teleport messages force
 * a one-frame snap. Touch handlers turn pan and pinch gestures into velocities that the pan-zoom
 * branch consumes, and a queue of shakes perturbs rotation after positioning. MAwake must run
 * first, because it builds the helper transforms that every later step uses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 0618
[ManagedBehaviourManagerAttribute("CameraManager")]
public class PlayerCamera : ManagedBehaviour
{
//  -=*=-  Constants
	private const float DRAGBORDERSIZE = 0.25f;
	/// <summary>
	/// Base divisor for position and rotation smoothing in follow modes; UpdateDestinationTransform
	/// also uses it as the distance kept behind the target in PanZoom transitions and as the scale
	/// on tilt input.
	/// </summary>
	private const float SMOOTHVALUE = 10f;	
	private const float ZOOMSMOOTHVALUE = 1f;	
	/// <summary>
	/// Replaces the caller's smoothing value while a transition is running.
	/// </summary>
	private const float TRANSITIONSMOOTHVALUE = 20f;
  	private const float TRANSITIONZOOMSMOOTHVALUE = 20f;
	/// <summary>
	/// Def IDs that SpawnCameraFX passes to GetDefWithDefID to pick the level, calendar and bundle
	/// defs.
	/// </summary>
	private const string TASKMINIGAMELEVEL_REF = "1446";
	private const string JAMAALIDAYS_REF = "27684";
	private const string WINTER_REF = "28150";
	private const string TASKSNOW_REF = "27870";
	private const string PARTYCONFETTI_REF = "27869";
	/// <summary>
	/// Tag searched for in den levels; objects carrying it are active only in PanZoom.
	/// </summary>
	private const string DENCAMERACOLLIDERSTAG = "DenCamera_Collider";
 
//  -=*=-  Public Attributes
	public Camera 				cachedCamera;
 	public Transform 			target;
	/// <summary>
	/// When true, the next update places everything at its destination at once instead of easing;
	/// MUpdate clears it only when it reaches its end.
	/// </summary>
	public bool					snapNextUpdate = true;

//  -=*=-  Private Attributes
	private float				_fov = 60.0f;
	/// <summary>
	/// Level ID seen at the last EventLevelLoaded, so den colliders are searched only when the
	/// level actually changes.
	/// </summary>
	private string _priorLevelDefID;
	public AudioListener audioListener;
    /// <summary>
    /// Destination helper that carries the CharacterController: Move calls on the controller move
    /// this transform, and the camera's parent eases toward its position.
    /// </summary>
    private Transform 			_destinationTransform;
	/// <summary>
	/// The camera's parent; position easing is applied here, while the camera itself holds only the
	/// zoom offset in local space.
	/// </summary>
	private Transform 			_cachedParentTrans;
	private float 	 			_aimOffsetTargetMin = 1.0f;							  
	private float				_aimOffsetTargetMax = 2.0f;							  
	/// <summary>
	/// Extra yaw from device tilt, smoothed across frames.
	/// </summary>
	private float				_addedRotY = 0.0f;							  
  	public PlayerCameraMode 	_mode;	
  
	private CharacterController _cachedCharacterController;
	/// <summary>
	/// StopTransitioning sets this to 1 and PanZoom runs it down to 0, softening the smoothing just
	/// after a transition ends.
	/// </summary>
	private float 				_transitionEaseOutTimer = 0.0f;
	/// <summary>
	/// Zoom is stored per mode: PanZoom uses _panZoomLevel and every other mode uses
	/// _followZoomLevel.
	/// </summary>
	private float 				_panZoomLevel;
	private float 				_followZoomLevel;
  	private Vector3				_destinationPos;
  	private Vector3				_destinationRot;
  	/// <summary>
  	/// Smoothed rotation kept in its own field, so interpolation steps from the stored angles
  	/// rather than from values read back off the transform.
  	/// </summary>
  	private Vector3				_currentRotation;
	public bool					isPanning;
	private float				_aimOffsetTarget = 0.0f;							  
	private float				_aimOffsetTargetStop = 0.0f;							  
	private float				_aimOffsetFacingDir = 0.0f;							  
	private bool				_isTransitioning;
	private float       		_velocityMagnitude;
	private string 				_lastLevel;
	/// <summary>
	/// First-in, first-out queue of shakes; only the head entry plays at a time.
	/// </summary>
	private List<Shake> 		_shakes = new List<Shake>();
	/// <summary>
	/// Rotation restored when a shake ends or is removed; every ShakeCamera call overwrites it.
	/// </summary>
	private Quaternion 			_initialRotation;
	private GameObject[]		denCameraColliders;
	private GameObject			_cameraFX;
	//
	public PlayerCameraOptions	optionsWorld;
	public PlayerCameraOptions	optionsWorldPhone;
    public PlayerCameraOptions	optionsInterior;
	public PlayerCameraOptions	optionsPanZoom;
	/// <summary>
	/// Helper rotated to the destination rotation in follow modes, or to the camera yaw alone in
	/// PanZoom; only its up, forward and right axes are used, to turn scalars into world offsets.
	/// </summary>
	private Transform 			_panTransform;
	/// <summary>
	/// Latest pan offset in world x/z units. _averagedPanVelocity is a running half-and-half
	/// average of it and keeps coasting after release.
	/// </summary>
	private Vector2 			_panVelocity = Vector2.zero;
	private Vector2 			_averagedPanVelocity = Vector2.zero;

//  -=*=-  Public Properties

    public static PlayerCamera   instance = null;

	//
	public PlayerCameraMode Mode
    {
        get                               { return _mode; }
        set 
        { 
            // Assigning the current mode does nothing; a real change runs SwitchedModes, which
            // starts a transition and reconfigures the helpers.
            if(value != _mode) 
            { 
                _mode = value; 
                SwitchedModes(); 
            } 
        }
    }
	public float AimOffsetTargetStop
    {
        get 							{ return _aimOffsetTargetStop; }
    }
	public float AimOffsetTargetMin
    {
        get 							{ return _aimOffsetTargetMin; }
    }
	public float AimOffsetTargetMax
    {
        get 							{ return _aimOffsetTargetMax; }
    }
	//	
    public float AimOffsetFacingDir
    {
        get
        {
            // Each read decays the stored value toward 0 by a fraction of 0.5×deltaTime, so the
            // result depends on how often it is read.
            _aimOffsetFacingDir = Mathf.Lerp(_aimOffsetFacingDir, 0.0f, Time.deltaTime * 0.5f);
            return _aimOffsetFacingDir;
        }
    }
	//
	public float AimOffsetTarget		
	{
		get
		{
			// Each read also updates the stored offset. While the local avatar moves, where its
			// speed falls in the 0..8 range picks a goal between AimOffsetTargetStop and
			// AimOffsetTargetMax, and the value eases toward that goal at 2×deltaTime. When the
			// avatar is still, the value eases back to 0 more slowly. With no avatar, the last
			// value is returned unchanged.
			float targetOffset = 0.0f;
			
			if(Avatar_Local.instance != null)
			{
				if(Avatar_Local.instance.Mover.VelocityMagnitude != 0)
				{
					float valInMin = 0.0f;
					float valInMax = 8.0f;
					float percentage = SharedUtils.GetPercentage(Avatar_Local.instance.Mover.VelocityMagnitude, valInMin, valInMax);
					targetOffset = SharedUtils.GetValueFromPercentage(percentage, AimOffsetTargetStop, AimOffsetTargetMax);
				
					_aimOffsetTarget = Mathf.Lerp(_aimOffsetTarget, targetOffset, Time.deltaTime * 2.0f);
				}
				else
				{
					_aimOffsetTarget = Mathf.Lerp(_aimOffsetTarget, 0.0f, Time.deltaTime * 0.5f);
				}
			}
			//
			return _aimOffsetTarget;
		}
	}
	//
	public float ZoomLevel
    {
        get
        {
            // Returns the level stored for the current mode.
            switch(_mode)
            {
                default :
                    return _followZoomLevel;
                case PlayerCameraMode.PanZoom :
                    return _panZoomLevel;
            }
        }
        set
        { 
            // Clamps to the current options' bounds; a value stored under another mode is not
            // re-clamped when modes switch.
            switch(_mode)
            {
                default :
                    _followZoomLevel = Mathf.Clamp(value, MinZoomLevel, MaxZoomLevel);
                    break;
                case PlayerCameraMode.PanZoom :
                    _panZoomLevel = Mathf.Clamp(value, MinZoomLevel, MaxZoomLevel);
                    break;
            }
        }
    }
    public PlayerCameraOptions	OptionsCurrent
    {
        get
        {
            // Interior levels take precedence over the phone check; follow modes need
            // LevelManager's currentLevelDef to be set.
            switch(_mode)
            {
                default :
                    if(SingletonManagerBase<LevelManager>.instance.currentLevelDef.isInterior)
                    {
                        return optionsInterior;
                    }
                    else if(SingletonManagerBase<PlatformManager>.instance.IsPhone())
                    {
                        return optionsWorldPhone;
                    }
                    return optionsWorld;
                case PlayerCameraMode.PanZoom :
                    return optionsPanZoom;
            }
        }
    }
	//
	public float MinZoomLevel
    {
        get                             { return OptionsCurrent.minZoomLevel; }
    }
	public float MaxZoomLevel
    {
        get                             { return OptionsCurrent.maxZoomLevel; }
    }
	//
	public Transform DestinationTransform
    {
        get                             { return _destinationTransform; }
    }
	
//  -=*=-  Public Methods
	
 	public void RemoveShake(CameraShake inCameraShake)
	{
		Dbg.LogWarning("Removing Shake");	
		// Removes only the first queued entry for this CameraShake and resets rotation to
		// _initialRotation; if the shake is not queued, nothing changes.
		for(int i = 0; i < _shakes.Count; i++)
		{
			if(_shakes[i].cameraShake == inCameraShake)
			{
				_shakes.RemoveAt(i);
				this.gameObject.transform.rotation = _initialRotation;
				return;
			}
		}
	}
	//
	public bool ShakeCameraInQueue(CameraShake inCameraShake)
	{
		for(int i = 0; i < _shakes.Count; i++)
		{
			if(_shakes[i].cameraShake == inCameraShake)
			{
				return true;
			}
		}
		return false;
	}
	//
	public void ShakeCamera(CameraShake inCameraShake)
	{
		Dbg.LogWarning("Adding Shake");		
		Shake shake = new Shake();
		// Snapshots the current rotation as the restore point. The shake then plays for its time,
		// waits delayBetweenShakes, and only then leaves the queue.
		_initialRotation = this.gameObject.transform.rotation;
		shake.shakeRotation = _initialRotation;
		shake.shakeTimer = inCameraShake.time;
		shake.shakeIntensity = inCameraShake.intensity;
		shake.shakeDelay = inCameraShake.delayBetweenShakes;
		shake.cameraShake = inCameraShake;
		_shakes.Add(shake);
	}
	//
	private void ShakeUpdate()
	{
		// Only the queue head is advanced, so queued shakes play one after another.
		if(_shakes.Count > 0)
		{
			Shake shake = _shakes[0];
			if(shake.shakeTimer > 0.0f)
			{
				shake.shakeTimer -= Time.deltaTime;
				shake.shakeRotation = this.gameObject.transform.rotation;
				// Adds random noise scaled by intensity×deltaTime directly to the quaternion
				// components; for example, intensity 2 at 60 fps moves each component by at most
				// about 0.033.
				shake.shakeRotation.x += (SharedUtils.Randomize(-shake.shakeIntensity, shake.shakeIntensity) * Time.deltaTime);
				shake.shakeRotation.y += (SharedUtils.Randomize(-shake.shakeIntensity, shake.shakeIntensity) * Time.deltaTime);
				shake.shakeRotation.z += (SharedUtils.Randomize(-shake.shakeIntensity, shake.shakeIntensity) * Time.deltaTime);
				shake.shakeRotation.w += (SharedUtils.Randomize(-shake.shakeIntensity, shake.shakeIntensity) * Time.deltaTime);
				
				this.gameObject.transform.rotation = shake.shakeRotation;
				//
				if(shake.shakeTimer <= 0.0f)
				{				
					this.gameObject.transform.rotation = _initialRotation;
				}
			}
			else if(shake.shakeDelay > 0.0f)
			{
				shake.shakeDelay -= Time.deltaTime;
			}
			else
			{
				// An entry leaves the queue only after both its timer and its delay have run out.
				_shakes.RemoveAt(0);
			}
		}
	}
	//
	public override void MAwake()
	{
		base.MAwake();
		//
	    instance = this;
		cachedCamera = GetComponent<Camera>();
		_cachedParentTrans = transform.parent;
		// Both helpers are created as separate objects at the world origin, each with a
		// DoNotDestroyOnLoad component.
		_panTransform = new GameObject("CameraMainPanTransform").transform;
		_panTransform.transform.position = Vector3.zero;
		_panTransform.gameObject.AddComponent<DoNotDestroyOnLoad>();
		//
		_destinationTransform = new GameObject("CameraMainDestinationTransform").transform;
		_destinationTransform.transform.position = Vector3.zero;		
		_destinationTransform.gameObject.AddComponent<DoNotDestroyOnLoad>();
		// The controller lives on the destination helper, so every destination move goes through
		// its collision.
		_cachedCharacterController = _destinationTransform.gameObject.AddComponent<CharacterController>();
		//
		MessageDispatcher.AddListener("LevelLoaded", EventLevelLoaded);
		// A teleport is handled like a level load: both force a snap on the next update.
		MessageDispatcher.AddListener("EventPlayerTeleport", EventLevelLoaded);
	}
	//
	public override void MOnEnable()
	{
		base.MOnEnable();
		//
		instance = this;
		// Re-applies the current mode's activation and layers, which requires the helpers created
		// in MAwake.
		SwitchedModes();
		StartCoroutine(OnEnableCoroutine());
	}
	//
    private IEnumerator OnEnableCoroutine()
    {
        // Waits until the core, the level and its def are ready, because MinZoomLevel reads
        // options that depend on the level def, then starts the current mode at MinZoomLevel.
        while(!Core.loaded || LevelBase.instance == null || SingletonManagerBase<LevelManager>.instance.currentLevelDef == null)
        {
            yield return null;
        }
        ZoomLevel = MinZoomLevel;
    }
	//
	public override void MOnDisable()
	{
		base.MOnDisable();
	}
	//
	public override void MOnDestroy()
	{
		base.MOnDestroy();
		//
		instance = null;
	}
	//
	public void StopTransitioning()
	{
		// Ends a transition and starts the one-second PanZoom ease-out; every zoom and pan input
		// calls this, so user control overrides an automatic move.
		_isTransitioning = false;
		_transitionEaseOutTimer = 1.0f;
	}
	//
	private void SwitchedModes()
	{
		// Every mode change starts a transition and cancels panning. The controller defaults to
		// the camera-collision layer, and only the NoCollide modes move it to the layer from
		// GetLayer.WorldCollision.
		_isTransitioning = true;
		isPanning = false;
		//
		_cachedCharacterController.gameObject.layer = GetLayer.CameraCollision(false);
		bool denCameraColliderActiveState = false;
		switch(_mode)
		{
		    case PlayerCameraMode.Off:
			    // Off deactivates the camera and both helpers; a later change to any other mode
			    // reactivates them.
			    gameObject.SetActive(false);
			    //
			    _destinationTransform.gameObject.SetActive(false);
			    _panTransform.gameObject.SetActive(false);
                break;
		    //
		    case PlayerCameraMode.PanZoom:
			    denCameraColliderActiveState = true;
			    // Lifts the controller 100 units, so the downward Move toward y = -500 in
			    // UpdateDestinationTransform lands on colliders from above.
			    _cachedCharacterController.transform.position += (Vector3.up * 100.0f);
			    gameObject.SetActive(true);
			    //
			    _destinationTransform.gameObject.SetActive(true);
			    _panTransform.gameObject.SetActive(true);
                break;
            //
		    case PlayerCameraMode.TargetLocalPlayerNoCollide:
		    case PlayerCameraMode.TargetTransformNoCollide:
                _cachedCharacterController.gameObject.layer = GetLayer.WorldCollision(false);
    			gameObject.SetActive(true);
    			//
    			_destinationTransform.gameObject.SetActive(true);
			    _panTransform.gameObject.SetActive(true);
                break;
            //
            default:
    			gameObject.SetActive(true);
    			//
    			_destinationTransform.gameObject.SetActive(true);
			    _panTransform.gameObject.SetActive(true);
                break;
		}
		//
        if(denCameraColliders != null)
        {
            // Applies the PanZoom-only active state to the den colliders found at the last den
            // level load.
            for(int i = 0; i < denCameraColliders.Length; ++i)
            {
                SharedUtils.SetActive(denCameraColliders[i], denCameraColliderActiveState);
            }
        }
	}
	//
    IEnumerator SpawnCameraFX()
    {
		// Destroys the effect from the previous spawn before looking for a new one.
		if(_cameraFX != null)
		{
			Destroy(_cameraFX);
		}
		//
        LevelDef levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(TASKMINIGAMELEVEL_REF, true);
        // The snow effect is added only on the level matching TASKMINIGAMELEVEL_REF, and only
        // while either calendar def is available.
        if(levelDef != null && SingletonManagerBase<LevelManager>.instance.currentLevelID == levelDef.defID)
        {
            CalendarDef jamaalidays = ChartDataObject<CalendarDef, CalendarChartData>.GetDefWithDefID(JAMAALIDAYS_REF, true);
            CalendarDef winter = ChartDataObject<CalendarDef, CalendarChartData>.GetDefWithDefID(WINTER_REF, true);
            if((jamaalidays != null && jamaalidays.isAvailable) || (winter != null && winter.isAvailable))
            {
                BundleIDDef bundleIDDef = ChartDataObject<BundleIDDef, BundleIDChartData>.GetDefWithDefID(TASKSNOW_REF, true);     
                if(bundleIDDef == null)
                {
                    yield break;
                }
                string path = bundleIDDef.path;
                GameObject asset = null;
                // Waits for the bundle load run on GCR.instance; the callback stores the loaded
                // asset that is cloned below.
                yield return(GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<GameObject> (
                                                                                                                          path, 
                                                                                                                          (GameObject loadedAsset) =>
                                                                                                                              {
                                                                                                                                      asset = loadedAsset;
                                                                                                                              })));

                // The clone is parented to the camera and given the asset's local position,
                // rotation and scale, so it keeps the prefab's placement relative to the camera.
                GameObject clone = SharedUtils.Instance(asset) as GameObject;
                clone.transform.parent = this.gameObject.transform;
                clone.transform.localPosition = asset.transform.localPosition;
                clone.transform.localRotation = asset.transform.localRotation;
                clone.transform.localScale = asset.transform.localScale;
                _cameraFX = clone;
                SharedUtils.SetActive(_cameraFX, true);
            }
        }
        //
        if(SingletonManagerBase<LevelManager>.instance.currentLevelDef.levelType == ELevelType.PARTY)
        {
            BundleIDDef bundleIDDef = ChartDataObject<BundleIDDef, BundleIDChartData>.GetDefWithDefID(PARTYCONFETTI_REF, true);
            if(bundleIDDef == null)
            {
                yield break;
            }
            string path = bundleIDDef.path;
            GameObject asset = null;
            yield return(GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<GameObject>(
                                                                                                                        path, 
                                                                                                                        (GameObject loadedAsset) =>
                                                                                                                        {
                                                                                                                            asset = loadedAsset;
                                                                                                                        })));

            GameObject clone = SharedUtils.Instance(asset) as GameObject;
            clone.transform.parent = instance.transform;
            clone.transform.localPosition = asset.transform.localPosition;
            clone.transform.localRotation = asset.transform.localRotation;
            clone.transform.localScale = asset.transform.localScale;
            _cameraFX = clone;
            SharedUtils.SetActive(_cameraFX, true);
        }
    }
    //
    private void LateUpdate()
    {
        if(Avatar_Local.instance != null)
		{
			int fadingObjectLayerIndex = GetLayer.FadingObject(true);
			RaycastHit hit;
			// Casts a line from the camera to the local avatar against the fading-object layer and
			// fades out the first object hit, so that object stops blocking the view of the
			// avatar.
			if(Physics.Linecast(this.gameObject.transform.position, Avatar_Local.instance.transform.position, out hit, fadingObjectLayerIndex))
			{
				InteractiveFadingObject obj = hit.collider.gameObject.GetComponent<InteractiveFadingObject>();
				obj.FadeOut();
			}
        }
    }
    //
    public void OnLevelLoad()
    {
        if(SingletonManagerBase<LevelManager>.instance != null)
        {
            GCR.instance.StartCoroutine(SpawnCameraFX());
        }
    }
	//
	public void EventLevelLoaded(IMessage inMessage)
	{
		// Forces the next update to snap rather than ease across the jump.
		snapNextUpdate = true;
		//
		if(SingletonManagerBase<LevelManager>.instance != null)
		{
			// Colliders are searched only when the level ID has changed since the last message and
			// the new level is a den; they start inactive, and SwitchedModes turns them on in
			// PanZoom.
			if(SingletonManagerBase<LevelManager>.instance.currentLevelID != _priorLevelDefID)
			{            
				if(SingletonManagerBase<LevelManager>.instance.currentLevelDef.levelType == ELevelType.DEN)
				{
					denCameraColliders = GameObject.FindGameObjectsWithTag(DENCAMERACOLLIDERSTAG);
					if(denCameraColliders != null)
					{
						for(int i = 0; i < denCameraColliders.Length; i++)
						{
							SharedUtils.SetActive(denCameraColliders[i], false);
						}
					}
				}
				_priorLevelDefID = SingletonManagerBase<LevelManager>.instance.currentLevelID;
			}
		}
		else
		{
			denCameraColliders = null;
		}
	}
	//
	private void UpdateDestinationTransform()
	{
		// Builds this frame's destination position and rotation from the current options, then
		// moves the controller there, or places it directly when snapNextUpdate is set.
		float offsetHeight = 0.0f;
		float offsetTilt = 0.0f;
		float offsetTiltMin = 0.0f;
		float offsetTiltMax = 0.0f;
		float offsetDist = 0.0f;
		float offsetRot = 0.0f;
		float offsetFOV = 0.0f;
		//
		if(LevelBase.instance == null)
		{
			return;
		}
			
		switch(_mode)
		{
		    case PlayerCameraMode.PanZoom:
		        offsetHeight = OptionsCurrent.height;
                offsetTilt = OptionsCurrent.tilt;
                offsetRot = OptionsCurrent.rotation;
		        break;
		    default :
                // While the chat keyboard is open, follow modes use keyboardHeight instead of
                // height.
                offsetHeight = (SingletonManagerBase<KeyboardManager>.instance != null && SingletonManagerBase<KeyboardManager>.instance.IsOpen && KeyboardManager.layoutType == KeyboardType.Chat) ? OptionsCurrent.keyboardHeight : OptionsCurrent.height;
                offsetTilt = OptionsCurrent.tilt;
                offsetTiltMin = OptionsCurrent.minTilt;
                offsetTiltMax = OptionsCurrent.maxTilt;
                offsetDist = OptionsCurrent.distance;
                offsetRot = OptionsCurrent.rotation;
                break;
		}
		offsetFOV = _fov;
		//
		_destinationRot = _destinationTransform.eulerAngles;
		if(_mode != PlayerCameraMode.PanZoom)
		{
			// Follow modes derive tilt from zoom, overriding options.tilt: where the zoom falls
			// between the min and max zoom levels selects a value between minTilt and maxTilt.
			float percentage = SharedUtils.GetPercentage(ZoomLevel, MinZoomLevel, MaxZoomLevel);
			float tilt = SharedUtils.GetValueFromPercentage(percentage, offsetTiltMin, offsetTiltMax);
			offsetTilt = tilt;
        }
		//
		_destinationRot.x = offsetTilt;
		_destinationRot.y = offsetRot;

		if(_mode != PlayerCameraMode.PanZoom)
		{
			// Device x acceleration times 10 becomes extra yaw, eased at 4×deltaTime; for example,
			// a steady 0.5 settles near 5 degrees.
			_addedRotY = Mathf.Lerp(_addedRotY, Input.acceleration.x * SMOOTHVALUE, Time.deltaTime * 4.0f);
			_destinationRot.y += _addedRotY;
		}
		//
		switch(_mode)
		{
			case PlayerCameraMode.SmoothStop:
				break;
			
			case PlayerCameraMode.TargetLocalPlayer:
			case PlayerCameraMode.TargetTransform:
            case PlayerCameraMode.TargetLocalPlayerNoCollide:
            case PlayerCameraMode.TargetTransformNoCollide:
				if(target)
				{
					// Local-player targets are led ahead along their facing by AimOffsetTarget;
					// other targets use their plain position.
					if((_mode == PlayerCameraMode.TargetLocalPlayer || _mode == PlayerCameraMode.TargetLocalPlayerNoCollide) && Avatar_Local.instance != null)
					{
						_velocityMagnitude = (_velocityMagnitude + Avatar_Local.instance.Mover.VelocityMaxSpeedPercent) / 2;
						_destinationPos = target.position + target.forward * AimOffsetTarget;
					}
					else
					{
						_destinationPos = target.position;
					}
				}
				// Rotating the pan helper to the destination rotation turns height and distance
				// into offsets above and behind along the view direction.
				_panTransform.eulerAngles = _destinationRot;
				_destinationPos += _panTransform.up * offsetHeight;
				_destinationPos += -_panTransform.forward * offsetDist;
				break;
			
			case PlayerCameraMode.PanZoom:
				// PanZoom starts from where the controller currently is; during a transition it
				// aims 10 units behind the target along the camera's yaw.
				_destinationPos = _destinationTransform.position;
                _panTransform.eulerAngles = new Vector3(0.0f, transform.eulerAngles.y, 0.0f);
                if(_isTransitioning && target != null)
				{
					_destinationPos = target.position - (_panTransform.forward * SMOOTHVALUE);
				}
                // The destination is driven far below the ground, so the controller's Move stops
                // on the first collider in the way and keeps the camera at ground height.
                _destinationPos.y = -500.0f;

                // While dragging, the raw pan offset applies. After release, the averaged velocity
                // keeps coasting, shrinking by 10% per frame until its length drops under 0.01.
                if(isPanning)
                {
                    Vector3 offsetRight = _panTransform.right * _panVelocity.x;
                    Vector3 offsetForward = _panTransform.forward * _panVelocity.y;
                    _destinationPos += offsetRight + offsetForward;
                }
                else if (!isPanning && _averagedPanVelocity.magnitude >= 0.01f)
                {
                    Vector3 offsetRight = _panTransform.right * _averagedPanVelocity.x;
                    Vector3 offsetForward = _panTransform.forward * _averagedPanVelocity.y;
                    _destinationPos += offsetRight + offsetForward;
                    _averagedPanVelocity *= 0.9f;
                }
				break;
			
			default :
				break;
		}
		//
        cachedCamera.fieldOfView = offsetFOV;
		if(!snapNextUpdate)
		{
			// Moving through the CharacterController lets the camera collide, which the snap
			// branch skips outside pan-zoom by writing the position directly.
			_cachedCharacterController.Move(_destinationPos - _destinationTransform.position);
		}
		else
		{
			// Snapping ends any transition and places the parent, rotation and zoom offset at
			// once, so no easing remains.
			_isTransitioning = false;
			//
			if(_mode == PlayerCameraMode.PanZoom)
			{
				// For PanZoom, the controller is placed 100 units above the target (or above its
				// own height when there is no target) and moved straight down, so it rests on the
				// first collider below; that resting point becomes the destination.
				Vector3 abovePos = _destinationPos;
				abovePos.y = (target != null ? target.position.y : _destinationTransform.position.y) + 100.0f;
				_cachedCharacterController.transform.position = abovePos;
				_cachedCharacterController.Move(_destinationPos - abovePos);
				_destinationPos = _destinationTransform.position;
			}
			else
			{
				_cachedCharacterController.transform.position = _destinationPos;
			}
			_cachedParentTrans.position = _destinationPos;
			_currentRotation = _destinationRot;
			transform.eulerAngles = _destinationRot;
			Vector3 offsetPosition = Vector3.zero;
			offsetPosition += transform.forward * ZoomLevel;
			transform.localPosition = new Vector3(offsetPosition.x, offsetPosition.y, offsetPosition.z);
			_cachedCharacterController.enabled = true;
		}
	}
	//
	private void UpdateCameraTowardsDestinationTransform(float inSmoothValue)
	{
		if(snapNextUpdate)
		{
			// A snap clears the aim offset and any transition, including the PanZoom ease-out.
			_aimOffsetTarget = 0.0f;
			_isTransitioning = false;
			_transitionEaseOutTimer = 0.0f;
		}
		//
		if(_isTransitioning)
		{
			inSmoothValue = TRANSITIONSMOOTHVALUE;
		}
		//
		inSmoothValue /= (Time.deltaTime * 100.0f);
        inSmoothValue = Mathf.Max(1.0f, inSmoothValue);
        if(inSmoothValue == 0.0f || snapNextUpdate)
		{
			_cachedParentTrans.position = _destinationTransform.position;
			transform.eulerAngles = _destinationRot;
			_destinationRot = transform.eulerAngles;
		}
		else
		{
            Vector3 newPosition = SharedUtils.Zero;
			newPosition.x = _cachedParentTrans.position.x + ((_destinationTransform.position.x - _cachedParentTrans.position.x) / inSmoothValue);
			newPosition.y = _cachedParentTrans.position.y + ((_destinationTransform.position.y - _cachedParentTrans.position.y) / inSmoothValue);
			newPosition.z = _cachedParentTrans.position.z + ((_destinationTransform.position.z - _cachedParentTrans.position.z) / inSmoothValue);
			_cachedParentTrans.position = newPosition;
			//
            Vector3 newRot = SharedUtils.Zero;
			// Euler angles are interpolated component by component from _currentRotation, not read
			// back from the transform.
			newRot.x = _currentRotation.x + ((_destinationRot.x - _currentRotation.x) / inSmoothValue);
			newRot.y = _currentRotation.y + ((_destinationRot.y - _currentRotation.y) / inSmoothValue);
			newRot.z = _currentRotation.z + ((_destinationRot.z - _currentRotation.z) / inSmoothValue);
			_currentRotation = newRot;
			//
			transform.eulerAngles = _currentRotation;
		}

        // The zoom offset eases with its own divisor. For example, 1×100×0.0167 ≈ 1.67 at 60 fps
        // closes about 60% of the gap each frame, while transitions use 20, giving about 33, which
        // closes about 3%.
        float tempSmooth = _isTransitioning ? TRANSITIONZOOMSMOOTHVALUE : ZOOMSMOOTHVALUE;
        tempSmooth *= 100.0f * Time.deltaTime;
		//
		Vector3 offsetPosition = Vector3.zero;
		// The offset is the camera's world forward times ZoomLevel, written as the local position
		// under the parent.
		offsetPosition += transform.forward * ZoomLevel;
		//
		transform.localPosition = new Vector3(
			transform.localPosition.x + ((offsetPosition.x - transform.localPosition.x) / tempSmooth),
			transform.localPosition.y + ((offsetPosition.y - transform.localPosition.y) / tempSmooth),
			transform.localPosition.z + ((offsetPosition.z - transform.localPosition.z) / tempSmooth));
		//
		if(_isTransitioning)
		{
			// A transition ends once the parent is within 0.01 of the destination.
			if(Vector3.Distance(_cachedParentTrans.position, _destinationTransform.position) <= 0.01f)
			{
				StopTransitioning();
			}
		}
	}
	//
	public void Zoom(float inAmount)
	{
        // Any manual zoom stops a transition, and the ZoomLevel setter clamps the sum.
        StopTransitioning();
		ZoomLevel += inAmount;
	}
    //
    public void PanZoomToPosition(Vector2 inPosition, float inAmount)
    {
        // Keeps the ground point under the touch steady while zooming. With yaw briefly zeroed, a
        // ray from the previous touch before the zoom and a ray from the current touch after it
        // give world start and end points; their negated x/z difference becomes the pan velocity.
        StopTransitioning();
        Quaternion tempRot = transform.rotation;
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, 0.0f, 0.0f);
        int layerMask = GetLayer.TouchCollisionPanZoom(true);
        RaycastHit hit;
        Ray ray = cachedCamera.ScreenPointToRay(SingletonManagerBase<TouchManager>.instance.PreviousTouchPos);
        Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask);
        Vector3 start = hit.point;
        ZoomLevel += inAmount;
        Vector3 offsetPosition = Vector3.zero;
        offsetPosition += transform.forward * ZoomLevel;
        transform.localPosition = new Vector3(offsetPosition.x, offsetPosition.y, offsetPosition.z);
        ray = cachedCamera.ScreenPointToRay(SingletonManagerBase<TouchManager>.instance.CurrentTouchPos);
        Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask);
        Vector3 end = hit.point;
        // Restores the real rotation; the pan helper reapplies yaw when the velocity is used.
        transform.rotation = tempRot;
        _panVelocity = new Vector2(-(end.x - start.x), -(end.z - start.z));
        _averagedPanVelocity = (_averagedPanVelocity + _panVelocity) / 2.0f;
    }
    //
	public void PanStart()
	{
        StopTransitioning();
        // Clears both velocities, so coasting from an earlier gesture does not carry over.
        isPanning = true;
        _panVelocity = Vector2.zero;
        _averagedPanVelocity = Vector2.zero;
	}
	//
	public void Pan(Vector2 inDelta)
	{
        Quaternion tempRot = transform.rotation;
        // With yaw zeroed, previous and current touch positions are raycast onto the pan-zoom
        // collision layer, so the x/z difference lies in yaw-free axes that _panTransform later
        // turns back.
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, 0.0f, 0.0f);
        int layerMask = GetLayer.TouchCollisionPanZoom(true);
        RaycastHit hit;
        Ray ray = cachedCamera.ScreenPointToRay(SingletonManagerBase<TouchManager>.instance.PreviousTouchPos);
        Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask);
        Vector3 start = hit.point;
        ray = cachedCamera.ScreenPointToRay(SingletonManagerBase<TouchManager>.instance.CurrentTouchPos);
        Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask);
        Vector3 end = hit.point;
        transform.rotation = tempRot;
        // Negated so the ground follows the finger. Averaging halves the old value on each call;
        // for example, old (0.2, 0) and new (0, 0) give (0.1, 0).
        _panVelocity = new Vector2(-(end.x - start.x), -(end.z - start.z));
        _averagedPanVelocity = (_averagedPanVelocity + _panVelocity) / 2.0f;
	}
	//
	public void PanRelease()
	{
        // Switches UpdateDestinationTransform to coasting on _averagedPanVelocity.
        isPanning = false;
	}
    //
    public void ProcessBorderDrag(Vector2 inPos)
    {
        // A touch held in a border region pushes the coasting velocity toward that edge by
        // 4×deltaTime per call, capped at ±0.15. At 60 fps that adds about 0.067 per call and
        // reaches the cap in 3 calls; touches in the middle leave the velocity to decay.
        PanRelease();
        Vector2 moveVector = cachedCamera.ScreenToViewportPoint(new Vector3(inPos.x, inPos.y, 0.0f));
        if(moveVector.x >= (1.0f - DRAGBORDERSIZE))
        {
            _averagedPanVelocity.x = Mathf.Min(_averagedPanVelocity.x + (4.0f * Time.deltaTime), 0.15f);
        }
        else if(moveVector.x <= DRAGBORDERSIZE)
        {
            _averagedPanVelocity.x = Mathf.Max(_averagedPanVelocity.x + (-4.0f * Time.deltaTime), -0.15f);
        }

        if(moveVector.y >= (1.0f - DRAGBORDERSIZE))
        {
            _averagedPanVelocity.y = Mathf.Min(_averagedPanVelocity.y + (4.0f * Time.deltaTime), 0.15f);
        }
        else if(moveVector.y <= DRAGBORDERSIZE)
        {
            _averagedPanVelocity.y = Mathf.Max(_averagedPanVelocity.y + (-4.0f * Time.deltaTime), -0.15f);
        }
    }
    //
	public override void MUpdate()
	{
		base.MUpdate();
		//
		if(Avatar_Local.instance == null)
		{
			return;
		}
		//
		if(LevelBase.instance == null)
		{
			return;
		}
		//
        if(Avatar_Local.instance.Mover.VelocityMagnitude > 2.0f)
		{
			instance.Zoom(-Time.deltaTime * 4.0f);
		}

		switch(_mode)
		{
			case PlayerCameraMode.SmoothStop:
				UpdateCameraTowardsDestinationTransform(SMOOTHVALUE);
				break;
			
			case PlayerCameraMode.TargetLocalPlayer:
			case PlayerCameraMode.TargetTransform:
            case PlayerCameraMode.TargetLocalPlayerNoCollide:
            case PlayerCameraMode.TargetTransformNoCollide:
				// Local-player modes re-target the avatar whenever the target is missing or
				// differs from it. Transform modes keep the assigned target and skip the frame
				// when it is null, leaving snapNextUpdate set.
				if(target == null || ((_mode == PlayerCameraMode.TargetLocalPlayer || _mode == PlayerCameraMode.TargetLocalPlayerNoCollide) && target != Avatar_Local.instance.transform))
				{
					if(_mode == PlayerCameraMode.TargetLocalPlayer || _mode == PlayerCameraMode.TargetLocalPlayerNoCollide)
					{
						target = Avatar_Local.instance.transform;
					}
				}
				//
				if(target == null)
				{
					return;
				}
				//
				UpdateDestinationTransform();
				UpdateCameraTowardsDestinationTransform(SMOOTHVALUE);
				break;
			
			case PlayerCameraMode.PanZoom:
				UpdateDestinationTransform();
			    // PanZoom smoothing comes from the ease-out timer. Right after StopTransitioning
			    // it passes 2, about 1.2 at 60 fps, so roughly 83% of the gap closes per frame.
			    // Once the timer reaches 0 it passes 0, which the Max raises to 1, so the parent
			    // follows the controller exactly.
			    UpdateCameraTowardsDestinationTransform(0.0f + _transitionEaseOutTimer > 0.0f ? _transitionEaseOutTimer + 1.0f : 0.0f);
                if(_transitionEaseOutTimer > 0.0f)
                {
                    _transitionEaseOutTimer = Mathf.Clamp01(_transitionEaseOutTimer - Time.deltaTime);
                }
				break;
		}
		//
		snapNextUpdate = false;
		// Shakes run after positioning, so each frame's random offset lands on top of the pose set
		// this frame.
		ShakeUpdate();
	}

    //  -=*=-  Public Clases
    [System.Serializable]
    public class Shake
    {
        /// <summary>
        /// Runtime state for one queued CameraShake: remaining shake time, remaining delay after
        /// it, and intensity. shakeIntensity defaults to 0.25 through DRAGBORDERSIZE, but
        /// ShakeCamera always overwrites it.
        /// </summary>
        public CameraShake      cameraShake;
        public float            shakeTimer = 0.0f;
        public float            shakeDelay = 0.0f;
        public Quaternion       shakeRotation;
        public float            shakeIntensity = DRAGBORDERSIZE;
    }
}
#pragma warning restore 0618
