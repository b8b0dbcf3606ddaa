using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace FENSANOR.NGUI
{
	/// <summary>
	/// The events a window raises about itself; serialized, so each copy of a window has its own.
	/// </summary>
	[System.Serializable]
	public class UIWindowEvent : UnityEvent<UIWindow>
	{
	}

	/// <summary>
	/// A window of the UI: WindowManager opens and closes it. Opening shows it and calls OnOpen, then
	/// OnOpenComplete a frame later; closing calls OnClose and raises OnCloseEvent, then, a frame
	/// later unless forced or not animated, hides it, calls OnCloseComplete and raises
	/// OnCloseCompleteEvent.
	/// </summary>
	[ManagedBehaviourManager("WindowManager")]
	public class UIWindow : ManagedBehaviour
	{
		public UIWindowEvent OnCloseEvent = new UIWindowEvent();
		public UIWindowEvent OnCloseCompleteEvent = new UIWindowEvent();

		public bool IsOpen { get; private set; }
		public bool IsOpening { get; private set; }
		public bool IsClosing { get; private set; }

		public virtual void Open(bool force = false)
		{
			if ((IsOpen || IsOpening) && !force)
			{
				return;
			}
			IsClosing = false;
			IsOpening = true;
			gameObject.SetActive(true);
			OnOpen();
			GCR.instance.StartCoroutine(CompleteOpen());
		}

		private IEnumerator CompleteOpen()
		{
			yield return null;
			if (!IsOpening)
			{
				yield break;
			}
			IsOpening = false;
			IsOpen = true;
			OnOpenComplete();
		}

		public virtual void Close(bool inForceClose = false, bool inAnimate = true)
		{
			if (!IsOpen && !IsOpening && !inForceClose)
			{
				return;
			}
			IsOpening = false;
			IsOpen = false;
			IsClosing = true;
			OnClose();
			OnCloseEvent.Invoke(this);
			if (inForceClose || !inAnimate)
			{
				CompleteClose();
			}
			else
			{
				GCR.instance.StartCoroutine(CompleteCloseNextFrame());
			}
		}

		private IEnumerator CompleteCloseNextFrame()
		{
			yield return null;
			if (IsClosing)
			{
				CompleteClose();
			}
		}

		private void CompleteClose()
		{
			IsClosing = false;
			if (this == null)
			{
				return;
			}
			gameObject.SetActive(false);
			OnCloseComplete();
			OnCloseCompleteEvent.Invoke(this);
		}

		protected virtual void OnOpen() { }
		protected virtual void OnOpenComplete() { }
		protected virtual void OnClose() { }
		protected virtual void OnCloseComplete() { }
	}

	/// <summary>
	/// A window that shows a message and reports the button that closed it to OnConfirmEvent.
	/// </summary>
	public class UIPopup : UIWindow
	{
		public UILabel _title;
		public UILabel _message;
		public UILabel _buttonOK;
		public UILabel _buttonYes;
		public UILabel _buttonNo;

		public event System.Action<string> OnConfirmEvent;

		/// <summary>
		/// Sets the popup's texts; a null or empty button text keeps the prefab's.
		/// </summary>
		public void SetText(string inBody, string inTitle, string inYesText = null, string inNoText = null)
		{
			_message.text = inBody ?? string.Empty;
			_title.text = inTitle ?? string.Empty;
			if (!string.IsNullOrEmpty(inYesText))
			{
				_buttonOK.text = inYesText;
				_buttonYes.text = inYesText;
			}
			if (!string.IsNullOrEmpty(inNoText))
			{
				_buttonNo.text = inNoText;
			}
		}

		public void BtnClicked_OK() { Confirm("btn_ok"); }
		public void BtnClicked_Yes() { Confirm("btn_yes"); }
		public void BtnClicked_No() { Confirm("btn_no"); }

		/// <summary>
		/// Closes the popup and tells the listeners which button closed it.
		/// </summary>
		public void Confirm(string inButton)
		{
			Close();
			if (OnConfirmEvent != null)
			{
				OnConfirmEvent(inButton);
			}
		}
	}
}
