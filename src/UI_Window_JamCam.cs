/*
 * Runs an in-game photo mode. Opening the window swaps the player cameras for a temporary camera
 * aimed at the local avatar, which the user pinches to zoom and drags to nudge within small
 * position and angle limits. Taking a picture sets _pictureInProgress, which pauses input in
 * MUpdate until PostRender grabs the centred _cameraRect region of the screen into tempPicture and
 * opens the confirm window. Saving writes the PNG to the first free numbered slot and marks it in
 * local prefs. The static picturesSaved flags and pictureRoll textures are rebuilt by LoadPhotos,
 * which must run before either array is read.
 */
using System.Collections;
using UnityEngine;
using FENSANOR.NGUI;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

public class UI_Window_JamCam : UIWindow 
{
    /// <summary>
    /// Set in OnOpen and never cleared here, so it keeps pointing at the last opened window.
    /// </summary>
    static UI_Window_JamCam _instance;


#region INSPECTOR_VARIABLES
    public UITexture textureCamReticle;
    public Camera pictureCamera;
    /// <summary>
    /// Reset to the origin on open and hidden for one frame by PictureRoutine.
    /// </summary>
    public Transform openArea;
#endregion


#region PRIVATES
    /// <summary>
    /// Screen-space capture region of pictureW by pictureH pixels, centred on the screen in OnOpen
    /// and read by PostRender.
    /// </summary>
    Rect _cameraRect;
    /// <summary>
    /// True from the end of PictureRoutine until PostRender finishes a capture; MUpdate ignores
    /// input while it is set.
    /// </summary>
    bool _pictureInProgress;
    /// <summary>
    /// Drag tracking: touchPos1 holds the previous frame's mouse position and touchPos0 the current
    /// one, so their difference is the per-frame drag.
    /// </summary>
    Vector2 touchPos0;
    Vector2 touchPos1;
    /// <summary>
    /// Accumulated drag offsets from the starting pose: position in camera right/up units clamped
    /// to ±0.5, rotation in degrees clamped to ±5; both reset to zero in OnOpen.
    /// </summary>
    Vector3 newCameraPos;
    Vector3 newCameraRot;
#endregion


#region STATICS
    /// <summary>
    /// Capture size computed in OnOpen and reused by SetupPictureRoll to size the textures it
    /// decodes photos into.
    /// </summary>
    public static float pictureW;
    public static float pictureH;
#endregion

  
#region PROPERTIES
    /// <summary>
    /// Refreshes the saved flags without decoding images and reports whether any slot is still
    /// free; if every slot is taken, or there are no slots, it returns false.
    /// </summary>
    bool canSavePhoto
    {
        get
        {
            LoadPhotos(false);

            int nextIndex = -1;

            for (int i = 0; i < picturesSaved.Length; ++i)
            {
                if (!picturesSaved[i])
                {
                    nextIndex = i;
                    break;
                }
            }

            return nextIndex != -1;
        }
    }
#endregion


#region CLASSES/METHODS
    public static UI_Window_JamCam instance {
		get {
			return _instance;
		}		
	}
	
    public void OpenFlash()
    {
        WindowManager.OpenWindow("Window_Flash");
    }

    public void CloseFlash()
    {
        WindowManager.CloseWindow("Window_Flash");
    }
  #endregion

