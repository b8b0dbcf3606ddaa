/*
 * Sets up a placed den accessory and drives it every frame. Initialize, started from SetInfo or
 * MStart and guarded to run once, loads the accessory's data asset and builds colliders, a
 * Touchable, social and attachment objects, perch points and the social action list from it. Each
 * MUpdate switches shadows by height against the local avatar and hides custom-logic attachments
 * while customizing. It then counts actors in the triggers doing a social action, activates the
 * social objects whose thresholds are met, aligns actors on perches and plays the animation.
 * Trigger callbacks keep the actor list, and touch callbacks route normal touches to perch
 * navigation and customizing touches to DenItemManager.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections;
using System.Collections.Generic;
public class DenItem : DenItemBase
{
    /// <summary>
    /// Time.time of the last processed OnTriggerStay, used to throttle that callback.
    /// </summary>
    private float _stayTimeStep;
    /// <summary>
    /// Trigger box sized and centered from the data asset, created in Initialize.
    /// </summary>
    public BoxCollider boxCollider;
    /// <summary>
    /// The first entry of meshColliders, or else the first MeshCollider that Initialize adds to a
    /// renderer object; null when there is none.
    /// </summary>
    public MeshCollider meshCollider;
    /// <summary>
    /// Mesh colliders already on the child hierarchy when Initialize ran. Colliders that Initialize
    /// adds to renderer objects are not in this list, so SetMeshColliders and DestroyMeshColliders
    /// leave those alone.
    /// </summary>
    public List<MeshCollider> meshColliders;
    /// <summary>
    /// Trigger sphere that starts at radius 0, centered on the box; SpawnInteractive sets its
    /// radius.
    /// </summary>
    public SphereCollider sphereCollider;
    public DenItem parentDenItem;
    public Transform storePivot;
    public Touchable touchable;
    /// <summary>
    /// ActorMesh components currently inside either trigger, each held at most once.
    /// </summary>
    public List<ActorMesh> _interactiveActors = new List<ActorMesh>();
    private Animation _animation;
    /// <summary>
    /// One flag per socialInfo entry telling whether its interactive object is active;
    /// PlayAnimation plays when any flag is true.
    /// </summary>
    private List<bool> _interacting = new List<bool>();
    private List<Renderer> _renderers = new List<Renderer>();
    private bool _isInStore;
    /// <summary>
    /// Lowercased animation names of every interactive action in the data asset; the same name can
    /// appear more than once.
    /// </summary>
    public List<string> _socialActions = new List<string>();
    /// <summary>
    /// One spawned object per socialInfo entry in the same order, so index i pairs with
    /// socialInfo[i].
    /// </summary>
    public List<GameObject> _interactiveObjects = new List<GameObject>();
    /// <summary>
    /// Spawned objects in attachmentInfo order; MUpdate pairs them with their entries by index.
    /// </summary>
    public List<GameObject> _attachedObjects = new List<GameObject>();
    /// <summary>
    /// Set at the start of Initialize before any yield, so a second start from SetInfo or MStart
    /// returns at once.
    /// </summary>
    private bool _initialized;
    private bool _allowInitialization = true;
    public DenAccessoryDataObject dataObject { get; private set; }
    /// <summary>
    /// Child transforms named "attach"; stays null when there are none or the item is shown in the
    /// store.
    /// </summary>
    public List<Transform> perchPoints { get; private set; }
    private bool _isCastingShadow = true;
    /// <summary>
    /// Writing a new value updates shadowCastingMode on every child renderer. Writing the current
    /// value does nothing, which is why MUpdate can assign it every frame.
    /// </summary>
    private bool IsCastingShadow
    {
        get
        {
            return _isCastingShadow;
        }
        set
        {
            if (value != _isCastingShadow)
            {
                _isCastingShadow = value;
                GetRenderers();
                for (int r = 0; r < _renderers.Count; ++r)
                {
                    _renderers[r].shadowCastingMode = _isCastingShadow ? ShadowCastingMode.On : ShadowCastingMode.Off;
                }
            }
        }
    }
    /// <summary>
    /// Fills the cache from the child renderers when it is null or empty, so an item with no
    /// renderers queries again on every call.
    /// </summary>
    private List<Renderer> GetRenderers()
    {
        if (_renderers == null)
        {
            _renderers = new List<Renderer>();
        }

        if (_renderers.Count == 0)
        {
            _renderers = gameObject.transform.GetAllChildRenderers();
        }

        return _renderers;
    }
    public bool allowInitialization 
    { 
        get
        {
            return _allowInitialization;
        }
        set
        {
            _allowInitialization = value;
        }
    }
    /// <summary>
    /// Reparents under the given item's transform, or to the scene root on null; assigning
    /// transform.parent keeps the world pose.
    /// </summary>
    public void SetParentDenItem(DenItem inParentDenItem)
    {
        parentDenItem = inParentDenItem;

        if (parentDenItem != null)
        {
            gameObject.transform.parent = parentDenItem.transform;
        }
        else
        {
            gameObject.transform.parent = null;
        }
    }
    /// <summary>
    /// Rewinds the default clip to time 0 and stops playback unless the data asset sets
    /// forceAnimate. Without denAccessoryInfo it only rewinds. Initialize calls this last.
    /// </summary>
    public void ResetAnimation()
    {
        if (_animation == null)
        {
            _animation = gameObject.GetComponentInChildren<Animation>();
        }

        if (_animation != null)
        {
            if (_animation.clip != null)
            {
                _animation[_animation.clip.name].time = 0;
            }

            if (denAccessoryInfo != null)
            {
                if (dataObject == null || dataObject.forceAnimate == false)
                {
                    _animation.Stop();
                }
            }
        }
    }
    /// <summary>
    /// Stores the info and the store flag, then starts Initialize on the GCR instance. If
    /// Initialize already started from MStart, this second start returns at once.
    /// </summary>
    public void SetInfo(DenAccessoryInfo inInfo,bool isStub=false, bool isInStore = false)
    {
        _isInStore = isInStore;

        this.denAccessoryInfo = inInfo;   
       GCR.instance.StartCoroutine(Initialize());
   }
    public override void MStart()
    {
        base.MStart();

        GCR.instance.StartCoroutine(Initialize());
    }
    /// <summary>
    /// Colliders need the loaded data asset, so they come after the load yield. The layer change
    /// comes last so that every child added along the way gets the layer too.
    /// </summary>
    private IEnumerator Initialize()
    {
        // Setting allowInitialization to false before SetInfo or MStart turns this into a no-op.
        if (allowInitialization == false || _initialized)
        {
            yield break;
        }

        _initialized = true;

        if(denAccessoryInfo == null)
        {
            Dbg.LogError("NULL denAccessoryInfo for " + gameObject.name);
        }
        if (denAccessoryInfo.def == null)
        {
            Dbg.LogError("NULL denAccessoryInfo.def for " + gameObject.name);

        }
        storePivot = gameObject.transform.FindChildByName("storepivot");
        if(storePivot == null)
        {
            Dbg.LogError("Store Pivot missing from " + gameObject.name);
        }

        DenAccessoryDef def = denAccessoryInfo.def as DenAccessoryDef;
        // Rigidbody
        Rigidbody rb = gameObject.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.useGravity = false;
        dataObject = null;
        
        // Flooring and wallpaper defs are rejected here, after the Rigidbody has already been
        // added.
        if (def.itemType == DenAccessoryDef.EItemType.FLOORING || def.itemType == DenAccessoryDef.EItemType.WALLPAPER)
        {
            Dbg.LogError("Unable to spawn den item: " + def.defName);
            yield break;
        }
        
        // The data asset path is the bundle ID with "Data" appended.
        string dataPath = def.fullBundleID + "Data";
        
        // Load data object - do yield before retrieving collision data
        yield return StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath(
                dataPath, new System.Action<DenAccessoryDataObject>((DenAccessoryDataObject loadedAsset) =>
                {
                    dataObject = loadedAsset;
                }),null,QualityLevel.Default, false, false, false));

        // Without the data asset, no colliders, Touchable, spawned objects or actions are set up.
        if (dataObject == null)
        {
            Dbg.LogError("Data NOT FOUND for " + def.defName);
            yield break;
        }

        // BoxCollider
        boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.center = dataObject.collisionCenter;
        boxCollider.size = dataObject.collisionSize;
        boxCollider.isTrigger = true;
        Dbg.Log("BoxCollider Info - Center (" + boxCollider.center + ")  - Size (" + boxCollider.size + ")");
        // Sphere Collider
        SphereCollider sc = gameObject.AddComponent<SphereCollider>();
        // The radius stays 0 until SpawnInteractive finds a socialInfo entry with a positive
        // interactiveRadius.
        sc.radius = 0;
        sc.isTrigger = true;
        sc.center = boxCollider.center;

        // MeshColliders and BoxCollider for stacking items
        meshColliders = gameObject.transform.GetAllChildMeshColliders();
        // Only the first bundled mesh collider becomes meshCollider; more than one is logged as an
        // error.
        if (meshColliders.Count > 0)
        {
            meshCollider = meshColliders[0];
            if (meshColliders.Count > 1)
            {
                Dbg.LogError("DenItem has multiple mesh collisions - this will cause a problem with stacking and climbing!");
            }
        }
        sphereCollider = sc;
        // Add a mesh collider for climbing
        if (meshCollider == null)
        {
            GetRenderers();
            for (int rendIter = 0; rendIter < _renderers.Count; ++rendIter)
            {
                SkinnedMeshRenderer smr = _renderers[rendIter] as SkinnedMeshRenderer;
                MeshCollider mc = _renderers[rendIter].gameObject.AddComponent<MeshCollider>();
                MeshFilter mf = _renderers[rendIter].gameObject.GetComponent<MeshFilter>();
                
                if (mc != null)
                {
                    if (smr != null)
                    {
                        mc.sharedMesh = smr.sharedMesh;
                    }
                    else if (mf != null)
                    {
                        mc.sharedMesh = mf.sharedMesh;
                    }
                    if (meshCollider == null)
                    {
                        meshCollider = mc;
                    }
                }
            }
        }

        // Can't stack or climb? Remove extra mesh colliders
        if (def.canClimb == false && def.canStackOn == false)
        {
            for (int rendIter = 0; rendIter < _renderers.Count; ++rendIter)
            {
                // Mesh Collider for rendering - this doesn't give us climbing and stacking
                MeshCollider mc = _renderers[rendIter].gameObject.GetComponent<MeshCollider>();
                if (mc != null)
                {
                    UnityEngine.Object.Destroy(mc);
                }
            }
            for (int colliderIter = 0; colliderIter < meshColliders.Count; ++colliderIter)
            {
                // Mesh colliders from character bundle - this gives us climbing and stacking
                Object.Destroy(meshColliders[colliderIter]);
            }
            if (meshCollider != null)
            {
                UnityEngine.Object.Destroy(meshCollider);
            }
        }

        // Touchable
        Touchable tb = gameObject.AddComponent<Touchable>();
        tb.isSelectable = true;
        tb.isDraggable = true;
        tb.isRotatable = true;
        tb.timeBeforeDrag = 0.0f;
        tb.passThroughToWorldOnDrag = true;
        // Stackable items use the DenStackables touch layer and all others use DenItems.
        if (def.canStack)
        {
            tb.usesTouchLayerName = "DenStackables";
        }
        else
        {
            tb.usesTouchLayerName = "DenItems";
        }
        // touchable is assigned only after the end-of-frame wait, so it stays null until then.
        yield return new WaitForEndOfFrame();
        touchable = tb;

        // Spawn in item specific attachments and social actions
        if (_isInStore == false)
        {
            SpawnInteractive();
            SpawnAttachments();

            // Setup perch points
            List<Transform> perches = gameObject.transform.FindChildrenByName("attach");
            if (perches.Count > 0)
            {
                perchPoints = perches;
            }
        }

        // Drops any actors that trigger events collected before setup finished.
        ClearInteractiveActors();
        AddSocialActions();
        ResetAnimation();
        
        // Also applies the den item collision layer to the colliders and spawned children added
        // above.
        gameObject.SetLayerRecursively(GetLayer.DenItemCollision(false));

    }
    /// <summary>
    /// With a single perch, it returns that perch whatever the touch position. With several, it
    /// projects each perch through the player camera to viewport space and then through the HUD
    /// camera to screen space, and picks the one nearest the touch; the projected z, the depth from
    /// the player camera, also counts in the distance. Example: perches at screen (100,100) and
    /// (400,300) at equal depth, touch at (120,110): distances are about 22 and 332, so index 0
    /// wins. It returns false with zeroes when there are no perches, the pick is null or nothing is
    /// nearer than 999.
    /// </summary>
    public bool GetPerchPointPosition(Vector3 inTouchPosition, out Vector3 outPoint, out float outRotationY)
    {
        if (this.perchPoints != null)
        {
            if (this.perchPoints.Count == 1)
            {
                if (perchPoints[0] != null)
                {
                    outPoint = perchPoints[0].position;
                    outRotationY = perchPoints[0].eulerAngles.y;
                    return true;
                }
            }
            else
            {
                int index = -1;
                float closestDist = 999;
                for (int i = 0; i < perchPoints.Count; ++i)
                {
                    Vector3 viewPoint = PlayerCamera.instance.cachedCamera.WorldToViewportPoint(perchPoints[i].position);
                    viewPoint = UI_HUD_Camera.cam.ViewportToScreenPoint(viewPoint);

                    float dist = Vector3.Distance(inTouchPosition, viewPoint);
                    if (dist < closestDist)
                    {
                        closestDist = dist;
                        index = i;
                    }
                }

                if (index != -1 && perchPoints[index] != null)
                {
                    outPoint = perchPoints[index].position;
                    outRotationY = perchPoints[index].eulerAngles.y;
                    return true;
                }
            }

        }

        outRotationY = 0;
        outPoint = Vector3.zero;
        return false;
    }
    /// <summary>
    /// Initialize calls this once, and the list is not cleared first, so each call appends. Action
    /// IDs that have no def are skipped.
    /// </summary>
    void AddSocialActions()
    {
        if (dataObject != null && dataObject.socialInfo.Count > 0)
        {
            for (int siIter = 0; siIter < dataObject.socialInfo.Count; ++siIter)
            {
                for (int iaIter = 0; iaIter < dataObject.socialInfo[siIter].interactiveActions.Count; ++iaIter)
                {
                    AvatarActionDef actionDef = AvatarActionDef.GetDefWithDefID(dataObject.socialInfo[siIter].interactiveActions[iaIter].interactiveAction, true);
                    if (actionDef != null)
                    {
                        _socialActions.Add(actionDef.animationName.ToLower());
                    }
                }
            }
        }
    }
    /// <summary>
    /// Spawns the attachments once; a non-empty _attachedObjects means this already ran. A missing
    /// attach node falls back to the item root, and a missing object reference gives an empty
    /// GameObject, so indexes still line up with attachmentInfo.
    /// </summary>
    void SpawnAttachments()
    {
        if (_attachedObjects.Count > 0 || dataObject.attachmentInfo.Count == 0)
        {
            return;
        }

        GameObject spawnObject = null;

        for (int index = 0; index < dataObject.attachmentInfo.Count; ++index)
        {
            Transform attachNode = gameObject.transform.FindChildByName(dataObject.attachmentInfo[index].attachNodeName);
            if (attachNode == null)
            {
                // just use root - this may be ok for some items
                attachNode = gameObject.transform;
            }

            if (dataObject.attachmentInfo[index].objectReference == null)
            {
                Dbg.LogError("ObjectReference is NULL for " + denAccessoryInfo.def.defName + ". For Creating new GameObject");
                spawnObject = new GameObject("attachmentInfo");
            }
            else
            {
                spawnObject = SharedUtils.Instance(dataObject.attachmentInfo[index].objectReference) as GameObject;
            }
            spawnObject.name = gameObject.name + "attachmentInfo";
            spawnObject.transform.parent = attachNode;
            spawnObject.transform.localPosition = dataObject.attachmentInfo[index].localPosition;
            spawnObject.transform.localEulerAngles = dataObject.attachmentInfo[index].localRotation;

            // EBOOK and MINIGAME_CLAW each add their splash component; other values add nothing.
            switch (dataObject.attachmentInfo[index].customLogic)
            {
                case DenAccessoryDataObject.ECustomLogic.EBOOK:
                {
                    EBookSplash book = spawnObject.AddComponent<EBookSplash>();
                    book.returnSpawnPoint = null;
                    break;
                }
                case DenAccessoryDataObject.ECustomLogic.MINIGAME_CLAW:
                {
                    MiniGameSplash miniGames = spawnObject.AddComponent<MiniGameSplash>();
                    miniGames.miniGameID = "28623";
                    miniGames.returnSpawnPoint = null;
                    break;
                }

            }

            _attachedObjects.Add(spawnObject);
        }



    }
    public override void MUpdate()
    {
        base.MUpdate();
        
        // Shadows are cast only while the item is at most one unit above the local avatar's
        // offsetBase. Example: base at y 2, an item at 2.8 casts and one at 3.5 does not. Without
        // a local avatar the setting is left as it is.
        if (Avatar_Local.instance != null)
        {
            IsCastingShadow = gameObject.transform.position.y <= Avatar_Local.instance.Mesh.offsetBase.position.y + 1;
        }

        // While customizing, attachments that have custom logic are hidden; the index check skips
        // entries that have no spawned object.
        bool customizing =SingletonManagerBase<DenManager>.instance != null && SingletonManagerBase<DenManager>.instance.Customizing;
        if (dataObject != null)
        {
            for (int i = 0; i < dataObject.attachmentInfo.Count; ++i)
            {
                if (i < _attachedObjects.Count &&
                    _attachedObjects[i] != null &&
                    dataObject.attachmentInfo[i].customLogic != DenAccessoryDataObject.ECustomLogic.NONE)
                {
                    SharedUtils.SetActive(_attachedObjects[i], !customizing);
                }
            }
        }

        UpdateInteractive();
    }
    /// <summary>
    /// Counts the actors in the triggers whose current animation matches a social action, ignoring
    /// case; each actor counts once however many names match. The order matters because
    /// UpdateSocialActions sets _interacting, which PlayAnimation reads in the same frame.
    /// </summary>
    void UpdateInteractive()
    {
        int interactiveActions = 0;
        for (int aIter = 0; aIter < _interactiveActors.Count; ++aIter)
        {
            ActorMesh actor = _interactiveActors[aIter];
            if (actor != null)
            {
                bool validAction = false;
                for (int saIter = 0; saIter < _socialActions.Count; ++saIter)
                {
                    if (actor.currentAnim.ToLower() == _socialActions[saIter])
                    {
                        validAction = true;
                        break;
                    }
                }
                if (validAction)
                {
                    ++interactiveActions;
                }
            }
        }

        UpdateSocialActions(interactiveActions);

        UpdateSitActions();

        PlayAnimation();

    }
    /// <summary>
    /// Initialize calls this after setup, and the trigger callbacks then refill the list.
    /// </summary>
    public void ClearInteractiveActors()
    {
        _interactiveActors.Clear();
    }
    /// <summary>
    /// Enter adds each actor once, even when it enters both triggers; OnTriggerStay adds it back if
    /// one Exit removed it while it is still inside the other.
    /// </summary>
    void OnTriggerEnter(Collider inCollider)
    {
        ActorMesh actorMesh = inCollider.gameObject.GetComponent<ActorMesh>();
        if (actorMesh != null && !_interactiveActors.Contains(actorMesh))
        {
            _interactiveActors.Add(actorMesh);
        }
    }

    void OnTriggerStay(Collider inCollider)
    {
        // Only one call is processed per distinct Time.time value. Later calls with the same time
        // return early, including those for other colliders, so some actors are only re-added on a
        // later step.
        if (Time.time <= _stayTimeStep)
        {
            return;
        }
        _stayTimeStep = Time.time;

        ActorMesh actorMesh = inCollider.gameObject.GetComponent<ActorMesh>();
        if (actorMesh != null && !_interactiveActors.Contains(actorMesh))
        {
            _interactiveActors.Add(actorMesh);
        }
    }

    void OnTriggerExit(Collider inCollider)
    {
        ActorMesh actorMesh = inCollider.gameObject.GetComponent<ActorMesh>();
        if (actorMesh != null)
        {

            _interactiveActors.Remove(actorMesh);
        }
    }
    /// <summary>
    /// Does nothing until SpawnInteractive has made one object per socialInfo entry. Each entry's
    /// object is active when its interactiveCount is positive and at least that many actors are
    /// doing a social action. With interactiveCount 2, one actor leaves it off and two turn it on;
    /// a count of 0 never activates it.
    /// </summary>
    void UpdateSocialActions(int inInteractiveActions)
    {
        if (dataObject == null)
        {
            return;
        }

        if (dataObject.socialInfo.Count == 0)
        {
            return; 
        }


        if (dataObject.socialInfo.Count != _interactiveObjects.Count)
        {
            return;
        }

        bool activate = false;

        // Pads the flags with false so there is one slot per socialInfo entry.
        while (_interacting.Count < dataObject.socialInfo.Count)
        {
            _interacting.Add(false);
        }

        for (int index = 0; index < dataObject.socialInfo.Count; ++index)
        {
            activate = dataObject.socialInfo[index].interactiveCount > 0 &&
                inInteractiveActions >= dataObject.socialInfo[index].interactiveCount;

            SharedUtils.SetActive(_interactiveObjects[index], activate);
            if (_interacting[index] != activate)
            {
                _interacting[index] = activate;
            }
        }
    }

    /// <summary>
    /// Checks each perch against each actor in the triggers. The local avatar plays the action with
    /// def ID "1855" when it stands within 0.1 of the perch in x and z, faces within 0.05 degrees
    /// of the perch's yaw, and has no current action or one whose animation is not what its mesh is
    /// playing. A remote avatar within 0.15 that plays that action's animation but faces 0.05
    /// degrees or more away has its rotation snapped to the perch yaw.
    /// </summary>
    void UpdateSitActions()
    {
        if (perchPoints != null)
        {
            for (int i = 0; i < perchPoints.Count; ++i)
            {
                for (int j = 0; j < _interactiveActors.Count; ++j)
                {
                    if (_interactiveActors[j] != null)
                    {
                        if (_interactiveActors[j].IsLocal())
                        {
                            if (Mathf.Abs(Avatar_Local.instance.Mover.transform.position.x - perchPoints[i].position.x) < 0.1
                                && Mathf.Abs(Avatar_Local.instance.Mover.transform.position.z - perchPoints[i].position.z) < 0.1)
                            {
                                if (Mathf.Abs(Avatar_Local.instance.Mover.transform.rotation.eulerAngles.y - perchPoints[i].rotation.eulerAngles.y) < 0.05 &&
                                    (Avatar_Local.instance.CurrentActionDef == null ||Avatar_Local.instance.CurrentActionDef.animationName.ToLower() != Avatar_Local.instance.Mesh.currentAnim.ToLower() ))
                                {
                                    Avatar_Local.instance.PlayerAction(AvatarActionDef.GetDefWithDefID("1855", true));
                                }
                            }

                        }
                        else
                        {
                            ActorBase avatar = _interactiveActors[j].GetComponent<ActorBase>();
                            if (Mathf.Abs(avatar.Mover.transform.position.x - perchPoints[i].position.x) < 0.15
                            && Mathf.Abs(avatar.Mover.transform.position.z - perchPoints[i].position.z) < 0.15)
                            {
                                if (!(Mathf.Abs(avatar.Mover.transform.rotation.eulerAngles.y - perchPoints[i].rotation.eulerAngles.y) < 0.05)
                                   && avatar.Mesh.currentAnim.ToLower() == AvatarActionDef.GetDefWithDefID("1855", true).animationName.ToLower())
                                {
                                    avatar.Mover.SnapRotationFromServer(perchPoints[i].rotation.eulerAngles.y);
                                }
    
                            }


                        }
                    }
                }
            }
        }

    }
    /// <summary>
    /// Enables or disables only the bundled mesh colliders. Entries already destroyed compare equal
    /// to null under Unity's object equality and are skipped. After DestroyMeshColliders the null
    /// list makes this a no-op.
    /// </summary>
    public void SetMeshColliders(bool inActive)
    {
        if (meshColliders == null)
        {
            return;
        }

        for (int index = meshColliders.Count - 1; index >= 0; --index)
        {
            if (meshColliders[index] == null)
            {
                continue;
            }
            if (meshColliders[index].enabled != inActive)
            {
                meshColliders[index].enabled = inActive;
            }
        }
    }
    /// <summary>
    /// Destroys the bundled mesh colliders and nulls the list.
    /// </summary>
    public void DestroyMeshColliders()
    {
        if (meshColliders == null)
        {
            return;
        }

        for (int index = meshColliders.Count - 1; index >= 0; --index)
        {
            UnityEngine.Object.Destroy(meshColliders[index]);
        }

        meshColliders.Clear();
        meshColliders = null;
    }
    /// <summary>
    /// Never interrupts a playing animation. With forceAnimate it starts again whenever playback
    /// stops; otherwise it plays when any social object is active. Nothing here stops playback;
    /// ResetAnimation does that.
    /// </summary>
    void PlayAnimation()
    {
        if (denAccessoryInfo != null)
        {
            if (_animation == null)
            {
                _animation = gameObject.GetComponentInChildren<Animation>();
            }

            if (_animation == null || _animation != null && _animation.isPlaying)
            {
                //Don't interrupt the animation if it's playing
                return;
            }

            if (dataObject != null && dataObject.forceAnimate)
            {
                _animation.Play();
            }
            else
            {

                for (int intIter = 0; intIter < _interacting.Count; ++intIter)
                {
                    if (_interacting[intIter])
                    {
                        _animation.Play();
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Runs once, since a non-empty _interactiveObjects means it already ran. The list is padded
    /// with nulls so each object lands at its socialInfo index. Objects start inactive until
    /// UpdateSocialActions turns them on.
    /// </summary>
    void SpawnInteractive()
    {
        if (_interactiveObjects.Count > 0 || dataObject == null)
        {
            return;
        }

        if (dataObject.socialInfo.Count == 0)
        {
            return;
        }
        while (_interactiveObjects.Count < dataObject.socialInfo.Count)
        {
            _interactiveObjects.Add(null);
        }
        GameObject spawnObject = null;
        for (int index = 0; index < dataObject.socialInfo.Count; ++index)
        {
            Transform attachNode = gameObject.transform.FindChildByName(dataObject.socialInfo[index].attachNodeName);
            if (attachNode == null)
            {
                // just use root - this may be ok for some items
                attachNode = gameObject.transform;
            }

            if (dataObject.socialInfo[index].objectReference == null)
            {
                Dbg.LogError("ObjectReference is NULL for " + denAccessoryInfo.def.defName + ". For Creating new GameObject");

                spawnObject = new GameObject("socialInfo");
            }
            else
            {

                spawnObject = SharedUtils.Instance(dataObject.socialInfo[index].objectReference) as GameObject;
            }
            spawnObject.name = gameObject.name + "socialInfo";
            spawnObject.transform.parent = attachNode;
            spawnObject.transform.localPosition = dataObject.socialInfo[index].localPosition;
            spawnObject.transform.localEulerAngles = dataObject.socialInfo[index].localRotation;
           
            switch (dataObject.socialInfo[index].customLogic)
            {
                case DenAccessoryDataObject.ECustomLogic.EBOOK:
                    {
                        EBookSplash book = spawnObject.AddComponent<EBookSplash>();
                        book.returnSpawnPoint = null;
                        break;
                    }
                case DenAccessoryDataObject.ECustomLogic.MINIGAME_CLAW:
                    {
                        MiniGameSplash miniGames = spawnObject.AddComponent<MiniGameSplash>();
                        miniGames.miniGameID = "28623";
                        miniGames.returnSpawnPoint = null;
                        break;
                    }
            }
            // Every entry with a positive interactiveRadius sets the one shared sphere, so the
            // last such entry decides the radius.
            if (sphereCollider != null && dataObject.socialInfo[index].interactiveRadius > 0)
            {
                sphereCollider.radius = dataObject.socialInfo[index].interactiveRadius;
                sphereCollider.enabled = false;
                sphereCollider.enabled = true;
            }

            SharedUtils.SetActive(spawnObject, false);


            _interactiveObjects[index] = spawnObject;
        }
    }
    #region TOUCHABLE_CALLBACKS
    /// <summary>
    /// Outside customizing mode, and only while the local avatar moves freely in the world, a touch
    /// sends the avatar to the perch nearest the touch.
    /// </summary>
    public void TouchStart(Touchable inTouchable)
    {
        if (SingletonManagerBase<DenManager>.instance.Customizing ||
        Avatar_Local.instance == null ||
        Avatar_Local.instance.Mover.State != ActorMoverState.MoveInWorld)
        {
            return;
        }

        // Normal Mode - Move to Perch Point
        Vector3 pos;
        float rotY;
        if (GetPerchPointPosition(inTouchable.currentTouchPos, out pos, out rotY))
        {
            Avatar_Local.instance.NavigateToPos(pos, rotY);
        }
    }
    /// <summary>
    /// Same behavior as TouchStart, triggered by hover.
    /// </summary>
    public void TouchHoverStart(Touchable inTouchable)
    {
        if (SingletonManagerBase<DenManager>.instance.Customizing ||
            Avatar_Local.instance == null ||
            Avatar_Local.instance.Mover.State != ActorMoverState.MoveInWorld)
        {
            return;
        }

        // Normal Mode - Move to Perch Point

        Vector3 pos;
        float rotY;
        if (GetPerchPointPosition(inTouchable.currentTouchPos, out pos, out rotY))
        {
            Avatar_Local.instance.NavigateToPos(pos, rotY);
        }
    }
    /// <summary>
    /// In customizing mode, resets the drag delay to zero and hands this item to DenItemManager as
    /// the one being edited.
    /// </summary>
    public void TouchSelect(Touchable inTouchable)
    {
        if (SingletonManagerBase<DenManager>.instance.Customizing == false)
        {
            return;
        }

        inTouchable.timeBeforeDrag = 0.0f;

        SingletonManagerBase<DenItemManager>.instance.TouchDenItem(this);
    }
    /// <summary>
    /// Runs in every mode, unlike the other customizing callbacks.
    /// </summary>
    public void TouchDeselect(Touchable inTouchable)
    {
        SingletonManagerBase<DenItemManager>.instance.ResetDenItem();
    }
    public void TouchRelease(Touchable inTouchable)
    {
        if (SingletonManagerBase<DenManager>.instance.Customizing == false)
        {
            return;
        }

        SingletonManagerBase<DenItemManager>.instance.ReleaseDenItem();
    }
    public void TouchHold(Touchable inTouchable)
    {
        
        if (SingletonManagerBase<DenManager>.instance.Customizing == false)
        {
            return;
        }

        
    }
    public void TouchDragStart(Touchable inTouchable)
    {
        if (SingletonManagerBase<DenManager>.instance.Customizing == false)
        {
            return;
        }

        SingletonManagerBase<DenItemManager>.instance.DragDenItemStart();
    }
    public void TouchDrag(Touchable inTouchable)
    {
        if (SingletonManagerBase<DenManager>.instance.Customizing == false)
        {
            return;
        }

        SingletonManagerBase<DenItemManager>.instance.DragDenItem();
    }
    /// <summary>
    /// Both drag release and plain release end with ReleaseDenItem.
    /// </summary>
    public void TouchDragRelease(Touchable inTouchable)
    {
        if (SingletonManagerBase<DenManager>.instance.Customizing == false)
        {
            return;
        }

        SingletonManagerBase<DenItemManager>.instance.ReleaseDenItem();
    }
    public void TouchRotateStart(Touchable inTouchable)
    {
        if (SingletonManagerBase<DenManager>.instance.Customizing == false)
        {
            return;
        }

       
    }
    public void TouchRotate(Touchable inTouchable)
    {
        if (SingletonManagerBase<DenManager>.instance.Customizing == false)
        {
            return;
        }

       
    }
    public void TouchRotateRelease(Touchable inTouchable)
    {
        if (SingletonManagerBase<DenManager>.instance.Customizing == false)
        {
            return;
        }

      
    }
    #endregion
}
