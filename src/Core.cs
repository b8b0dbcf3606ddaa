using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bootstrap's static state, shared by every Core: whether the core has finished loading and
/// whether it is being reset.
/// </summary>
public class CoreBase<T> : MonoBehaviour where T : CoreBase<T>
{
	public static T instance;
	public static bool loaded;
	public static bool isResetting;
}

/// <summary>
/// The start scene's root: creates the managers as the scene holds them and runs their Init in
/// order, the splash first. A reset tears them down and boots again.
/// </summary>
public class Core : CoreBase<Core>
{
	/// <summary>
	/// The start scene's setting: the level behind the login window.
	/// </summary>
	private const string LoginLevelID = "1000";

	private readonly List<MonoBehaviour> _managers = new List<MonoBehaviour>();
	private SplashError _errorAfterReset = SplashError.NONE;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
		CreatePlayerCamera();
		CreateSceneObjects();
	}

	/// <summary>
	/// The main scene's objects that other code reaches through their class's instance.
	/// </summary>
	private static readonly string[] SceneObjects = { "UI_AvatarViewer", "UI_BuddyViewer", "JagManager", "TutorialManager", "UI_ChatHistory", "ChatManager" };

	/// <summary>
	/// The main scene's objects: each made once, under the core, from its placeholder; the level's
	/// 3D camera with its Camera.
	/// </summary>
	private void CreateSceneObjects()
	{
		foreach (string name in SceneObjects)
		{
			Instantiate(Resources.Load<GameObject>(name), transform);
		}
		Instantiate(LoadCameraPrefab("Camera3D"), transform);
	}

	/// <summary>
	/// The placeholder of a camera's prefab, given the Camera it carries.
	/// </summary>
	private static GameObject LoadCameraPrefab(string inName)
	{
		GameObject prefab = Resources.Load<GameObject>(inName);
		if (prefab.GetComponent<Camera>() == null)
		{
			prefab.AddComponent<Camera>();
		}
		return prefab;
	}

	/// <summary>
	/// The main scene's camera: the player camera, with its Camera, on a rig of its own.
	/// </summary>
	private void CreatePlayerCamera()
	{
		GameObject prefab = LoadCameraPrefab("PlayerCamera");
		GameObject rig = new GameObject("PlayerCameraRig");
		rig.transform.parent = transform;
		GameObject playerCamera = Instantiate(prefab, rig.transform);
		playerCamera.tag = "MainCamera";
	}

	void Start()
	{
		StartCoroutine(Boot());
	}

	private IEnumerator Boot()
	{
		loaded = false;
		CreateManager<SplashManager>();
		yield return StartCoroutine(SingletonManagerBase<SplashManager>.instance.Init());

		if (_errorAfterReset != SplashError.NONE)
		{
			UI_Splash.instance.ShowErrorPopup(_errorAfterReset);
			_errorAfterReset = SplashError.NONE;
			isResetting = false;
			yield break;
		}

		// The managers in the order their code implies; each one's Init runs to its end before the
		// next, and an error shown on the splash stops the boot until Retry resets the core.
		GlobalSettingsManager settings = CreateManager<GlobalSettingsManager>();
		settings.loginLevelID = LoginLevelID;
		CreateManager<ChartDataManager>();
		GameObject network = CreateManager<NetworkManager>().gameObject;
		network.AddComponent<AvatarXtHandler>();
		network.AddComponent<BuddyXtHandler>();
		network.AddComponent<ClothingXtHandler>();
		network.AddComponent<CreateAccountXtHandler>();
		network.AddComponent<JagXtHandler>();
		network.AddComponent<MinigameXtHandler>();
		network.AddComponent<PetXtHandler>();
		network.AddComponent<RoomXtHandler>();
		network.AddComponent<PartyHandler>();
		network.AddComponent<DenXtHandler>();
		network.AddComponent<UserCommXtHandler>();
		network.AddComponent<UserVarHandler>();
		network.AddComponent<IAPXtHandler>();
		network.AddComponent<GiftHandler>();
		network.AddComponent<TradeXtHandler>();
		CreateManager<RealServerManager>();
		CreateManager<FakeServerManager>();
		CreateManager<BundleManager>();
		CreateManager<AudioManager>();
		CreateManager<LevelManager>();
		CreateManager<WindowManager>();
		CreateManager<PlatformManager>();
		CreateManager<AnalyticsManager>();
		CreateManager<StoreManager>();
		CreateManager<IAPManager>();
		CreateManager<PartyManager>();
		CreateManager<PostPVPManager>();
		CreateManager<AccountListManager>();
		CreateManager<BuddyManager>();
		CreateManager<AvatarManager>();
		CreateManager<TouchManager>();
		CreateManager<GameUIManager>();
		for (int i = 1; i < _managers.Count; i++)
		{
			yield return StartCoroutine((IEnumerator)_managers[i].GetType().GetMethod("Init").Invoke(_managers[i], null));
			if (UI_Splash.instance != null && UI_Splash.instance._currentError != SplashError.NONE)
			{
				isResetting = false;
				yield break;
			}
		}
		SingletonManagerBase<SplashManager>.instance.SetProgress(1f);

		isResetting = false;
		loaded = true;
		Dbg.Log("Core loaded");

		// The login level comes in behind the splash, then the splash makes way for the login window.
		yield return StartCoroutine(SingletonManagerBase<LevelManager>.instance.LoadLevel(settings.loginLevelID));
		SingletonManagerBase<SplashManager>.instance.Close();
		WindowManager.OpenWindow("UI_Window_Account_Login");
	}

	private T CreateManager<T>() where T : SingletonManagerBase<T>
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.parent = transform;
		T manager = go.AddComponent<T>();
		_managers.Add(manager);
		return manager;
	}

	public void Reset()
	{
		Reset(SplashError.NONE);
	}

	/// <summary>
	/// Tears the managers and the scene down and boots again; a given error is shown on the splash.
	/// </summary>
	public void Reset(SplashError inError)
	{
		Dbg.Log("Core reset: " + inError);
		isResetting = true;
		loaded = false;
		_errorAfterReset = inError;
		StopAllCoroutines();
		MessageDispatcher.SendMessage("CoreReset");
		foreach (MonoBehaviour manager in _managers)
		{
			if (manager != null)
			{
				manager.SendMessage("Deinit", SendMessageOptions.DontRequireReceiver);
				DestroyImmediate(manager.gameObject);
			}
		}
		_managers.Clear();
		foreach (GameObject go in FindObjectsOfType<GameObject>())
		{
			if (go != null && go.transform.parent == null && go != gameObject && go != GCR.instance.gameObject)
			{
				DestroyImmediate(go);
			}
		}
		StartCoroutine(Boot());
	}
}
