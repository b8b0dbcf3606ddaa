/*
 * Shows one avatar through its own camera, rendering either into the HUD's avatar render texture
 * or straight to the screen, and publishes itself as the static instance while enabled. Refresh is
 * the entry point. It applies a theme, chooses the avatar info, spawns the avatar under
 * playerParent, sets the camera target, switches the viewer on and reloads the environment under
 * environmentParent. Each frame, MUpdate eases the camera FOV toward _desiredFOV, which the
 * zoom-to-fit coroutine sets from the avatar's body bounds, or which is reset to the FOV captured
 * at startup. The companion trigger class counts spins of the avatar, and eight spins before the
 * timer runs out play a dizzy animation that pauses the spin scripts for two seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_AvatarViewer : ManagedBehaviour
{
    /// <summary>
    /// Assigned in MOnEnable and cleared in MOnDisable; UI_Billboard and UI_AvatarViewer_SpinCheck
    /// read it.
    /// </summary>
    public static UI_AvatarViewer instance = null;

    /// <summary>
    /// MUpdate copies this into camViewer.enabled every frame, and it gates both the FOV easing and
    /// the dizzy check.
    /// </summary>
    public bool isOn = false;
    /// <summary>
    /// Set by Refresh from the theme; with ThemeSelection.none no case matches and the previous
    /// value stays.
    /// </summary>
    public bool renderToTexture;
    public ThemeSelection theme;
    public AvatarSizeSelection avatarSize;

    /// <summary>
    /// Yields null when there is no HUD, so SetRenderTexture then leaves the camera drawing to the
    /// screen.
    /// </summary>
    public RenderTexture renderTexture
    {
        get
        {
            if (UI_HUD.instance == null)
                return null;

            return UI_HUD.instance.renderTextureAvatarViewer;
        }
    }

    public Camera camViewer;
    public GameObject groupDressingRoom;
    public GameObject groupUserBG;
    public GameObject groupOnOff;
    public GameObject groupOnTreasureHunt;
    public Transform environmentParent;


    public enum ThemeSelection
    {
        buddyCard,
        dressingRoom,
        customizer,
        none
    }

    public enum AvatarSizeSelection
    {
        Large,
        Medium,
        Small
    }

    /// <summary>
    /// A tween plus the anchor transforms that the Move methods tween the camera toward; the
    /// top-right anchor comes in three versions chosen by avatarSize.
    /// </summary>
    [System.Serializable]
    public struct CameraMovement
    {
        public TweenTransform tween;
        public Transform transformCenter;
        public Transform transformRight;
        public Transform transformTopRight_SM;
        public Transform transformTopRight_MED;
        public Transform transformTopRight_LRG;
        public Transform transformTopCenter;
        public Transform transformPet;
    }

    public CameraMovement cam;

    // Attachment for the player
    public Transform playerParent;

    /// <summary>
    /// The mesh of spawnedAvatar, reparented under playerParent; DestroyPlayer clears both.
    /// </summary>
    public ActorMesh spawnedPlayer { get; private set; }
    public ActorBase spawnedAvatar { get; private set; }
    /// <summary>
    /// False from the start of a spawn until the spawn callback runs.
    /// </summary>
    public bool finishedSpawning { get; private set; }

    public AvatarInfo avatarInfo { get; private set; }

    private float _initialFOV = 0;
    /// <summary>
    /// Target of the per-frame FOV easing; set either by SetupBounds or to _initialFOV.
    /// </summary>
    private float _desiredFOV = 0;

    // For Dizzy Anim
    public bool spinCountCheck = true;
    /// <summary>
    /// Raised by AddToSpinCount and reset to zero by SetOn, by spinTimer expiring, or by
    /// PlayDizzyAnim.
    /// </summary>
    private int spinCount = 0;
    public List<UI_SpinWithMouse> currentSpinScripts = new List<UI_SpinWithMouse>();
    public TweenTransform tweenToZero;
    /// <summary>
    /// Counts down from 4 seconds after the first spin of a series.
    /// </summary>
    private float spinTimer = 0;

    public override void MOnEnable()
    {
        base.MOnEnable();
        instance = this;
    }

    /// <summary>
    /// Destroys the spawned avatar before clearing instance, so nothing spawned by the viewer is
    /// left behind.
    /// </summary>
    public override void MOnDisable()
    {
        base.MOnDisable();
        DestroyPlayer();
        instance = null;
    }    

    /// <summary>
    /// Snaps the camera to its centre anchor before recording the FOV, hides the on/off group and
    /// clears any environment left in the scene.
    /// </summary>
    public override void MAwake()
    {
        base.MAwake();

        SetToCenter();

        _initialFOV = camViewer.fieldOfView;

        SharedUtils.SetActiveUI(groupOnOff, false);
        SharedUtils.DestroyChildren( environmentParent );
        
    }

    public override void MUpdate()
    {
        base.MUpdate();

        camViewer.enabled = isOn;

        if (isOn)
        {

            // Exponential easing: with t = deltaTime * 4, at 60 fps each frame covers about 6.7%
            // of the remaining gap, so 60 toward 30 gives roughly 58 after one frame.
            camViewer.fieldOfView = Mathf.Lerp(camViewer.fieldOfView, _desiredFOV, Time.deltaTime * 4f);
        }
        DizzyUpdate();
    }

    /// <summary>
    /// Keeps the current theme.
    /// </summary>
    public void Refresh(AvatarInfo inInfo, bool inZoomToFit, QualityLevel inTextureQuality = QualityLevel.High, QualityLevel inShaderQuality = QualityLevel.High)
    {
        Refresh(inInfo, inZoomToFit, theme, inTextureQuality, inShaderQuality);
    }
    public void Refresh(AvatarInfo inInfo, bool inZoomToFit, ThemeSelection inTheme, QualityLevel inTextureQuality = QualityLevel.High, QualityLevel inShaderQuality = QualityLevel.High)
    {
        theme = inTheme;
        SharedUtils.SetActiveUI(groupDressingRoom, theme == ThemeSelection.dressingRoom);
        // The buddyCard and dressingRoom themes play the camera tween with a false argument;
        // customizer leaves the camera where it is.
        switch (theme)
        {
            case ThemeSelection.buddyCard:
                renderToTexture = true;
                cam.tween.Play(false);
                break;
            case ThemeSelection.dressingRoom:
                renderToTexture = false;
                cam.tween.Play(false);
                break;
            case ThemeSelection.customizer:
                renderToTexture = false;
                break;
        }

        // On this level the avatar info comes from the Best Dressed manager and inInfo is ignored.
        switch (LevelManager.instance.currentLevelID)
        {
            case "21886":
                var bestDressedManager = MiniGames.BestDressed.BestDressedGameManager.instance;
                avatarInfo = bestDressedManager.bestDressedAvatarInfo;
                SpawnPlayerBestDressed(inZoomToFit, inTextureQuality, inShaderQuality);

                break;
            default:
                avatarInfo = inInfo;
                SpawnPlayer(inZoomToFit, inTextureQuality, inShaderQuality);
                break;
        }

        // Has to run after the theme switch because it reads renderToTexture.
        SetRenderTexture();

        SetOn();

        // Cleared first so a second Refresh does not stack environments.
        SharedUtils.DestroyChildren(environmentParent);

        switch (LevelManager.instance.currentLevelID)
        {
            case "21886":
                SharedUtils.LoadCustomizerEnvironment("22124", environmentParent);
                break;
            default:
                SharedUtils.LoadCustomizerEnvironment("22123", environmentParent);
                break;
        }
    }

    /// <summary>
    /// Resets the avatar to a 20 degree yaw and starts a new spin count; in the dressingRoom theme
    /// the background is then turned off, which also hides groupOnOff again.
    /// </summary>
    public void SetOn()
    {
        isOn = true;

        SharedUtils.SetActiveUI(groupOnOff, true);
        playerParent.transform.localEulerAngles = new Vector3(0, 20, 0);
        spinCount = 0;

        SetEnvironmentBG(theme != ThemeSelection.dressingRoom);
    }
    public void SetOff()
    {
        isOn = false;

        SharedUtils.SetActiveUI(groupOnOff, false);
        SharedUtils.DestroyChildren(environmentParent);
    }



    /// <summary>
    /// Turning it off also destroys the environment; groupOnOff is toggled along with it, and
    /// UI_Billboard uses this camera only while groupOnOff is active.
    /// </summary>
    public void SetEnvironmentBG(bool enabled)
    {
        if (!enabled)
            SharedUtils.DestroyChildren(environmentParent);

        SharedUtils.SetActiveUI(groupOnOff, enabled);
        SharedUtils.SetActiveUI(groupUserBG, enabled);
    }

    void SpawnPlayerCallback(ActorInfo inInfo)
    {
        finishedSpawning = true;
    }

    private void SpawnPlayerBestDressedCallback(ActorInfo inInfo)
    {
        finishedSpawning = true;
    }


    // this is used for the Best Dressed Mini Game
    // Essentially the same as SpawnPlayer, but it is designed to get a different avatar ID instead of the 
    // default one.
    void SpawnPlayerBestDressed ( bool inZoomToFit, QualityLevel inTextureQuality = QualityLevel.High, QualityLevel inShaderQuality = QualityLevel.High )
    {
        // Apart from the callback it registers, this body matches SpawnPlayer; the different
        // avatar comes from Refresh setting avatarInfo from the Best Dressed manager.
        finishedSpawning = false;
        DestroyPlayer();

        // The actor is returned at once and its Mesh is used right away; the callback only flips
        // finishedSpawning.
        spawnedAvatar = AvatarManager.CreateAvatarNow( "22087", avatarInfo, Vector3.zero, Quaternion.identity, SpawnPlayerBestDressedCallback );

        AvatarDef avatarDef = spawnedAvatar.Mesh.avatarDef;
        // Sets avatarSize, which MoveToTopRight later uses to pick its anchor.
        ChangeViewerSize( avatarDef );

        spawnedPlayer = spawnedAvatar.Mesh;
        spawnedPlayer.UpdateBodyColors();

        spawnedPlayer.transform.parent = playerParent;
        spawnedPlayer.transform.localPosition = SharedUtils.Zero;
        spawnedPlayer.transform.localRotation = SharedUtils.Identity;
        spawnedPlayer.transform.localScale = SharedUtils.One;
        // Puts the avatar on playerParent's layer, matching the viewer's hierarchy.
        spawnedPlayer.transform.SetLayer( playerParent.gameObject.layer );

        if ( inZoomToFit )
        {
            // Until the coroutine finishes, _desiredFOV keeps its previous value.
            GCR.instance.StartCoroutine( SetupBounds() );
        }
        else
        {
            _desiredFOV = _initialFOV;
        }

        SingletonManagerBase<AudioManager>.instance.PlaySound ( "17193", Vector3.zero );
    }
    

    void SpawnPlayer(bool inZoomToFit, QualityLevel inTextureQuality = QualityLevel.High, QualityLevel inShaderQuality = QualityLevel.High)
    {
        finishedSpawning = false;
        // Destroys any previous avatar first, so only one stays spawned.
        DestroyPlayer();

        spawnedAvatar = AvatarManager.CreateAvatarNow("22087", avatarInfo, Vector3.zero, Quaternion.identity, SpawnPlayerCallback);


        AvatarDef avatarDef = spawnedAvatar.Mesh.avatarDef;
        ChangeViewerSize(avatarDef);

        spawnedPlayer = spawnedAvatar.Mesh;
        spawnedPlayer.UpdateBodyColors();

        spawnedPlayer.transform.parent = playerParent;
        spawnedPlayer.transform.localPosition = SharedUtils.Zero;
        spawnedPlayer.transform.localRotation = SharedUtils.Identity;
        spawnedPlayer.transform.localScale = SharedUtils.One;
        spawnedPlayer.transform.SetLayer(playerParent.gameObject.layer);

        if (inZoomToFit)
        {
            GCR.instance.StartCoroutine(SetupBounds());
        }
        else
        {
            _desiredFOV = _initialFOV;
        }

        SingletonManagerBase<AudioManager>.instance.PlaySound("17193", Vector3.zero);
    }

    /// <summary>
    /// Computes a zoom-to-fit FOV from the avatar's bounds after the end of the current frame, once
    /// more than one renderer exists.
    /// </summary>
    IEnumerator SetupBounds()
    {
        yield return new WaitForEndOfFrame();

        List<Renderer> rendereList = spawnedPlayer.gameObject.transform.GetAllChildRenderers();

        // Wait for model to load since it is done asynchronously
        while (rendereList.Count <= 1)
        {
            rendereList = spawnedPlayer.gameObject.transform.GetAllChildRenderers();
            yield return null;
        }

        // If no renderer name contains "body", this collider keeps the size Unity gives a freshly
        // added BoxCollider.
        BoxCollider maxBoundingCollider = spawnedPlayer.gameObject.AddComponent<BoxCollider>();

        bool foundBody = false;

        // Try accurate pass with attachments hopefully
        foreach (Renderer renderer in rendereList)
        {
            string s = renderer.gameObject.name.ToLower();
            if (s.Contains("body"))
            {
                // This temporary collider is sized by Unity from the renderer object's mesh when
                // it is added; its size is copied over and its centre is shifted by the renderer's
                // local position.
                BoxCollider bodyCollider = renderer.gameObject.AddComponent<BoxCollider>();
                maxBoundingCollider.size = bodyCollider.size;
                maxBoundingCollider.center = bodyCollider.center + renderer.transform.localPosition;
                Destroy(bodyCollider);
                foundBody = true;
                break;
            }
        }
        Dbg.Log("Found: " + foundBody);

        // Rigidbody needed for collider functionality, no need to simulate anything.
        Rigidbody rb = spawnedPlayer.gameObject.AddComponent<Rigidbody>();
        if (rb)
        {
            rb.useGravity = false;
            rb.isKinematic = true;
        }


        // Perform try to find FOV with no clipping
        var diff = spawnedPlayer.transform.position - camViewer.transform.position;
        Dbg.Log("Diff: " + diff);
        var dot = Vector3.Dot(diff, camViewer.transform.position);
        Dbg.Log("Dot: " + dot);
        // Worked trace: with a collider height of 2 and a dot of 10000, angle = atan(1 / 10000) ≈
        // 0.0001 rad, and the FOV is 0.0001 × 2 × 57.2958 × 7500 ≈ 85.9.
        float angle = Mathf.Atan((maxBoundingCollider.size.y * 0.5f) / dot);
        Dbg.Log("Angle: " + angle);
        float fov = angle * 2f * Mathf.Rad2Deg * magicNumber;
        Dbg.Log("FOV: " + fov);

        // MUpdate eases toward this value rather than setting the FOV directly.
        _desiredFOV = fov;
    }    
    


    // Note - This will leave a blank avatar in the scene.
    // Used as a hack refreshing a local avatar that has changed in history + rejoining Core.
    public void DestroyPlayer()
    {
        // Each object is checked separately because the mesh has been reparented under
        // playerParent; calling this with nothing spawned does nothing.
        if (spawnedPlayer != null)
        {
            GameObject.Destroy(spawnedPlayer.gameObject);
            spawnedPlayer = null;
        }
        if (spawnedAvatar != null)
        {
            GameObject.Destroy(spawnedAvatar.gameObject);
            spawnedAvatar = null;
        }
    }

    /// <summary>
    /// A null targetTexture makes Unity draw the camera to the screen.
    /// </summary>
    void SetRenderTexture()
    {
        if (renderToTexture)
        {
            camViewer.targetTexture = renderTexture;
        }
        else
        {
            camViewer.targetTexture = null;
        }
    }

    /// <summary>
    /// Each Move method tweens from the camera's current transform to one anchor, restarting the
    /// tween from its beginning.
    /// </summary>
    public void MoveToTopCenter()
    {
        cam.tween.from = cam.tween.transform;
        cam.tween.to = cam.transformTopCenter;
        cam.tween.ResetToBeginning();
        cam.tween.PlayForward();
    }

    public void MoveToCenter()
    {
        cam.tween.from = cam.tween.transform;
        cam.tween.to = cam.transformCenter;
        cam.tween.ResetToBeginning();
        cam.tween.PlayForward();
    }

    public void MoveToRight()
    {
        cam.tween.from = cam.tween.transform;
        cam.tween.to = cam.transformRight;
        cam.tween.ResetToBeginning();
        cam.tween.PlayForward();
    }

    public void MoveToTopRight()
    {
        cam.tween.from = cam.tween.transform;
        // avatarSize defaults to Large until ChangeViewerSize sets it.
        switch (avatarSize)
        {
            case AvatarSizeSelection.Large:
                cam.tween.to = cam.transformTopRight_LRG;
                break;

            case AvatarSizeSelection.Medium:
                cam.tween.to = cam.transformTopRight_MED;
                break;

            case AvatarSizeSelection.Small:
                cam.tween.to = cam.transformTopRight_SM;
                break;
        }
        
        cam.tween.ResetToBeginning();
        cam.tween.PlayForward();
    }

    public void MoveToPet()
    {
        cam.tween.from = cam.tween.transform;
        cam.tween.to = cam.transformPet;
        cam.tween.ResetToBeginning();
        cam.tween.PlayForward();
    }

    /// <summary>
    /// Unlike the Move methods, this places the camera at once without playing the tween.
    /// </summary>
    public void SetToCenter()
    {
        cam.tween.from = cam.tween.transform;
        cam.tween.to = cam.transformCenter;
        cam.tween.ResetToBeginning();
        cam.tween.transform.localPosition = cam.transformCenter.localPosition;
        cam.tween.transform.localRotation = cam.transformCenter.localRotation;
    }

    /// <summary>
    /// A defName not listed here leaves avatarSize as it was for the previous avatar.
    /// </summary>
    public void ChangeViewerSize(AvatarDef inDef)
    {
        switch (inDef.defName)
        {
            case "Wolf":
                avatarSize = AvatarSizeSelection.Medium;
                break;
            case "Panda":
                avatarSize = AvatarSizeSelection.Medium;
                break;
            case "Tiger":
                avatarSize = AvatarSizeSelection.Large;
                break;
            case "Monkey":
                avatarSize = AvatarSizeSelection.Small;
                break;
            case "Bunny":
                avatarSize = AvatarSizeSelection.Small;
                break;
            case "ArcticWolf":
                avatarSize = AvatarSizeSelection.Large;
                break;
            case "Horse":
                avatarSize = AvatarSizeSelection.Large;
                break;
        }
    }


    #region Spin Checker
    /// <summary>
    /// Skipped for buddyCard. Example: the first spin starts a 4 second timer; reaching 8 spins
    /// before it runs out plays the dizzy animation, and otherwise the count drops back to 0.
    /// </summary>
    void DizzyUpdate()
    {
        if (isOn && theme != ThemeSelection.buddyCard)
        {
            if (spinCount > 0 && spinTimer > 0)
            {
                spinTimer -= Time.deltaTime;
                if (spinTimer <= 0)
                {
                    spinCount = 0;
                }
            }
            if (spinCount >= 8)
            {
                PlayDizzyAnim();
            }
        }
    }

    public void PlayDizzyAnim()
    {
        // Does not restart the animation if Dizzy is already playing.
        if (spawnedAvatar.Mesh.currentAnim != "Dizzy")
        {
            spawnedAvatar.Mesh.PlayAnim("Dizzy", true);
        }

        spinCount = 0;
        tweenToZero.ResetToBeginning();
        tweenToZero.PlayForward();

        ToggleSpinScripts(false);
        // FinishDizzy re-enables the spin scripts 2 seconds later.
        Invoke("FinishDizzy", 2f);
    }

    /// <summary>
    /// Replaces the previous list with the array's contents.
    /// </summary>
    public void UpdateCurrentSpinScripts(UI_SpinWithMouse[] inSpinArray)
    {
        currentSpinScripts.Clear();
        for (int i = 0; i < inSpinArray.Length; i++)
        {
            currentSpinScripts.Add(inSpinArray[i]);
        }
    }

    /// <summary>
    /// Skips destroyed entries and sets speed to 1 when enabling or 0 when disabling.
    /// </summary>
    void ToggleSpinScripts(bool inBool)
    {
        if (currentSpinScripts != null && currentSpinScripts.Count > 0)
        {
            for (int i = 0; i < currentSpinScripts.Count; i++)
            {
                if (currentSpinScripts[i] != null)
                {
                    currentSpinScripts[i].enabled = inBool;
                    if (inBool)
                    {
                        currentSpinScripts[i].speed = 1;
                    }
                    else
                    {
                        currentSpinScripts[i].speed = 0;
                    }
                }
            }
        }
    }

    void FinishDizzy()
    {
        ToggleSpinScripts(true);
    }

    public void AddToSpinCount()
    {
        if (spinCount == 0)
        {
            // Only the first spin of a series starts the timer.
            spinTimer = 4;
        }
        spinCount++;
    }

    public void FocusOnPet(bool inValue)
    {
        // Hides the avatar while the pet is in focus.
        SharedUtils.SetActiveUI(playerParent.gameObject, !inValue);
    }

    #endregion


    // Hack-y hack hack.
    // This function will try to calculate an ideal FOV based off of the renderer's bounding box(es)
    // Works in best case situations (Avatar's bodies).
    private const float magicNumber = 7500f;
}



/// <summary>
/// spinCountCheck works as a latch: entering the trigger counts once and clears it, and exiting
/// re-arms it, so each pass adds one spin.
/// </summary>
[ManagedBehaviourManager("WindowManager")]
public class UI_AvatarViewer_SpinCheck : ManagedBehaviour
{
    void OnTriggerEnter()
    {
        if (UI_AvatarViewer.instance.spinCountCheck)
        {
            UI_AvatarViewer.instance.AddToSpinCount();
            UI_AvatarViewer.instance.spinCountCheck = false;
        }
    }

    void OnTriggerExit()
    {
        UI_AvatarViewer.instance.spinCountCheck = true;
    }
}
