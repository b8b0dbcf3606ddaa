using System;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

/// <summary>
/// Opens, finds and closes the UI's windows by id (the window's prefab name), and shows the queued
/// popups one at a time: a queued popup opens once the one before it has closed.
/// </summary>
public class WindowManager : SingletonManagerBase<WindowManager>
{
	private class QueuedPopup
	{
		public string windowID;
		public string body;
		public string title;
		public Action<string> callback;
		public string yesText;
		public string noText;
	}

	private const string PopupOK = "UI_Popup_OK";
	private const string PopupYesNo = "UI_Popup_YesNo";

	private readonly Dictionary<string, UIWindow> _windows = new Dictionary<string, UIWindow>();
	private readonly Queue<QueuedPopup> _popupQueue = new Queue<QueuedPopup>();
	private UIWindow _queuedPopupOpen;

	/// <summary>
	/// The window with inWindowID that has been loaded, open or not; null when there is none.
	/// </summary>
	public static UIWindow GetWindow(string inWindowID)
	{
		UIWindow window;
		if (instance != null && instance._windows.TryGetValue(inWindowID, out window) && window != null)
		{
			return window;
		}
		return null;
	}

	/// <summary>
	/// Opens the window with inWindowID, loading its prefab the first time.
	/// </summary>
	public static UIWindow OpenWindow(string inWindowID, Action<UIWindow> inCallback = null)
	{
		UIWindow window = GetWindow(inWindowID) ?? instance.AddWindow(inWindowID, LoadWindowPrefab(inWindowID));
		if (window == null)
		{
			Dbg.LogError("WindowManager: no window " + inWindowID);
			return null;
		}
		window.Open();
		if (inCallback != null)
		{
			inCallback(window);
		}
		return window;
	}

	/// <summary>
	/// Opens the window with inWindowID, downloading its bundle the first time.
	/// </summary>
	public static IEnumerator OpenBundledWindow(string inWindowID, Action<UIWindow> inCallback = null)
	{
		UIWindow window = null;
		yield return GCR.instance.StartCoroutine(LoadWindow(inWindowID, loaded => window = loaded));
		if (window != null)
		{
			window.Open();
			if (inCallback != null)
			{
				inCallback(window);
			}
		}
	}

	/// <summary>
	/// Downloads the window's bundle without opening it, then hands the window to inCallback.
	/// </summary>
	public static void LoadBundledWindow(string inWindowID, Action<UIWindow> inCallback)
	{
		GCR.instance.StartCoroutine(LoadWindow(inWindowID, inCallback));
	}

	private static IEnumerator LoadWindow(string inWindowID, Action<UIWindow> inCallback)
	{
		UIWindow window = GetWindow(inWindowID);
		if (window == null)
		{
			GameObject prefab = null;
			yield return GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<GameObject>("UI/Windows/" + inWindowID, loaded => prefab = loaded));
			window = instance.AddWindow(inWindowID, prefab);
			if (window != null)
			{
				window.gameObject.SetActive(false);
			}
		}
		if (inCallback != null)
		{
			inCallback(window);
		}
	}

	/// <summary>
	/// The prefab of a window: the generic popups carry a UIPopup, every other window its own class.
	/// </summary>
	private static GameObject LoadWindowPrefab(string inWindowID)
	{
		UIWindow window = inWindowID == PopupOK || inWindowID == PopupYesNo ? Resources.Load<UIPopup>(inWindowID) : Resources.Load<UIWindow>(inWindowID);
		return window == null ? null : window.gameObject;
	}

	private UIWindow AddWindow(string inWindowID, GameObject inPrefab)
	{
		if (inPrefab == null)
		{
			return null;
		}
		GameObject go = Instantiate(inPrefab);
		go.name = inWindowID;
		go.transform.SetParent(transform, false);
		UIWindow window = go.GetComponent<UIWindow>();
		if (window != null)
		{
			_windows[inWindowID] = window;
		}
		return window;
	}

	public static void CloseWindow(string inWindowID, bool inForceClose = false)
	{
		UIWindow window = GetWindow(inWindowID);
		if (window != null)
		{
			window.Close(inForceClose);
		}
	}

	public static void CloseAll()
	{
		foreach (UIWindow window in new List<UIWindow>(instance._windows.Values))
		{
			if (window != null && (window.IsOpen || window.IsOpening))
			{
				window.Close();
			}
		}
	}

	#region Popups
	public static void QueuePopup(string inWindowID)
	{
		instance.Enqueue(new QueuedPopup { windowID = inWindowID });
	}

	public static void QueuePopupOK(string inBody, string inTitle, Action<string> inCallback = null, string inButtonText = null)
	{
		instance.Enqueue(new QueuedPopup { windowID = PopupOK, body = inBody, title = inTitle, callback = inCallback, yesText = inButtonText });
	}

	public static void QueuePopupYesNo(string inBody, string inTitle, Action<string> inCallback = null, string inYesText = null, string inNoText = null)
	{
		instance.Enqueue(new QueuedPopup { windowID = PopupYesNo, body = inBody, title = inTitle, callback = inCallback, yesText = inYesText, noText = inNoText });
	}

	/// <summary>
	/// Shows an OK popup at once, over whatever is open, outside the queue.
	/// </summary>
	public static void ShowPopupNowOK(string inBody, string inTitle, Action<string> inCallback = null, string inButtonText = null)
	{
		instance.Show(new QueuedPopup { windowID = PopupOK, body = inBody, title = inTitle, callback = inCallback, yesText = inButtonText });
	}

	public static void ShowPopupNowYesNo(string inBody, string inTitle, Action<string> inCallback = null, string inYesText = null, string inNoText = null)
	{
		instance.Show(new QueuedPopup { windowID = PopupYesNo, body = inBody, title = inTitle, callback = inCallback, yesText = inYesText, noText = inNoText });
	}

	private void Enqueue(QueuedPopup inPopup)
	{
		_popupQueue.Enqueue(inPopup);
		if (_queuedPopupOpen == null)
		{
			ShowNextQueued();
		}
	}

	private void ShowNextQueued()
	{
		_queuedPopupOpen = null;
		if (_popupQueue.Count == 0)
		{
			return;
		}
		UIWindow window = Show(_popupQueue.Dequeue());
		if (window == null)
		{
			ShowNextQueued();
			return;
		}
		_queuedPopupOpen = window;
		window.OnCloseCompleteEvent.AddListener(OnQueuedPopupClosed);
	}

	private void OnQueuedPopupClosed(UIWindow inWindow)
	{
		inWindow.OnCloseCompleteEvent.RemoveListener(OnQueuedPopupClosed);
		ShowNextQueued();
	}

	private UIWindow Show(QueuedPopup inPopup)
	{
		UIWindow window = OpenWindow(inPopup.windowID);
		UIPopup popup = window as UIPopup;
		if (popup != null && inPopup.body != null)
		{
			popup.SetText(inPopup.body, inPopup.title, inPopup.yesText, inPopup.noText);
		}
		if (popup != null && inPopup.callback != null)
		{
			Action<string> callback = null;
			callback = button =>
			{
				popup.OnConfirmEvent -= callback;
				inPopup.callback(button);
			};
			popup.OnConfirmEvent += callback;
		}
		return window;
	}
	#endregion
}
