/*
 * Drives the splash screen's progress readout and its error popup. Update mirrors the progress bar
 * as a rounded percentage and shows the bar group only once that percentage is above zero. Both
 * ShowErrorPopup overloads run their coroutine on GCR.instance, wait for
 * SharedUtils.InternetConnected, then fill the error group's labels from SplashManager strings.
 * The error kept in _currentError decides what BtnClicked_Retry does before it resets the core.
 * Awake and OnDisable set and clear the static instance.
 */
using System.Collections;
using UnityEngine;

public class UI_Splash : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake and cleared in OnDisable, so it is null while this component is disabled.
	/// </summary>
	public static UI_Splash instance;

	public GameObject groupError;
	public UILabel labelErrorMessage;
	public UILabel labelButton;
	/// <summary>
	/// Last error chosen by a popup coroutine; BtnClicked_Retry reads it and sets it back to NONE.
	/// </summary>
	public SplashError _currentError;
	
	[Header("Progress Bar")]
	public GameObject groupProgressBar;
	public UIProgressBar progressBar;
	public UILabel labelPercentage;
	public UILabel labelProgressText;

	void Update()
	{
		// A value of 0.456 gives 45.6, rounded to 46 and shown as "46%"; at 0.004 it rounds to 0,
		// which hides the bar group.
		int percent = Mathf.RoundToInt(progressBar.value * 100);
		labelPercentage.text = percent.ToString() + "%";
		SharedUtils.SetActiveUI(groupProgressBar, percent > 0 );
	}

	void Awake()
	{
		instance = this;
	}

	void OnDisable()
	{
		instance = null;
	}

	/// <summary>
	/// String overload: when the check reports no connection it records NO_INTERNET, logs, and
	/// returns without activating groupError, so no popup appears.
	/// </summary>
	IEnumerator ShowErrorPopupCoroutine(string inBody, string inButtonText = "" )
	{
		bool internetConnected = false;
		// The callback writes the local flag, and yielding on the nested coroutine means the test
		// below sees its result; if the callback never runs, the flag stays false and this path
		// acts as offline.
		yield return GCR.instance.StartCoroutine(SharedUtils.InternetConnected((connected) => 
		                                                                       {
				internetConnected = connected;   
		}));
		
		if (!internetConnected)
		{
			_currentError = SplashError.NO_INTERNET;
			Dbg.LogError("NO INTERNET!");
			yield break;
		}

		SharedUtils.SetActiveUI(groupError, true);
		
		labelErrorMessage.text = inBody;
		
		// The default empty button text falls back to SplashManager's retry label.
		if (inButtonText == string.Empty)
		{
			inButtonText = SingletonManagerBase<SplashManager>.instance.btnRetry;
		}
		labelButton.text = inButtonText;
	}

	public void ShowErrorPopup(string inBody, string inButtonText = "" )
	{
		// Runs under GCR.instance, so the coroutine's lifetime follows that object rather than
		// this one.
		GCR.instance.StartCoroutine(ShowErrorPopupCoroutine(inBody, inButtonText));
	}
	
	public void ShowErrorPopup(SplashError inError)
	{
		GCR.instance.StartCoroutine(ShowErrorPopupCoroutine(inError));
	}
	
	/// <summary>
	/// Enum overload: unlike the string one, being offline swaps the requested error for
	/// NO_INTERNET and still shows the popup.
	/// </summary>
	IEnumerator ShowErrorPopupCoroutine(SplashError inError)
	{

		Dbg.LogError("ErrorPopup: " + inError.ToString());
		bool internetConnected = false;
		yield return GCR.instance.StartCoroutine(SharedUtils.InternetConnected((connected) => 
		                                                                       {
			internetConnected = connected;   
		}));
		
		if (!internetConnected)
		{
			inError = SplashError.NO_INTERNET;
		}
		// Stored before the labels are filled, so BtnClicked_Retry acts on the substituted error.
		_currentError = inError;
		Dbg.LogError("ErrorPopup Changed: " + inError.ToString());
		
		SharedUtils.SetActiveUI(groupError, true);

		string btnText = string.Empty;
		string errorText = string.Empty;
		string versionText = string.Empty;

		// Each case picks a message and a button label from SplashManager; whatever stays empty is
		// still written by the two assignments after the switch.
		switch(inError)
		{
		case SplashError.SUSPENDED:
			errorText = SingletonManagerBase<SplashManager>.instance.errorSuspended;
			btnText = SingletonManagerBase<SplashManager>.instance.btnOk;
			break;
		case SplashError.SUSPENDED_PERMANENT:
			errorText = SingletonManagerBase<SplashManager>.instance.errorSuspendedPermanent;
			btnText = SingletonManagerBase<SplashManager>.instance.btnOk;
			break;
		case SplashError.CHART_ERROR:
			errorText = SingletonManagerBase<SplashManager>.instance.errorChart;
			btnText = SingletonManagerBase<SplashManager>.instance.btnRetry;
			break;
		case SplashError.TIMEOUT:
			errorText = SingletonManagerBase<SplashManager>.instance.errorTimeout;
			btnText = SingletonManagerBase<SplashManager>.instance.btnOk;
			break;
		case SplashError.BUNDLE_INCOMPATIBLE:
			errorText = SingletonManagerBase<SplashManager>.instance.errorBundleIncompatible;
			btnText = SingletonManagerBase<SplashManager>.instance.btnOk;
			break;
		case SplashError.NO_CHARTS:
			errorText = SingletonManagerBase<SplashManager>.instance.errorNoCharts;
			btnText = SingletonManagerBase<SplashManager>.instance.btnRetry;
			break;
		case SplashError.NO_INTERNET:
			errorText = SingletonManagerBase<SplashManager>.instance.errorNoInternet;
			btnText = SingletonManagerBase<SplashManager>.instance.btnRetry;
			break;
		case SplashError.OUT_OF_SPACE:
			errorText = SingletonManagerBase<SplashManager>.instance.errorOutOfSpace;
			btnText = SingletonManagerBase<SplashManager>.instance.btnRetry;
			break;
		case SplashError.UNENCRYPTED_CHART:
			errorText = SingletonManagerBase<SplashManager>.instance.errorUnencryptedCharts;
			btnText = SingletonManagerBase<SplashManager>.instance.btnRetry;
			break;
		case SplashError.UPDATING:
			errorText = SingletonManagerBase<SplashManager>.instance.errorUpdating;
			btnText = SingletonManagerBase<SplashManager>.instance.btnRetry;
			break;
		// The message is formatted with currentUnityVersion as {0}; btnText stays empty, so the
		// button label is empty after the switch as well.
		case SplashError.WRONG_UNITY:
			versionText = SingletonManagerBase<SplashManager>.instance.errorWrongUnity;
			versionText = string.Format(versionText, SingletonManagerBase<SplashManager>.instance.currentUnityVersion);
			errorText = versionText;
			labelButton.text = string.Empty;
			break;
		// The message is formatted with currentVersion as {0} and storeVersion as {1}; this error
		// is the one case BtnClicked_Retry treats specially, by opening the update URL.
		case SplashError.WRONG_VERSION:
			versionText = SingletonManagerBase<SplashManager>.instance.errorWrongVersion;
			versionText = string.Format(versionText, SingletonManagerBase<SplashManager>.instance.currentVersion, SingletonManagerBase<SplashManager>.instance.storeVersion);
			errorText = versionText;
			btnText = SingletonManagerBase<SplashManager>.instance.btnUpdate;
			break;
		// Unlisted errors, NONE among them, leave the message empty and show only the retry label.
		default:
			btnText = SingletonManagerBase<SplashManager>.instance.btnRetry;
			break;
		}

		labelErrorMessage.text = errorText;
		labelButton.text = btnText;
	}

	/// <summary>
	/// The argument isn't used; the group is hidden whatever error is passed.
	/// </summary>
	public void HideErrorPopup(SplashError inError)
	{
		SharedUtils.SetActiveUI(groupError, false);
	}

	/// <summary>
	/// WRONG_VERSION first opens the update URL and resets the core; every path then clears
	/// _currentError and calls CoreReset with NONE.
	/// </summary>
	public void BtnClicked_Retry()
	{
		switch(_currentError)
		{
		case SplashError.WRONG_VERSION:
			Application.OpenURL(SharedUtils.GetAppUpdateURL());
			SharedUtils.CoreReset(SplashError.NONE);
			break;
		}
		_currentError = SplashError.NONE;
		SharedUtils.CoreReset(SplashError.NONE);
	}
}