    protected override void OnOpen()
    {
        base.OnOpen();

        _instance = this;

        UI_HUD.instance.TweenOut();
        
        openArea.localPosition = Vector3.zero;

        // With the default ratio 0.6 on a 1920x1080 screen, pictureH is 648 and pictureW is 648 *
        // 1.33 = 861.84, a roughly 4:3 frame.
        pictureH = Screen.height * screenHeightRatio;
        pictureW = pictureH * 1.33f;

        //take the screen height ratio and multiply it against the frame size. Pretty simple!
        textureCamReticle.height = (int)(1530 * screenHeightRatio);
        //Renormalize the corner draw on the reticle
        UISprite[] cornerSprites = textureCamReticle.transform.parent.GetComponentsInChildren<UISprite>();
        // Re-anchors each sprite under the reticle's parent so the corners follow the resized
        // reticle.
        foreach (UISprite sprite in cornerSprites)
            sprite.UpdateAnchors();

        // Centring keeps the rect's size: on 1920x1080 it spans x 529.08 to 1390.92 and y 216 to
        // 864.
        _cameraRect = new Rect(0, 0, pictureW, pictureH);
        Vector2 screenCenter = Vector3.zero;
        screenCenter.x = Screen.width * 0.5f;
        screenCenter.y = Screen.height * 0.5f;
        _cameraRect.center = screenCenter;

        // The analytics call passes the current level's defID parsed as an integer, so a
        // non-numeric defID makes int.Parse throw here.
        if (AnalyticsManager.instance != null)
        {
            AnalyticsDef def = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17469", true);

            AnalyticsManager.instance.AJEvent(def, "", "", int.Parse(LevelManager.instance.currentLevelDef.defID));
        }

		// Both existing cameras stay disabled for the window's lifetime and are re-enabled in
		// OnClose. The temporary camera copies the player camera's lens, culling and depth so the
		// view starts unchanged.
		PlayerCamera.instance.cachedCamera.enabled = false;
		Camera3D.instance.GetComponent<Camera>().enabled = false;
        newCameraPos = Vector3.zero;
        newCameraRot = Vector3.zero;

		GameObject tempCamera = new GameObject("JamCam Camera");
        _thisCamera = tempCamera.AddComponent<Camera>();
		tempCamera.AddComponent<JamCamCamera>();
        _thisCamera.enabled = true;

        _thisCamera.fieldOfView = PlayerCamera.instance.cachedCamera.fieldOfView;
        _thisCamera.cullingMask = PlayerCamera.instance.cachedCamera.cullingMask;
        _thisCamera.depth = PlayerCamera.instance.cachedCamera.depth;
        _thisCamera.nearClipPlane = PlayerCamera.instance.cachedCamera.nearClipPlane;
        _thisCamera.farClipPlane = PlayerCamera.instance.cachedCamera.farClipPlane;

        _thisCamera.transform.position = PlayerCamera.instance.cachedCamera.transform.position;
        _thisCamera.transform.rotation = PlayerCamera.instance.cachedCamera.transform.rotation;
		_thisCamera.LayerCullingHide("NameBadge");

		// The camera is turned toward the avatar, but the pose stored below is the player camera's
		// own, so drag targets are computed from that original rotation and position.
		_thisCamera.transform.LookAt(Avatar_Local.instance.transform);

		_thisCameraEuler = PlayerCamera.instance.cachedCamera.transform.rotation.eulerAngles;
		_thisCameraPosition = PlayerCamera.instance.cachedCamera.transform.position;
    }

    protected override void OnClose()
    {
        base.OnClose();
        
        UI_HUD.instance.TweenIn();
        
        // Destroys every cached photo texture in the shared static pictureRoll and nulls the
        // slots; the next LoadPhotos(true) decodes them again.
        for(int i=0; i < pictureRoll.Length; i++)
        {
            Destroy(pictureRoll[i]);
            pictureRoll[i] = null;
        }
                                
        if (_thisCamera)
        {
            Destroy(_thisCamera.gameObject);
        }

        PlayerCamera.instance.cachedCamera.enabled = true;
        Camera3D.instance.GetComponent<Camera>().enabled = true;
    }

    /// <summary>
    /// Degrees of field of view per pixel of change in pinch distance.
    /// </summary>
    float perspectiveZoomSpeed = 0.05f;

    void Zoom()
    {
        if (_thisCamera == null)
            return;

        // Example: the fingers move 20 pixels further apart, so deltaMagnitudeDiff is -20 and the
        // field of view drops by 1 degree (zoom in); pinching in widens it.
        if (Input.touchCount == 2)
        {
            // Store both touches.
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            // Change the field of view based on the change in distance between the touches.
            _thisCamera.fieldOfView += deltaMagnitudeDiff * perspectiveZoomSpeed;

            // Keep the field of view between 19 and 60.
            _thisCamera.fieldOfView = Mathf.Clamp(_thisCamera.fieldOfView, 19, 60);
        }    
    }

