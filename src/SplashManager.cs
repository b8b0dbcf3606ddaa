using System.Collections;
using UnityEngine;

/// <summary>
/// Owns the splash screen while the game loads: its strings, which are shown before any chart is
/// loaded, and its progress. Destroyed when the splash closes.
/// </summary>
public class SplashManager : SingletonManagerBase<SplashManager>
{
	[Header("Buttons")]
	public string btnRetry = "Retry";
	public string btnOk = "OK";
	public string btnUpdate = "Update";

	[Header("Errors")]
	public string errorSuspended = "Your account has been suspended.";
	public string errorSuspendedPermanent = "Your account has been permanently suspended.";
	public string errorChart = "There was a problem loading the game data.";
	public string errorTimeout = "The connection timed out.";
	public string errorBundleIncompatible = "The downloaded content is not compatible with this version.";
	public string errorNoCharts = "The game data could not be downloaded.";
	public string errorNoInternet = "No internet connection.";
	public string errorOutOfSpace = "There is not enough space on the device.";
	public string errorUnencryptedCharts = "The game data is invalid.";
	public string errorUpdating = "The game is being updated. Please try again later.";
	public string errorWrongUnity = "This version of the engine ({0}) is not supported.";
	public string errorWrongVersion = "Version {0} is out of date. Please update to version {1}.";

	[Header("Versions")]
	public string currentUnityVersion;
	public string currentVersion;
	public string storeVersion;

	private UI_Splash _splash;

	public override IEnumerator Init()
	{
		currentUnityVersion = Application.unityVersion;
		currentVersion = Application.version;
		// The version the content server asks for, from the charts of the run before a reset.
		storeVersion = GlobalChartData.GetStringWithDefID("17379", string.Empty);
		GameObject prefab = Resources.Load<GameObject>("UI_Splash");
		_splash = Instantiate(prefab).GetComponent<UI_Splash>();
		_splash.transform.parent = transform;
		SetProgress(0f);
		yield break;
	}

	/// <summary>
	/// Moves the splash's progress bar to inProgress (0 to 1).
	/// </summary>
	public void SetProgress(float inProgress)
	{
		_splash.progressBar.value = Mathf.Clamp01(inProgress);
	}

	/// <summary>
	/// Once the charts are in, the splash's text turns to a localized loading fact, as the loading
	/// screen shows.
	/// </summary>
	public void OnChartsLoaded()
	{
		LoadingDef def = ChartDataObject<LoadingDef, LoadingChartData>.GetDefWithDefID("20594", true);
		if (def != null && def.localizationRef.Count > 0)
		{
			_splash.labelProgressText.text = LocalizationChartData.GetString(def.localizationRef[SharedUtils.Randomize(0, def.localizationRef.Count - 1)]);
		}
	}

	/// <summary>
	/// Closes the splash: the screen and this manager go.
	/// </summary>
	public void Close()
	{
		Destroy(gameObject);
	}
}
