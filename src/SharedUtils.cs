using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Helpers shared across the game.
/// </summary>
public static class SharedUtils
{
	public static readonly Vector3 Zero = Vector3.zero;
	public static readonly Vector3 One = Vector3.one;
	public static readonly Quaternion Identity = Quaternion.identity;

	/// <summary>
	/// The folder where the game keeps its saved files and caches.
	/// </summary>
	public static string persistentDataPath
	{
		get { return Application.persistentDataPath; }
	}

	/// <summary>
	/// Shows or hides a UI object; a missing object is ignored.
	/// </summary>
	public static void SetActiveUI(this GameObject inObject, bool inActive)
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
	/// Today's date and time on this device.
	/// </summary>
	public static DateTime GetDate()
	{
		return DateTime.Now;
	}

	/// <summary>
	/// Whether inDate lies between inStart and inEnd, both included.
	/// </summary>
	public static bool Date_IsInRange(DateTime inDate, DateTime inStart, DateTime inEnd)
	{
		return inDate >= inStart && inDate <= inEnd;
	}

	/// <summary>
	/// A random whole number from inMin to inMax, both included.
	/// </summary>
	public static int Randomize(int inMin, int inMax)
	{
		return UnityEngine.Random.Range(inMin, inMax + 1);
	}

	/// <summary>
	/// A random number from inMin to inMax.
	/// </summary>
	public static float Randomize(float inMin, float inMax)
	{
		return UnityEngine.Random.Range(inMin, inMax);
	}

	/// <summary>
	/// Whether the calendar def with inCalendarDefID is available today; false when there is none.
	/// </summary>
	public static bool CalendarDateIsAvailable(string inCalendarDefID)
	{
		CalendarDef def = ChartDataObject<CalendarDef, CalendarChartData>.GetDefWithDefID(inCalendarDefID, true);
		return def != null && def.isAvailable;
	}

	/// <summary>
	/// Lets go of the assets nothing uses any more; inForce also collects the garbage at once.
	/// </summary>
	public static void ClearAssets(bool inForce)
	{
		Resources.UnloadUnusedAssets();
		if (inForce)
		{
			GC.Collect();
		}
	}

	/// <summary>
	/// Queues an OK popup; inCallback gets the button that closed it.
	/// </summary>
	public static void QueuePopup(string inBody, string inTitle, Action<string> inCallback = null, string inButtonText = null)
	{
		WindowManager.QueuePopupOK(inBody, inTitle, inCallback, inButtonText);
	}

	/// <summary>
	/// Queues an error popup whose button resets the core.
	/// </summary>
	public static void PopupErrorAndResetCore(string inBody, string inTitle)
	{
		WindowManager.QueuePopupOK(inBody, inTitle, button => CoreReset(SplashError.NONE));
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