    void PositionAndRotate()
    {
        bool allowed = true;

        // Proceeds only with exactly one touch down, yet reads the drag through the mouse API,
        // which Unity drives from the first touch by default.
        allowed = Input.touchCount == 1;

        if (!allowed)
            return;

        // On press both positions are set equal, so the first held frame produces no jump.
        if (Input.GetMouseButtonDown(0))
        {
            touchPos0 = Input.mousePosition;
            touchPos1 = Input.mousePosition;
        }
        else if (Input.GetMouseButton(0))
        {
            touchPos0 = Input.mousePosition;
            
            Vector3 diffVector = touchPos0 - touchPos1;

            if (_thisCamera == null)
                return;

            // The factor from GetPercentage is clamped to 0.1–1, so the drag step never falls
            // below a tenth of its unscaled size.
            float FOVZoomlevel = _thisCamera.fieldOfView.GetPercentage(19, 60);
            FOVZoomlevel = Mathf.Clamp(FOVZoomlevel, 0.1f, 1.0f);
            // Step = pixel delta × frame time × factor. For example, a 100 pixel drag at 0.02 s
            // with factor 0.5 adds 1 to the offset, which the ±0.5 clamp then limits.
            float yScrollStage = diffVector.y * Time.deltaTime * FOVZoomlevel;
            float xScrollStage = diffVector.x * Time.deltaTime * FOVZoomlevel;

            Vector3 cameraPos = _thisCameraPosition;
            float cameraRange = 0.5f;

            newCameraPos.x += xScrollStage;
            newCameraPos.y += yScrollStage;

            newCameraPos.x = Mathf.Clamp(newCameraPos.x, -cameraRange, cameraRange);
            newCameraPos.y = Mathf.Clamp(newCameraPos.y, -cameraRange, cameraRange);

            // The target is the captured start position offset along the camera's current right
            // and up axes, so the offset follows its present orientation.
            cameraPos += _thisCamera.transform.right * newCameraPos.x;
            cameraPos += _thisCamera.transform.up * newCameraPos.y;

            float POSITIONSPEED = 3.0f * Time.deltaTime;            
            // MoveTowards caps movement at 3 units per second, easing the camera toward the target
            // instead of snapping.
            _thisCamera.transform.position = Vector3.MoveTowards(_thisCamera.transform.position, cameraPos, POSITIONSPEED);

            Vector3 cameraRot = _thisCameraEuler;
            float rotationRange = 5;

            // Vertical drag changes pitch in the opposite direction and horizontal drag adds to
            // yaw. Each is scaled by 5 and clamped to ±5 degrees around the captured angles.
            newCameraRot.x -= yScrollStage * rotationRange;
            newCameraRot.y += xScrollStage * rotationRange;

            newCameraRot.x = Mathf.Clamp(newCameraRot.x, -rotationRange, rotationRange);
            newCameraRot.y = Mathf.Clamp(newCameraRot.y, -rotationRange, rotationRange);

            cameraRot.x += newCameraRot.x;
            cameraRot.y += newCameraRot.y;

            float DROTSPEED = 3.0f * Time.deltaTime;
            Quaternion q = Quaternion.Euler(cameraRot);
            // RotateTowards limits turning to 3 degrees per second.
            _thisCamera.transform.rotation = Quaternion.RotateTowards(_thisCamera.transform.rotation, q, DROTSPEED);

            // Stored after use so the next frame's difference covers only that frame's movement.
            touchPos1 = Input.mousePosition;
        }        
    }

    public override void MUpdate()
    {
        base.MUpdate();

        // Input is frozen while a capture is pending, so the camera holds still until PostRender.
        if (_pictureInProgress)
            return;

		Zoom();
        PositionAndRotate();
	}

    public Texture2D tempPicture;
    public UIWindow windowPhotoConfirm;
	public UITexture texturePhotoConfirm;

    public UIWindow windowSuccessfulSave;

    /// <summary>
    /// Does nothing unless a capture is pending. ReadPixels copies the _cameraRect area of the
    /// active render target into a new RGB24 texture, and the flag is then cleared so only one
    /// frame is captured.
    /// </summary>
    public void PostRender()
    {
        if (_pictureInProgress)
        {
            int width = Mathf.RoundToInt(_cameraRect.width);
            int height = Mathf.RoundToInt(_cameraRect.height);
            tempPicture = new Texture2D(width, height, TextureFormat.RGB24, false);
            tempPicture.filterMode = FilterMode.Point;
            tempPicture.ReadPixels(_cameraRect, 0, 0);			
            tempPicture.Apply();

            // Captures taller than 300 pixels are passed to TextureScale.Point with a 400 by 300
            // target, e.g. the 648-pixel-high capture from a 1080 screen.
            if (tempPicture.height > 300)
            {
                TextureScale.Point(tempPicture, 400, 300);                
            }

            _pictureInProgress = false;
			
            // The confirm window opens one frame later, from a coroutine started on GCR.instance.
            GCR.instance.StartCoroutine(PhotoConfirm());                                    		
        }        
    }

