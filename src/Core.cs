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
	private readonly List<MonoBehaviour> _managers = new List<MonoBehaviour>();
	private SplashError _errorAfterReset = SplashError.NONE;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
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
		CreateManager<GlobalSettingsManager>();
		CreateManager<ChartDataManager>();
		CreateManager<BundleManager>();
		CreateManager<LevelManager>();
		CreateManager<WindowManager>();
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
