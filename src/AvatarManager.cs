/*
 * Keeps one in-scene actor for each connected user and routes network avatar messages to those
 * actors. Init preloads an actor prefab for every chart entry, keyed by defID. MStart then
 * subscribes the handlers to dispatcher messages. Created actors are parented under a lazily built
 * "Actors" hierarchy and registered in a dictionary keyed by server user id, which most static
 * helpers use to find the target actor. Remove requests that arrive while creations are still
 * pending are parked in a queue. Clear, a room join or a lost connection tears everything down and
 * bumps a generation counter, so in-flight creations stop touching the counters.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AvatarManager : SingletonManagerBase<AvatarManager> {

    #region Create Actors

    // Preloader
    static Dictionary<string, GameObject> _actorToBundleIDDefIDPrefabDict = new Dictionary<string, GameObject>(); // AvatarActorDef.defID to GameObject
    /// <summary>
    /// Looks up a preloaded prefab, so DownloadActorPrefabs must have finished first. An id that
    /// was never loaded logs an error and returns null, and both creation paths treat null as
    /// failure.
    /// </summary>
    static GameObject GetActorPrefabWithDefID(string inActorPrefabDefID) {
        if (_actorToBundleIDDefIDPrefabDict.ContainsKey(inActorPrefabDefID)) {
            return _actorToBundleIDDefIDPrefabDict[inActorPrefabDefID];
        }
        else {
            Dbg.LogError("ActorPrefab requested but not downloaded: " + inActorPrefabDefID);
            return null;
        }
    }
    /// <summary>
    /// Loads each actor prefab in chart order and waits for each bundle before starting the next.
    /// The load callback writes into loadedActorPrefab, which is read after the coroutine yields
    /// back. Only non-null results are cached, and the first prefab stored for a defID wins over
    /// any duplicate.
    /// </summary>
    IEnumerator DownloadActorPrefabs() {
        GameObject loadedActorPrefab = null;

        // Actors
        List<AvatarActorDef> actorList = AvatarActorChartData.instance.defList;
        for (int i = 0; i < actorList.Count; i++) {
            AvatarActorDef cActorDef = actorList[i];
            // The arguments after the callback are passed through unchanged to the bundle loader.
            // Their meaning depends on BundleManager.
            yield return GCR.instance.StartCoroutine(BundleManager.instance.LoadBundledAssetAtPath<GameObject>(cActorDef.fullBundleID, delegate (GameObject loadedAsset) { loadedActorPrefab = loadedAsset; }, null, QualityLevel.Default, false, true, false));
            if (loadedActorPrefab != null && !_actorToBundleIDDefIDPrefabDict.ContainsKey(cActorDef.defID)) {
                _actorToBundleIDDefIDPrefabDict.Add(cActorDef.defID, loadedActorPrefab);
            }
        }

    }
    #endregion

    #region Actor and Avatar Groups and Properties

    /// <summary>
    /// The group getters below each call BuildActorGroup first, so reading any of them creates the
    /// whole hierarchy on first use and again after Clear has nulled _actorGroup.
    /// </summary>
    private Transform _actorGroup;
    public Transform ActorGroup {
        get {
            BuildActorGroup();
            return _actorGroup;
        }
    }

    private Transform _avatarGroup;
    public Transform AvatarGroup {
        get {
            BuildActorGroup();
            return _avatarGroup;
        }
    }

    private Transform _localGroup;
    public Transform LocalGroup {
        get {
            BuildActorGroup();
            return _localGroup;
        }
    }

    private Transform _petGroup;
    public Transform PetGroup {
        get {
            BuildActorGroup();
            return _petGroup;
        }
    }

    private Transform _miniGameGroup;
    public Transform MiniGameGroup {
        get {
            BuildActorGroup();
            return _miniGameGroup;
        }
    }

    /// <summary>
    /// Uses _actorGroup as the built flag, so the child groups are only rebuilt when the root is
    /// missing. The root is created first and moved to the top of the scene root list.
    /// </summary>
    void BuildActorGroup() {
        if (_actorGroup != null) {
            return;
        }

        var newGroup = new GameObject("Actors");
        newGroup.transform.SetAsFirstSibling();
        _actorGroup = newGroup.transform;

        newGroup = new GameObject("NetworkedAvatars");
        _avatarGroup = newGroup.transform;

        newGroup = new GameObject("LocalPlayer");
        _localGroup = newGroup.transform;

        newGroup = new GameObject("Pets");
        _petGroup = newGroup.transform;

        newGroup = new GameObject("MiniGame");
        _miniGameGroup = newGroup.transform;
        
        // These four groups are marked so that they survive level loads.
        _actorGroup.gameObject.AddComponent<DoNotDestroyOnLoad>();
        _avatarGroup.gameObject.AddComponent<DoNotDestroyOnLoad>();
        _localGroup.gameObject.AddComponent<DoNotDestroyOnLoad>();
        _petGroup.gameObject.AddComponent<DoNotDestroyOnLoad>();

        // Children are attached before ordering them. Each SetAsFirstSibling call pushes earlier
        // ones down, so the final child order under Actors is LocalPlayer, NetworkedAvatars, Pets,
        // MiniGame.
        _localGroup.parent = _actorGroup;
        _avatarGroup.parent = _actorGroup;
        _petGroup.parent = _actorGroup;
        _miniGameGroup.parent = _actorGroup;

        _miniGameGroup.SetAsFirstSibling();
        _petGroup.SetAsFirstSibling();
        _avatarGroup.SetAsFirstSibling();
        _localGroup.SetAsFirstSibling();
    }

    /// <summary>
    /// Maps an actor's declared parent group to its transform, building the hierarchy if needed. An
    /// unknown enum value logs an error and falls back to the root Actors group, so the actor is
    /// still parented somewhere.
    /// </summary>
    public Transform GetActorGroupTransform(ActorBase.ActorParentGroup inGroup) {
        switch (inGroup) {
            case ActorBase.ActorParentGroup.Actor:
                return ActorGroup;
            case ActorBase.ActorParentGroup.Avatar:
                return AvatarGroup;
            case ActorBase.ActorParentGroup.AvatarLocal:
                return LocalGroup;
            case ActorBase.ActorParentGroup.Pet:
                return PetGroup;
            case ActorBase.ActorParentGroup.MiniGame:
                return MiniGameGroup;
            default:
                Dbg.LogError("Unknown actor group parent: " + inGroup);
                return ActorGroup;
        }
    }

    #endregion

    #region Nav Mesh Avatar Creation

    /// <summary>
    /// Initialisation completes only after every actor prefab has been attempted, which is what
    /// makes the later creation lookups succeed.
    /// </summary>
    public override IEnumerator Init() {
        yield return GCR.instance.StartCoroutine(DownloadActorPrefabs());
    }

    public override void MStart() {
        base.MStart();
        // Each server message name is bound to one handler. "Network.ilu" and "Network.ilc" share
        // OnItemsInUse, and both a room join and a lost connection end in Clear.
        MessageDispatcher.AddListener("Network.ac", OnAvatarCreate);
        MessageDispatcher.AddListener("Network.ar", OnAvatarRemove);
        MessageDispatcher.AddListener("Network.ad", OnAvatarData);
        MessageDispatcher.AddListener("Network.as", OnAvatarSwitch);
        MessageDispatcher.AddListener("Network.ak", OnAvatarKill);
        MessageDispatcher.AddListener("Network.ii", OnInventory);
        MessageDispatcher.AddListener("Network.ilu", OnItemsInUse);
        MessageDispatcher.AddListener("Network.ilc", OnItemsInUse);
        MessageDispatcher.AddListener("Network.rj", OnJoinRoom);
        MessageDispatcher.AddListener("Network.OnSfsConnectionLost", OnLogout);
        MessageDispatcher.AddListener("Network.ucpvp", OnHostPVP);
    }

    #endregion

    #region Avatar Management

    /// <summary>
    /// This is the registry of live actors by server user id. Entries with id -1 are never added.
    /// DestroyByUserId, RemoveBySfsUserId and Clear take entries out, and the message helpers below
    /// only affect actors found here.
    /// </summary>
    private Dictionary<int, ActorBase> _avatarsBySfsUserId = new Dictionary<int, ActorBase>(); //visual objects which represent remote users

    public ICollection<ActorBase> Avatars { get { return _avatarsBySfsUserId.Values; } }

    // must process remove queue or else we will orphan objects!
    private HashSet<int> _removeQueueByUserId = new HashSet<int>();

    private List<AvatarCreateQueueItem> _avatarCreateQueue = new List<AvatarCreateQueueItem>();

    /// <summary>
    /// Counts OnAvatarCreateRoutine instances still in progress. When it returns to zero, the
    /// queued removals are applied.
    /// </summary>
    private int _creatingAvatarCount = 0;

    /// <summary>
    /// Incremented by Clear. A creation routine compares it against the value it captured at start,
    /// so that routines started before a Clear do not decrement the counter that Clear has already
    /// reset to zero.
    /// </summary>
    private int _clearGeneration = 0;

    private class AvatarCreateQueueItem {
        public Avatar_Network avatarObject;

        public ActorInfo actorInfo;
        public Vector3 lastPosition;
        public Quaternion lastRotation;

        public string actionDefID;

        public void Create() {
        }

    }

    /// <summary>
    /// Unpacks the create message and hands the work to a coroutine, so the dispatcher call returns
    /// at once. The keys avInfo, pos, rot and actionDefId must all be present with those types, or
    /// the casts throw.
    /// </summary>
    void OnAvatarCreate(IMessage inMsg) {
        if (debugVerbose) {
            Dbg.Log("OnAvatarCreate");
        }

        var data = (DictionaryMessage) inMsg;
        var avInfo = (ActorInfo) data["avInfo"];
        var pos = (Vector3) data["pos"];
        var rot = (Quaternion) data["rot"];
        var actionDefID = (string)data["actionDefId"];

        GCR.instance.StartCoroutine(OnAvatarCreateRoutine(avInfo, pos, rot, actionDefID));
    }

    /// <summary>
    /// The counter is raised before the first yield, so a removal arriving during the random delay
    /// or during the asset load sees a pending creation and is queued.
    /// </summary>
    IEnumerator OnAvatarCreateRoutine(ActorInfo inInfo, Vector3 inPos, Quaternion inRot, string inActionDefID) {
        _creatingAvatarCount++;
        int generation = _clearGeneration;

        //create users who enter within a delay so they don't all enter at once.
        yield return new WaitForSeconds(UnityEngine.Random.value * 2);

        // After the actor exists, the optional action is played only when there is a mesh and the
        // id is neither empty, "-1" nor "0". An unknown action id is ignored because the def
        // lookup returns null.
        yield return GCR.instance.StartCoroutine(CreateNetworked(inInfo, inPos, inRot, delegate(ActorBase avatarBase) {
            var actor = avatarBase;
            if (actor && actor.Mesh != null && !string.IsNullOrEmpty(inActionDefID) && inActionDefID != "-1" && inActionDefID != "0") {
                var def = ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID(inActionDefID);
                if (def != null) {
                    actor.Mesh.PlayAnim(def.animationName, false, false);
                }
            }
        }));

        // If Clear ran while this routine was waiting, the generation no longer matches, so the
        // routine stops. For example, it captured 3 but Clear raised the counter to 4, and the
        // reset counter is left untouched.
        if (generation != _clearGeneration) {
            yield break;
        }
        // Only the last finishing creation drains the queue. With three creations in flight, the
        // queued removals run when the third one completes.
        _creatingAvatarCount--;
        if (_creatingAvatarCount == 0) {
            ProcessRemoveQueue();
        }

    }

    /// <summary>
    /// Tries to destroy at once. If the user has no registered actor yet, for example because
    /// creation is still in its delay, the id is queued and retried by ProcessRemoveQueue.
    /// </summary>
    void OnAvatarRemove(IMessage inMsg) {
        var data = (DataMessage) inMsg;
        var userId = (int)data.data;

        if (debugVerbose) {
            Dbg.Log("Avatar Remove: " + userId);
        }

        if (!DestroyByUserId(userId)) {
            if (debugVerbose) {
                Dbg.Log("Queue Avatar Remove");
            }
            _removeQueueByUserId.Add(userId);
        }
    }


/// <summary>
/// Retries every queued removal once, then empties the queue whether or not each retry succeeded.
/// An id that still has no actor is dropped after the optional warning.
/// </summary>
void ProcessRemoveQueue() {
        if (debugVerbose) {
            Dbg.LogWarning("Process Remove Queue");
        }
        foreach (var sfsUserId in _removeQueueByUserId) {
            if (debugVerbose) {
                Dbg.LogWarning("Destroy Avatar: " + sfsUserId);
            }
            if (!DestroyByUserId(sfsUserId)) {
                if (debugVerbose) {
                    Dbg.LogWarning(" --- DID NOT REMOVE!!!!");
                }
            }
        }

        _removeQueueByUserId.Clear();
    }

    /// <summary>
    /// Spawns an unnetworked test avatar with random looks. It picks a point up to 10 units away on
    /// x and z from the local player and snaps it to the nav mesh within 50 units, using area mask
    /// 1. The result is never added to the user-id registry.
    /// </summary>
    public static void CreateSpeedTestDummy() {
        var dummyUser = UserInfo.Create("Dummy", UserNameStatus.Moderated, -1);

        var randomAvatarInfo = AvatarInfo.CreateRandom();
        randomAvatarInfo.userInfo = dummyUser;

        var avPos = Avatar_Local.instance.transform.position;
        // Each axis offset is drawn from -10 to 10. For example, a local player at x=5 with an
        // offset of -3 gives x=2, while y keeps the player's height.
        avPos = new Vector3( (Random.Range(-10f, 10f) + avPos.x), avPos.y, (Random.Range(-10f, 10f) + avPos.z));
        NavMeshHit hit;
        NavMesh.SamplePosition(avPos, out hit, 50.0f, 1);
        avPos = hit.position;

        var avRot = Avatar_Local.instance.transform.rotation;

        var avatarBase = CreateAvatarNow("27979", randomAvatarInfo, avPos, avRot, null);
    }

    /// <summary>
    /// Instantiates the prefab synchronously and returns before the avatar's textures finish
    /// loading. Completion is reported only through inFinishedUpdateCallback. A missing prefab logs
    /// an error and returns null, and nothing is registered.
    /// </summary>
    public static ActorBase CreateAvatarNow(string inActorPrefabDefID, ActorInfo inAvatarInfo, Vector3 inPosition, Quaternion inRotation, System.Action<ActorInfo> inFinishedUpdateCallback) {
        var loadedActor = GetActorPrefabWithDefID(inActorPrefabDefID);
        if (loadedActor == null) {
            Dbg.LogError("Unabled to create Actor with ID: " + inActorPrefabDefID);
            return null;
        }

        // The prefab root must carry an ActorBase component, because every following line
        // dereferences the result of GetComponent.
        var nGO = Instantiate(loadedActor, inPosition, inRotation) as GameObject;
        var nAvatarBase = nGO.GetComponent<ActorBase>();
        nAvatarBase.gameObject.name = "(" + loadedActor.name + ") "+ inAvatarInfo.LocalizedName;

        nAvatarBase.transform.parent = SingletonManagerBase<AvatarManager>.instance.GetActorGroupTransform(nAvatarBase.parentGroup);

        // Subscribe to updates of textures being loaded
        nAvatarBase.UpdateAvatarInfo(inAvatarInfo, nAvatarBase.textureQuality, nAvatarBase.shaderQuality, inFinishedUpdateCallback);

        return nAvatarBase;
    }

    /// <summary>
    /// The same creation as CreateAvatarNow, but the coroutine ends only after UpdateAvatarInfo
    /// reports completion. inCallback then receives the finished actor. On a missing prefab,
    /// inCallback receives null and the coroutine ends at once.
    /// </summary>
    public static IEnumerator CreateAvatarAndWait(string inActorPrefabDefID, ActorInfo inAvatarInfo, Vector3 inPosition, Quaternion inRotation, System.Action<ActorBase> inCallback) {
        var loadedActor = GetActorPrefabWithDefID(inActorPrefabDefID);
        if (loadedActor == null) {
            Dbg.LogError("Unabled to create Actor with ID: " + inActorPrefabDefID);
            inCallback(null);
            yield break;
        }

        var nActor = Instantiate(loadedActor, inPosition, inRotation) as GameObject;
        var nAvatar = nActor.GetComponent<ActorBase>();
        nAvatar.gameObject.name = "(" + loadedActor.name + ") "+ inAvatarInfo.LocalizedName;

        nAvatar.transform.parent = SingletonManagerBase<AvatarManager>.instance.GetActorGroupTransform(nAvatar.parentGroup);

        bool finishedUpdate = false;

        nAvatar.UpdateAvatarInfo(inAvatarInfo, nAvatar.textureQuality, nAvatar.shaderQuality, delegate {
            finishedUpdate = true;
        });

        // Polls once per frame until the update callback sets the flag. The caller's callback
        // therefore only runs after that callback has fired.
        while (!finishedUpdate) {
            yield return null;
        }

        inCallback(nAvatar);
    }

    /// <summary>
    /// Create Networked.
    /// </summary>
    /// <param name="inAvInfo"> Av info. </param>
    /// <param name="inPosition"> In position. </param>
    /// <param name="inRotation"> In rotation. </param>
    /// <param name="avatarBaseCallback"> Avatar base. </param>
    /// <param name="avInfoCallback"> Av info. </param>
    public static IEnumerator CreateNetworked(ActorInfo inAvInfo, Vector3 inPosition, Quaternion inRotation, System.Action<ActorBase> avatarBaseCallback = null, System.Action<ActorInfo> avInfoCallback = null) {
        // See if user already controls this avatar
        var newAvatar = inAvInfo.userInfo.CurrentAvatar;
        // When the user already has an actor, that actor is reused without being re-registered,
        // and the callback and "AvatarCreated" still fire. Otherwise a new actor is built and
        // cached on the user info. It is registered under its server id unless that id is -1, and
        // a duplicate id replaces the old entry after logging an error.
        if (newAvatar == null) {
            yield return GCR.instance.StartCoroutine(CreateAvatarAndWait("22088", inAvInfo, inPosition, inRotation, delegate (ActorBase avatarBase) {
                    newAvatar = avatarBase;

                    // cache actor by info
                    inAvInfo.userInfo.CurrentAvatar = newAvatar;

                    if (newAvatar != null && inAvInfo.userInfo != null && inAvInfo.userInfo.sfsUserId != -1) {
                        if (SingletonManagerBase<AvatarManager>.instance.debugVerbose) {
                            Dbg.Log(" - add new avatar by sfsUserId: sfsUserId=" + inAvInfo.userInfo.sfsUserId);
                        }

                        // Overwriting, rather than using Add, avoids the exception Dictionary.Add
                        // throws on a duplicate key. The previous actor object is then no longer
                        // reachable through the registry.
                        if (SingletonManagerBase<AvatarManager>.instance._avatarsBySfsUserId.ContainsKey(inAvInfo.userInfo.sfsUserId)) {
                            Debug.LogError(inAvInfo.userInfo.sfsUserId + " is already in _avatarsBySfsUserId dictionary");
                            SingletonManagerBase<AvatarManager>.instance._avatarsBySfsUserId[inAvInfo.userInfo.sfsUserId] = newAvatar;
                        }
                        else {
                            SingletonManagerBase<AvatarManager>.instance._avatarsBySfsUserId.Add(inAvInfo.userInfo.sfsUserId, newAvatar);
                        }

                    }
                    else {
                        if (SingletonManagerBase<AvatarManager>.instance.debugVerbose) {
                            Dbg.Log(" - sfsUserId == -1??? " + inAvInfo.userInfo.sfsUserId);
                        }
                    }

                    if (avatarBaseCallback != null) {
                        avatarBaseCallback(newAvatar);
                    }	

                    // The broadcast goes out even when creation failed, in which case the avatar
                    // value is null.
                    MessageDispatcher.SendDictionaryMessage("AvatarCreated", new object[] { 
                        "avatar", newAvatar
                    });

                }));
        }
        else {
            if (SingletonManagerBase<AvatarManager>.instance.debugVerbose) {
                Dbg.Log(" - av already exists!");
            }

            if (avatarBaseCallback != null) {
                avatarBaseCallback(newAvatar);
            }	

            MessageDispatcher.SendDictionaryMessage("AvatarCreated", new object[] { 
                "avatar", newAvatar
            });
        }
    }

    /// <summary>
    /// Create local user.
    /// </summary>
    /// <param name="inPosition"> In position. </param>
    /// <param name="inRotation"> In rotation. </param>
    /// <param name="avatarBaseCallback"> Avatar base. </param>
    /// <param name="avInfoCallback"> Av info. </param>
    public static IEnumerator CreateLocal(Vector3 inPosition, Quaternion inRotation, System.Action<ActorBase> avatarBaseCallback = null, System.Action<ActorInfo> avInfoCallback = null) {

        // Destroys any previous local player before building a new one. The actor is created from
        // UserInfo.Me.User's current avatar info, and that info is persisted locally and in the
        // account list before the new actor is built.
        if (Avatar_Local.instance) {
            Destroy(Avatar_Local.instance.gameObject);
        }

        if (UserInfo.Me.User == null) {
            // So that local avatars can be created even when not logged in
            NetworkManager.SetServerMode(ServerMode.FakeServer);
            NetworkManager.Connect();
        }

        AvatarInfo avInfo = UserInfo.Me.User.CurrentAvInfo;

        // Saves only a non-empty serialisation. An empty string leaves the previously stored
        // "last-avatar" value in place.
        var avString = avInfo.ToBase64String();
        if (!string.IsNullOrEmpty(avString)) {
            LocalSaveManager.SetString("last-avatar", avString);
            AccountListManager.instance.SaveAvatarInfo(avInfo);
        }

        Avatar_Local tCreatedAvatar = null;

        // The created actor is cast to Avatar_Local. If the prefab's component is some other
        // ActorBase, the cast yields null, which is logged, and that null is still stored as the
        // current avatar and as Avatar_Local.instance.
        yield return GCR.instance.StartCoroutine(CreateAvatarAndWait("22086", avInfo, inPosition, inRotation, delegate (ActorBase avatarBase) {
                tCreatedAvatar = avatarBase as Avatar_Local;


                if (tCreatedAvatar == null) {
                    Dbg.LogError("localPlayer is NULL!");
                }

                avInfo.userInfo.CurrentAvatar = tCreatedAvatar;

                Avatar_Local.instance = tCreatedAvatar; 

                // Registers the local player under its own server id so that id-based helpers such
                // as Teleport can find it in the registry. An id of -1, which is used before a
                // real login, is skipped.
                if (tCreatedAvatar != null && avInfo.userInfo.sfsUserId != -1) {
                    // As in the networked path, an existing entry for this id is
                    // overwritten.
                    SingletonManagerBase<AvatarManager>.instance._avatarsBySfsUserId[avInfo.userInfo.sfsUserId] = tCreatedAvatar;
                }

                if (avatarBaseCallback != null) {
                    avatarBaseCallback(tCreatedAvatar);
                }	
            }));
    }

    #endregion

    #region Avatar Messages

    /// <summary>
    /// Requests a switch to another owned avatar. The actor itself is only rebuilt when the server
    /// answers in OnAvatarSwitch. Choosing the current info, by reference, is a no-op. Null info,
    /// or an avatar the current level does not allow, shows a localized popup instead.
    /// </summary>
    public void AvatarSwitch(AvatarInfo avInfo) {
        if (object.ReferenceEquals(avInfo, UserInfo.Me.User.CurrentAvInfo)) {
            Dbg.LogWarning("Choosing avatar that I am");
            return;
        }

        // The two flags are computed separately only for the error log. They tell a null avatar
        // apart from one the level forbids.
        if (avInfo == null || !LevelManager.instance.currentLevelDef.IsAvatarAllowed(avInfo.defID)) {
            bool isNull = avInfo == null;
            bool notAllowed = avInfo != null && !LevelManager.instance.currentLevelDef.IsAvatarAllowed(avInfo.defID);
            Dbg.LogError("ManagerPopup! " + isNull + ", " + notAllowed);
            WindowManager.QueuePopupOK(LocalizationChartData.GetString("18824"), string.Empty, null, null);
            return;
        }

        // Local effects happen before the server replies: the list order changes, the viewer's
        // preview is destroyed and the name label is refreshed. The last-avatar save that follows
        // also runs without waiting for the server's reply.
        avInfo.userInfo.MoveAvatarToFront(avInfo);
        UI_AvatarViewer.instance.DestroyPlayer();
        AvatarXtHandler.RequestSwitchAvatar(avInfo.invId);
        UI_HUD.instance.UpdateUsernameLabel();

        var avString = avInfo.ToBase64String();
        if (!string.IsNullOrEmpty(avString)) {
            LocalSaveManager.SetString("last-avatar", avString);
            AccountListManager.instance.SaveAvatarInfo(avInfo);
        }
    }

    /// <summary>
    /// Data for the local user refreshes the rendered actor only when the message concerns the
    /// avatar currently worn, matched by inventory id. The treasure-hunt count is refreshed for any
    /// avatar of the local user. Every message, local or remote, ends by pushing the info to its
    /// registered actors.
    /// </summary>
    void OnAvatarData(IMessage inMsg) {
        DictionaryMessage data = inMsg as DictionaryMessage;

        var avInfo = (ActorInfo) data["avInfo"];

        if (avInfo.userInfo.sfsUserId == UserInfo.Me.User.sfsUserId) {
            if (avInfo.invId == avInfo.userInfo.CurrentAvInfo.invId) {
                // is current avatar
                if (avInfo.userInfo.CurrentAvatar) {
                    avInfo.userInfo.CurrentAvatar.UpdateAvatarInfo(avInfo);
                }
            }
            UI_HUD.instance.UpdateTreasureHuntCount();
        }

        avInfo.ApplyChangesToRegisteredActors();
    }

    /// <summary>
    /// Handles the server's answer to a switch request, and does nothing on failure. On success it
    /// updates the user's current info, and if the user has an actor it rebuilds that actor in
    /// place, renames it, refreshes its name bar and re-registers it.
    /// </summary>
    void OnAvatarSwitch(IMessage inMsg) { //response
        Dbg.Log("AvatarManager.OnSwitch");

        var dataMessage = (DictionaryMessage) inMsg;

        var success = (bool) dataMessage["success"];

        if (success) {
            AvatarInfo avInfo = (AvatarInfo) dataMessage["avInfo"];
            Dbg.Log(" - avatar: "+ avInfo.LocalizedName);

            avInfo.userInfo.CurrentAvInfo = avInfo;

            if (avInfo.userInfo.CurrentAvatar) {
                // The old registry entry is removed first, because the Add further down throws if
                // the id is still present.
                RemoveBySfsUserId(avInfo.userInfo.sfsUserId);

                avInfo.userInfo.CurrentAvatar.UpdateAvatarInfo(avInfo);
                avInfo.userInfo.CurrentAvatar.gameObject.name = avInfo.LocalizedName;
                avInfo.userInfo.CurrentAvatar.actorUI.UpdateNameBar();
                if (avInfo.userInfo.sfsUserId != -1) {
                    instance._avatarsBySfsUserId.Add(avInfo.userInfo.sfsUserId, avInfo.userInfo.CurrentAvatar);
                }
            }
            else {
                Dbg.LogWarning("Avatar not found when switching! " + avInfo.invId);
            }
        }
    }

    /// <summary>
    /// Handles a kill notice by only refreshing the HUD count. The message content is not read.
    /// </summary>
    void OnAvatarKill(IMessage inMsg) {
        UI_HUD.instance.UpdateTreasureHuntCount();
    }

    /// <summary>
    /// Refreshes accessories only for an actor found in the registry. Items for a user without a
    /// registered actor are ignored.
    /// </summary>
    void OnItemsInUse(IMessage inMsg) {
        if (instance.debugVerbose) {
            Dbg.Log("AvatarManager.OnItemList");
        }

        var response = (DictionaryMessage) inMsg;
        var avInfo = (ActorInfo) response["avInfo"];

        if (instance.debugVerbose) {
            Dbg.Log(" - avatar: "+ avInfo.LocalizedName);
        }

        ActorBase actor;
        if (_avatarsBySfsUserId.TryGetValue(avInfo.userInfo.sfsUserId, out actor)) {
            actor.UpdateAccessoriesFromInfo();
        }
    }

    /// <summary>
    /// Always acts on the local user's current actor, whatever the message holds, and does nothing
    /// before login or before that actor exists.
    /// </summary>
    void OnInventory(IMessage inMsg) {
        if (instance.debugVerbose) {
            Dbg.Log("AvatarManager.OnInventory");
        }

        if (UserInfo.Me.User != null && UserInfo.Me.User.CurrentAvatar != null) {
            if (instance.debugVerbose) {
                Dbg.Log(" - UpdateAccessoriesFromInfo");
            }

            UserInfo.Me.User.CurrentAvatar.UpdateAccessoriesFromInfo();
        }

    }

    #endregion

    #region Static Avatar Functions

    /// <summary>
    /// Only drops the registry entry and leaves the actor object alive. The id is resolved through
    /// UserInfo first, so an id that UserInfo does not know removes nothing even if it is
    /// registered.
    /// </summary>
    public static void RemoveBySfsUserId(int inSfsUserId) {
        var userInfo = UserInfo.GetBySfsUserId(inSfsUserId);
        if (userInfo != null && userInfo.sfsUserId != -1) {
            instance._avatarsBySfsUserId.Remove(userInfo.sfsUserId);
        }
    }

    /// <summary>
    /// Returns true when an actor was registered under the id, and false otherwise, which
    /// OnAvatarRemove uses to decide whether to queue the id.
    /// </summary>
    public static bool DestroyByUserId(int inUserId) {

        ActorBase actor;
        if (instance._avatarsBySfsUserId.TryGetValue(inUserId, out actor)) {
            // The entry is removed by the actor's own user id before the deferred destroy, so the
            // registry never hands out an actor that is waiting to be destroyed.
            instance._avatarsBySfsUserId.Remove(actor.userInfo.sfsUserId); //remove reference before queing destroy

            actor.DestroyAfterNavigationQueueFinished();

            // Clearing the user's cached actor makes a later CreateNetworked for this user build a
            // new actor rather than reuse the one being destroyed.
            actor.userInfo.CurrentAvatar = null;

            MessageDispatcher.SendDictionaryMessage("AvatarDestroyed", new object[] { 
                "avatar", actor
            });
            return true;
        }
        else {
            if (instance.debugVerbose) {
                Dbg.LogWarning("Attempt to destroy Avatar but avatar doesn't exist: sfsUserId=" + inUserId);
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the user's actor only when the user is known and has current avatar info. Otherwise
    /// it returns null, and the cached actor may itself be null.
    /// </summary>
    public static ActorBase GetByUserName(string inUserName) {
        var userInfo = UserInfo.GetByUserName(inUserName);
        if (userInfo != null && userInfo.CurrentAvInfo != null) {
            return userInfo.CurrentAvatar;
        }
        return null;
    }

    /// <summary>
    /// Resets the pending-creation count and bumps the generation so in-flight creations exit
    /// quietly. It then destroys every registered actor and the whole group hierarchy. Nulling
    /// _actorGroup makes the next group access rebuild it.
    /// </summary>
    public static void Clear() {
        instance._creatingAvatarCount = 0;
        instance._clearGeneration++;
        foreach (var actor in instance._avatarsBySfsUserId.Values) {
            if (actor != null && actor.gameObject != null) {
                Destroy(actor.gameObject);
            }
        }
        instance._avatarsBySfsUserId.Clear();
        // Reading ActorGroup here builds the hierarchy first if it was missing, so there is always
        // an object to destroy.
        Destroy(instance.ActorGroup.gameObject);
        instance._actorGroup = null;
    }

    void OnJoinRoom(IMessage inMsg) {
        Clear();
    }

    void OnLogout(IMessage inMsg) {
        Clear();
    }

    /// <summary>
    /// Handles hosting state for a registered user. "0" clears the state for anyone, including the
    /// local user. Any other def id is applied only to other users.
    /// </summary>
    void OnHostPVP(IMessage inMsg) {
        DictionaryMessage data = inMsg as DictionaryMessage;
        int sfsUserId = (int) data["sfsUserId"];
        string defID = (string) data["defID"];

        ActorBase avatar;
        if (_avatarsBySfsUserId.TryGetValue(sfsUserId, out avatar)) {
            if (defID == "0") {
                avatar.info.hostPvpDef = null;
                avatar.HideHostPVP();
            }
            else if (sfsUserId != UserInfo.Me.User.sfsUserId) { // Ignore our own defID message as we already loaded it
                avatar.info.hostPvpDef = ChartDataObject<MiniGameDef, MiniGameChartData>.GetDefWithDefID(defID);
                avatar.ShowHostPVP(avatar.info.hostPvpDef);
            }
        }
    }

    #endregion

    #region Avatar Messages

    /// <summary>
    /// Local chat always goes to the local player with no severity. Remote chat needs a user known
    /// to UserInfo and a registered actor, and is shown only outside minigame levels.
    /// </summary>
    public static void AddAvatarMessage(string inMsg, int inSfsUserId, ChatSeverity inSeverity) {
        if (instance.debugVerbose) {
            Dbg.Log("AddAvatarMessage: " + inMsg +" (u="+ inSfsUserId);
        }

        if (inSfsUserId == UserInfo.Me.User.sfsUserId) {
            Avatar_Local.instance.ShowChat(inMsg, ChatSeverity.None);
        }
        else {
            UserInfo userInfo = UserInfo.GetBySfsUserId(inSfsUserId);
            if (userInfo != null) {

                ActorBase actor = null;
                if (inSfsUserId != -1 && AvatarManager._instance._avatarsBySfsUserId.TryGetValue(userInfo.sfsUserId, out actor)) {
                    if (LevelManager.instance.currentLevelDef.levelType != ELevelType.MINIGAME) {
                        actor.ShowChat(inMsg, inSeverity);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true for the local user without playing anything, and true for a remote user only
    /// when the action was actually played. An unknown user, an unregistered actor, a minigame
    /// level or an unknown def id each return false.
    /// </summary>
    public static bool SetAvatarAction(string inActionDefID, int inSfsUserId) {
        if (instance.debugVerbose) {
            Dbg.Log("SetAvatarAction: " + inActionDefID +" (u="+ inSfsUserId);
        }

        if (inSfsUserId == UserInfo.Me.User.sfsUserId) {
            return true;
        }

        UserInfo userInfo = UserInfo.GetBySfsUserId(inSfsUserId);
        if (userInfo != null) {
            ActorBase actor = null;
            if (inSfsUserId != -1 && AvatarManager._instance._avatarsBySfsUserId.TryGetValue(userInfo.sfsUserId, out actor)) {
                if (LevelManager.instance.currentLevelDef.levelType != ELevelType.MINIGAME) {
                    AvatarActionDef actionDef = ChartDataObject<AvatarActionDef, AvatarActionChartData>.GetDefWithDefID(inActionDefID);
                    if (actionDef != null) {
                        actor.PlayerAction(actionDef);
                        return true;
                    }
                }
            }
        }

        return false;
    }


    /// <summary>
    /// The two special ids clear an emote instead of showing one. The def lookup at the top is used
    /// only for logging. Nothing happens for id -1 or inside minigame levels.
    /// </summary>
    public static bool SetAvatarEmote(string inDefID, int inSfsUserId, int inOptionalData) {
        AvatarEmoteDef def = null;
        if (inDefID != SpecialEmoteID.RemoveActiveEmote && inDefID != SpecialEmoteID.RemoveActivePersistentEmote) {
            def = ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID(inDefID);
            if (def != null) {
                Dbg.Log("SetAvatarEmote: " + def.defName);
            }
        }

        if (instance.debugVerbose) {
            Dbg.Log("SetAvatarEmote: " + inDefID +" (u="+ inSfsUserId);
        }

        ActorBase actor = null;
        if (inSfsUserId != -1 && LevelManager.instance.currentLevelDef.levelType != ELevelType.MINIGAME) {
            if (AvatarManager._instance._avatarsBySfsUserId.TryGetValue(inSfsUserId, out actor)) {
                if (inDefID == SpecialEmoteID.RemoveActiveEmote) {
                    actor.HideEmote();
                    actor.info.activeEmote = null;
                }
                else if (inDefID == SpecialEmoteID.RemoveActivePersistentEmote) {
                    actor.HidePersistentEmote();
                    actor.info.persistentEmote = null;
                }
                else {
                    AvatarEmoteDef actionDef = ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID(inDefID);
                    if (actionDef != null) {
                        // Persistent emotes are stored together with their data, and zero-duration
                        // emotes are stored as the active one. Emotes with any other duration are
                        // only shown, not stored. In all three cases the method returns true.
                        if (actionDef.isPersistent) {
                            actor.info.persistentEmote = actionDef;
                            actor.info.persistentEmoteData = inOptionalData;
                        }
                        else if (actionDef.duration == 0) {
                            actor.info.activeEmote = actionDef;
                        }
                        actor.ShowEmote(actionDef, inOptionalData);
                        return true;
                    }
                }
            } else {
                // Without a registered actor, a persistent or zero-duration emote is still written
                // to the user's current avatar info. This branch always returns false, because
                // nothing was shown.
                AvatarEmoteDef actionDef = ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>.GetDefWithDefID(inDefID);
                UserInfo userInfo = UserInfo.GetBySfsUserId(inSfsUserId);
                if (userInfo != null) {
                    ActorInfo avatarInfo = userInfo.CurrentAvInfo;
                    if (actionDef != null && avatarInfo != null) {
                        if (actionDef.isPersistent) {
                            avatarInfo.persistentEmote = actionDef;
                            avatarInfo.persistentEmoteData = inOptionalData;
                        }
                        else if (actionDef.duration == 0) {
                            avatarInfo.activeEmote = actionDef;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Starts a slide only for a user known to UserInfo who also has a registered actor. Any other
    /// id is ignored silently.
    /// </summary>
    public static void AttachToSlide(int inSfsUserId, string inSlideName) {
        if (instance.debugVerbose) {
            Dbg.Log("AttachToSlide: " + inSlideName +" (u="+ inSfsUserId +")");
        }

        UserInfo userInfo = UserInfo.GetBySfsUserId(inSfsUserId);
        if (userInfo != null) {
            ActorBase actor = null;
            if (inSfsUserId != -1 && AvatarManager._instance._avatarsBySfsUserId
            .TryGetValue(userInfo.sfsUserId, out actor)) {
                actor.Slide(inSlideName);
            }
        }
    }

    /// <summary>
    /// The local user is matched by id first, so the local player moves even if it is not in the
    /// registry. The position is set directly and then given as the navigation target, so the mover
    /// does not walk the actor away from the new point.
    /// </summary>
    public static void Teleport(int inUserId, Vector3 inPos) {
        ActorBase targetActor = null;

        if (inUserId == UserInfo.Me.User.sfsUserId) {
            targetActor = Avatar_Local.instance;
        }

        if (targetActor || AvatarManager.instance._avatarsBySfsUserId.TryGetValue(inUserId, out targetActor)) {
            targetActor.transform.position = inPos;
            targetActor.Mover.NavigateToPos(inPos);
        }
    }

    /// <summary>
    /// On an actor that is still inactive, the first path snaps it to the path's last point and
    /// activates it instead of walking there. That branch needs at least one point in inPath.
    /// </summary>
    public static void SetPath(int inUserId, Vector3[] inPath) {
        ActorBase targetActor = null;

        if (inUserId == UserInfo.Me.User.sfsUserId) { // ignore our own updates
            return;
        }

        if (AvatarManager.instance._avatarsBySfsUserId.TryGetValue(inUserId, out targetActor) && targetActor.Mover) {
            //snap pos upon first update
            if (targetActor.gameObject.activeSelf) {
                targetActor.Navigate(inPath);
            }
            else {
                Dbg.Log("First update, teleport! " + inPath[inPath.Length - 1]);
                targetActor.Mover.Teleport(inPath[inPath.Length - 1]);

                SharedUtils.SetActive(targetActor.gameObject, true);
            }
        }
        else {
            Dbg.LogWarning("Received update for non-existent user: " + inUserId);
        }
    }

	/// <summary>
	/// Applies a server rotation only to registered remote actors that have a Mover. Updates for
	/// the local user, or for unknown ids, are dropped silently.
	/// </summary>
	public static void SetAvatarRotation(int inUserId, float rotation) {		
		ActorBase targetActor = null;

		if (inUserId == UserInfo.Me.User.sfsUserId) { // ignore our own updates
			return;
		}

        if (AvatarManager.instance._avatarsBySfsUserId.TryGetValue(inUserId, out targetActor) && targetActor.Mover) {
            targetActor.SetRotationFromServer(rotation);
		}
	}

    #endregion
}