    private Camera _thisCamera;
	private Vector3 _thisCameraEuler;
	private Vector3 _thisCameraPosition;
	
	/// <summary>
	/// Fraction of screen height used for the capture frame; it also scales the 1530-unit reticle
	/// in OnOpen (0.6 gives 918).
	/// </summary>
	[Range(0f, 1f)]
	public float screenHeightRatio = 0.6f;

    /// <summary>
    /// With no free slot, an OK popup with two localized strings is queued instead of taking a
    /// picture.
    /// </summary>
    public void BtnClicked_TakePic()
    {
        if (canSavePhoto)
        {
            StartCoroutine(PictureRoutine());
        }
        else
        {
            string langMsg = LocalizationChartData.GetString("17947");
            string errMsg = LocalizationChartData.GetString("17948");

            WindowManager.QueuePopupOK(errMsg, langMsg);
        }
    }

    /// <summary>
    /// Hides openArea, waits until the end of the frame, shows it again, then flags the capture and
    /// opens the flash window. The actual read happens in a later PostRender while the flag is set.
    /// </summary>
    IEnumerator PictureRoutine()
    {
        openArea.gameObject.SetActiveUI(false);
        yield return new WaitForEndOfFrame();
        openArea.gameObject.SetActiveUI(true);
        _pictureInProgress = true;
		OpenFlash();
    }

    /// <summary>
    /// Runs one frame after the capture and shows tempPicture in the confirm window.
    /// </summary>
    IEnumerator PhotoConfirm()
    {
        yield return new WaitForEndOfFrame();

        texturePhotoConfirm.mainTexture = tempPicture;
        windowPhotoConfirm.Open();
    }


    /// <summary>
    /// Clears the preview's texture reference before destroying tempPicture, then calls
    /// SharedUtils.ClearAssets(true).
    /// </summary>
    void DestroyTempPicture()
    {
        texturePhotoConfirm.mainTexture = null;
	
        if (tempPicture != null)
            Destroy(tempPicture);
        
        SharedUtils.ClearAssets(true);
    }

    /// <summary>
    /// Saved flags are stored as ints: 0 means true, and any other value, including the -1 default
    /// for a missing key, means false.
    /// </summary>
    static bool GetBool(string inName)
    {
        int value = LocalSaveManager.GetInt(inName, -1, true);

        return (value == 0 ? true : false);
    }

    /// <summary>
    /// Writes 0 for true and -1 for false, matching GetBool.
    /// </summary>
    static void SetBool(string inName, bool inValue)
    {
        int value = -1;

        if (inValue)
            value = 0;

        LocalSaveManager.SetInt(inName, value, true, true);
    }

    /// <summary>
    /// One flag per album slot, paired by index with pictureRoll; starts empty and is sized by
    /// InitPictures.
    /// </summary>
    public static bool[] picturesSaved = new bool[0];

    /// <summary>
    /// Sizes the flag array once as photosPerPage × albumPages. It replaces pictureRoll with a
    /// fresh array whenever the lengths differ, which drops any textures it held.
    /// </summary>
    static void InitPictures()
    {
        if (picturesSaved.Length == 0)
            picturesSaved = new bool[UI_Window_PhotoAlbum.photosPerPage * UI_Window_PhotoAlbum.albumPages];

        if (pictureRoll.Length != picturesSaved.Length)
            pictureRoll = new Texture2D[picturesSaved.Length];
    }

    /// <summary>
    /// Reads each slot's flag from prefs keyed by pictureName plus the slot index, so slot 3 uses
    /// the prefix followed by "3".
    /// </summary>
    static void GetPicturePrefs()
    {
        string basePrefName = pictureName;

        for (int i = 0; i < picturesSaved.Length; ++i)
        {
            string prefName = basePrefName + i.ToString();
            bool value = GetBool(prefName);

            if (picturesSaved[i] != value)
                picturesSaved[i] = value;
        } 
    }

    public static Texture2D[] pictureRoll = new Texture2D[0];

