/*
 * Keeps one persistent object that initializes the Facebook SDK, then requests the app link and,
 * on mobile, deferred app link data; every reply is only logged by HandleResult.
 */
using UnityEngine;
using Facebook.Unity;

public class FacebookManager : MonoBehaviour
{
	public static FacebookManager instance { get; private set; }

	private void Start()
	{
		// The first instance wins and survives scene loads; any later copy destroys its own
		// GameObject.
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(this.gameObject);
			FB.Init(OnInitComplete, OnHideUnity);
		}
		else
		{
			Dbg.LogWarning("FacebookManager attmpting to create another instance when it is already set.");
			Destroy (this.gameObject);
		}
	}

	private void OnInitComplete()
	{
		Dbg.Log("FacebookManager: OnInitComplete");
		string logMessage = string.Format(
			"FacebookManager: IsLoggedIn='{0}' IsInitialized='{1}'",
			FB.IsLoggedIn,
			FB.IsInitialized);
		Dbg.Log(logMessage);
		FB.GetAppLink(this.HandleResult);

		if (Constants.IsMobile)
		{
			FB.Mobile.FetchDeferredAppLinkData(HandleResult);
		}
	}

	private void OnHideUnity(bool isGameShown)
	{
		Dbg.Log("FacebookManager: OnHideUnity");
		string showResult = string.Format(
			"FacebookManager: OnHideUnity Called {0}\n",
			isGameShown);
		Dbg.Log(showResult);
	}

	protected void HandleResult(IResult result)
	{
		Dbg.Log("FacebookManager: HandleResult");
		string statusText = string.Empty;
		// Checks run in order: null, error, cancelled, non-empty raw result, otherwise empty; only
		// the first match is logged.
		if (result == null)
		{
			statusText = "FacebookManager: Null Response\n";
			Dbg.Log(statusText);
			return;
		}

		// Some platforms return the empty string instead of null.
		if (!string.IsNullOrEmpty(result.Error))
		{
			statusText = "FacebookManager: Error Response:\n" + result.Error;
			Dbg.Log(statusText);
		}
		else if (result.Cancelled)
		{
			statusText = "FacebookManager: Cancelled Response:\n" + result.RawResult;
			Dbg.Log(statusText);
		}
		else if (!string.IsNullOrEmpty(result.RawResult))
		{
			statusText = "FacebookManager: Success Response:\n" + result.RawResult;
			Dbg.Log(statusText);
		}
		else
		{
			statusText = "FacebookManager: Empty Response\n";
			Dbg.Log(statusText);
		}
	}
}
