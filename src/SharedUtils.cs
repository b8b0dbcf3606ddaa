using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Helpers shared across the game.
/// </summary>
public static class SharedUtils
{
	/// <summary>
	/// Shows or hides a UI object; a missing object is ignored.
	/// </summary>
	public static void SetActiveUI(GameObject inObject, bool inActive)
	{
		if (inObject != null && inObject.activeSelf != inActive)
		{
			inObject.SetActive(inActive);
		}
	}

	/// <summary>
	/// Reports, through inCallback, whether the device can reach the network.
	/// </summary>
	public static IEnumerator InternetConnected(Action<bool> inCallback)
	{
		inCallback(Application.internetReachability != NetworkReachability.NotReachable);
		yield break;
	}

	/// <summary>
	/// Resets the core; inError is shown on the splash afterwards unless it is NONE.
	/// </summary>
	public static void CoreReset(SplashError inError)
	{
		Core.instance.Reset(inError);
	}

	/// <summary>
	/// The store page where this app is updated.
	/// </summary>
	public static string GetAppUpdateURL()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return "itms-apps://itunes.apple.com/app/" + Application.identifier;
		}
		return "market://details?id=" + Application.identifier;
	}
}