    /// <summary>
    /// A slot marked saved but with no stored bytes has its flag cleared in memory only; the pref
    /// stays set until rewritten. With inLoadPicture false, saved slots keep whatever texture
    /// pictureRoll already holds.
    /// </summary>
    static void SetupPictureRoll(bool inLoadPicture = true)
    {
        for (int i = 0; i < picturesSaved.Length; ++i)
        {
            if (!picturesSaved[i])
            {
                pictureRoll[i] = null;
            }
            else
            {
                string loadName = pictureName + i.ToString();
                byte[] bytes = SharedUtils.Load(loadName);

                if (bytes != null && bytes.Length > 0)
                {
                    if (inLoadPicture)
                    {
                        int width = Mathf.RoundToInt(pictureW);
                        int height = Mathf.RoundToInt(pictureH);

                        Texture2D tempTexture = new Texture2D(width, height, TextureFormat.RGB24, false);

                        // If LoadImage fails, the new texture is not stored and the slot keeps its
                        // previous entry.
                        if (tempTexture.LoadImage(bytes))
                        {
                            pictureRoll[i] = tempTexture;
                        }
                    }
                }
                else
                {
                    picturesSaved[i] = false;
                    pictureRoll[i] = null;
                }
            }
        }
    }

    /// <summary>
    /// Prefix for every slot key and save file, so each user id has its own set of photos.
    /// </summary>
    public static string pictureName
    {
        get {

            string basePrefName = UserInfo.Me.DbUserId + "_" + "JamCam";
            return basePrefName;
        }

    }
		
	/// <summary>
	/// Clears each slot whose index appears in inIndexes; duplicates are harmless and indices
	/// outside the array match nothing. Afterwards it re-reads prefs and reloads textures.
	/// </summary>
	public static void DeletePhotos(List<int> inIndexes)
	{
		InitPictures();
		GetPicturePrefs();

        for (int i = 0; i < picturesSaved.Length; ++i)
	    {
            for(int j = 0; j < inIndexes.Count; ++j)
            {
                if(inIndexes[j] == i)
                {
                    picturesSaved[i] = false;
                    pictureRoll[i] = null;
                    string prefName = pictureName + i.ToString();
                    SetBool(prefName, false);
                }
            } 
		}

		GetPicturePrefs();
        SetupPictureRoll(true);
	}
	
    /// <summary>
    /// Order matters: InitPictures sizes both arrays, GetPicturePrefs fills the flags, and
    /// SetupPictureRoll uses those flags to load or clear textures.
    /// </summary>
    public static void LoadPhotos(bool inLoadPicture = true)
    {
    	InitPictures();
    	GetPicturePrefs();
        SetupPictureRoll(inLoadPicture);
    }
	
    public static void RefreshPhotos()
    {
        LoadPhotos(true);
    }

    /// <summary>
    /// Saves tempPicture as a PNG to the first free slot, marks it in prefs, frees the preview and
    /// reloads all photos; with no free slot nothing is written. The analytics event with value 1
    /// is sent in both cases.
    /// </summary>
    public void BtnClicked_SavePhoto()
    {
        LoadPhotos();
		
        int nextIndex = -1;

        for (int i = 0; i < picturesSaved.Length; ++i)
        {
            if (!picturesSaved[i])
            {
                nextIndex = i;
                break;
            }            
        }
		
        if (nextIndex != -1)
        {
            string savename = pictureName + nextIndex.ToString();
            SharedUtils.Save(savename, tempPicture.EncodeToPNG());

            string prefName = pictureName + nextIndex.ToString();
            SetBool(prefName, true);

            DestroyTempPicture();
            
            ShowSuccessfulSavePopup();

            RefreshPhotos();
        }

        if (AnalyticsManager.instance != null)
        {
        	AnalyticsDef def = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17470", true);

        	AnalyticsManager.instance.AJEvent(def, "", "", 1);
        }
		
    }

    /// <summary>
    /// Discards the capture and sends the same analytics event with value 0.
    /// </summary>
    public void BtnClicked_Cancel()
    {

        DestroyTempPicture();

        windowPhotoConfirm.Close();

        if (AnalyticsManager.instance != null)
        {
        	AnalyticsDef def = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17470", true);

        	AnalyticsManager.instance.AJEvent(def, "", "", 0);
        }
		
    }

    public void ShowSuccessfulSavePopup()
    {
        windowSuccessfulSave.Open();

        windowPhotoConfirm.Close(); 
    }

    /// <summary>
    /// Closes this window and opens the photo album by name.
    /// </summary>
    public void BtnClicked_GotoAlbum()
    {
        windowSuccessfulSave.Close();
		
        WindowManager.CloseWindow("UI_Window_JamCam");
        WindowManager.OpenWindow("UI_Window_PhotoAlbum");
    }
}
