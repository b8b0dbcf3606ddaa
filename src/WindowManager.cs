using System;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

/// <summary>
/// A popup waiting its turn, or shown: the window it opens and what it shows.
/// </summary>
public class PopupWindow
{
	public string windowID;
	public string body;
	public string title;
	public Action<string> callback;
	public string yesText;
	public string noText;
}

/// <summary>
/// Opens, finds and closes the UI's windows by id (the window's prefab name), and shows the queued
/// popups one at a time: a queued popup opens once the one before it has closed.
/// </summary>
public partial class WindowManager : SingletonManagerBase<WindowManager>
{
	private const string PopupOK = "UI_Popup_OK";
	private const string PopupYesNo = "UI_Popup_YesNo";

	public GameObject uiActorPrefab;
	public GameObject uiActorLoadingPrefab;

	private readonly Dictionary<string, UIWindow> _windows = new Dictionary<string, UIWindow>();
	private readonly Queue<PopupWindow> _popupQueue = new Queue<PopupWindow>();
	private UIWindow _queuedPopupOpen;

	public override IEnumerator Init()
	{
		uiActorPrefab = Resources.Load<GameObject>("UI_Actor");
		uiActorLoadingPrefab = Resources.Load<GameObject>("UI_Actor_LoadingSpiral");
		// The HUD is part of the UI from the start, hidden until a level other than the login one.
		OpenWindow("UI_HUD").Close(true);
		yield break;
	}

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
	/// Loads the window with inWindowID closed, without opening it, the first time.
	/// </summary>
	public static void LoadWindowClosed(string inWindowID)
	{
		if (GetWindow(inWindowID) == null)
		{
			instance.AddWindow(inWindowID, LoadWindowPrefab(inWindowID)).gameObject.SetActive(false);
		}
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

	/// <summary>
	/// Closes every open window but the HUD, which the level shows or hides (its callers go on to
	/// use the HUD's loading sign), and the loading screen, which a level change closes itself.
	/// </summary>
	public static void CloseAll()
	{
		foreach (UIWindow window in new List<UIWindow>(instance._windows.Values))
		{
			if (window != null && window.name != "UI_HUD" && window.name != "UI_Window_Loading" && (window.IsOpen || window.IsOpening))
			{
				window.Close();
			}
		}
	}

	#region Popups
	public static PopupWindow QueuePopup(string inWindowID)
	{
		return instance.Enqueue(new PopupWindow { windowID = inWindowID });
	}

	public static PopupWindow QueuePopupOK(string inBody, string inTitle, Action<string> inCallback = null, string inButtonText = null)
	{
		return instance.Enqueue(new PopupWindow { windowID = PopupOK, body = inBody, title = inTitle, callback = inCallback, yesText = inButtonText });
	}

	public static PopupWindow QueuePopupYesNo(string inBody, string inTitle, Action<string> inCallback = null, string inYesText = null, string inNoText = null)
	{
		return instance.Enqueue(new PopupWindow { windowID = PopupYesNo, body = inBody, title = inTitle, callback = inCallback, yesText = inYesText, noText = inNoText });
	}

	/// <summary>
	/// Shows an OK popup at once, over whatever is open, outside the queue.
	/// </summary>
	public static PopupWindow ShowPopupNowOK(string inBody, string inTitle, Action<string> inCallback = null, string inButtonText = null)
	{
		PopupWindow popup = new PopupWindow { windowID = PopupOK, body = inBody, title = inTitle, callback = inCallback, yesText = inButtonText };
		instance.Show(popup);
		return popup;
	}

	public static PopupWindow ShowPopupNowYesNo(string inBody, string inTitle, Action<string> inCallback = null, string inYesText = null, string inNoText = null)
	{
		PopupWindow popup = new PopupWindow { windowID = PopupYesNo, body = inBody, title = inTitle, callback = inCallback, yesText = inYesText, noText = inNoText };
		instance.Show(popup);
		return popup;
	}

	private PopupWindow Enqueue(PopupWindow inPopup)
	{
		_popupQueue.Enqueue(inPopup);
		if (_queuedPopupOpen == null)
		{
			ShowNextQueued();
		}
		return inPopup;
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
		window.OnCloseCompleteEvent.AddListener(OnPopupWindowClosed);
	}

	private void OnPopupWindowClosed(UIWindow inWindow)
	{
		inWindow.OnCloseCompleteEvent.RemoveListener(OnPopupWindowClosed);
		ShowNextQueued();
	}

	private UIWindow Show(PopupWindow inPopup)
	{
		// The text goes in before the popup opens: its OnOpen may read it (the send animation).
		UIPopup popup = (GetWindow(inPopup.windowID) ?? AddWindow(inPopup.windowID, LoadWindowPrefab(inPopup.windowID))) as UIPopup;
		if (popup != null && inPopup.body != null)
		{
			popup.SetText(inPopup.body, inPopup.title, inPopup.yesText, inPopup.noText);
		}
		UIWindow window = OpenWindow(inPopup.windowID);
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

	private const string PopupSendAnim = "UI_Popup_SendAnim";

	/// <summary>
	/// Queues the envelope animation that confirms something was sent (a mail card, a buddy
	/// request, a gift); inBody is its message, which also tells a buddy request from the rest.
	/// inSentType names what was sent, for the log.
	/// </summary>
	public static PopupWindow QueuePopupSendAnim(string inBody, string inTitle, System.Action<string> inCallback, string inButtonText, string inSentType)
	{
		Dbg.Log("WindowManager: send animation for " + inSentType);
		return instance.Enqueue(new PopupWindow { windowID = PopupSendAnim, body = inBody, title = inTitle, callback = inCallback, yesText = inButtonText });
	}

	private const string PopupNeedGems = "UI_Popup_NeedGems";
	private const string PopupNeedSapphires = "UI_Popup_NeedSapphires";

	private GameObject _inventoryItemPrefab;

	/// <summary>
	/// The tile that inventory, trade and recycle lists make one of per item; loaded the first time.
	/// </summary>
	public GameObject inventoryItemPrefab
	{
		get
		{
			if (_inventoryItemPrefab == null)
			{
				_inventoryItemPrefab = Resources.Load<GameObject>("UI_InventoryItem");
			}
			return _inventoryItemPrefab;
		}
	}

	/// <summary>
	/// Queues the popup that says the player needs more gems, with buttons to buy gems or play games.
	/// </summary>
	public static PopupWindow QueuePopupNeedGems(string inBody, string inTitle)
	{
		return instance.Enqueue(new PopupWindow { windowID = PopupNeedGems, body = inBody, title = inTitle });
	}

	/// <summary>
	/// Queues the popup that says the player needs more sapphires, with buttons to buy sapphires or
	/// go on treasure hunts.
	/// </summary>
	public static PopupWindow QueuePopupNeedSapphires(string inBody, string inTitle)
	{
		return instance.Enqueue(new PopupWindow { windowID = PopupNeedSapphires, body = inBody, title = inTitle });
	}
}
