// Replacement for the NGUI library's UIInput: written from the game's calls, not from the
// library's source. An input holds its value (cut to characterLimit) and shows it on its label;
// a new value runs the onChange delegates and Submit() runs the onSubmit delegates. It is selected
// while it is UICamera.selectedObject.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	/// <summary>The input whose delegates are running.</summary>
	public static UIInput current;

	public UILabel label;
	/// <summary>Shown on the label while the input is empty and not selected; taken from the label at Awake when not set.</summary>
	public string defaultText = "";
	// Not copied by Instantiate, so a copy never shares its delegate lists with the original.
	[System.NonSerialized] public List<EventDelegate> onChange = new List<EventDelegate>();
	[System.NonSerialized] public List<EventDelegate> onSubmit = new List<EventDelegate>();

	[SerializeField] string _value = "";
	[SerializeField] int _characterLimit;
	int _selectionStart, _selectionEnd;

	void Awake()
	{
		if (string.IsNullOrEmpty(defaultText) && label != null) defaultText = label.text;
	}

	/// <summary>The most characters the value may hold; 0 for no limit. A lower limit cuts the value.</summary>
	public int characterLimit
	{
		get { return _characterLimit; }
		set { _characterLimit = Mathf.Max(0, value); this.value = _value; }
	}

	public string value
	{
		get { return _value; }
		set
		{
			string v = value ?? "";
			if (_characterLimit > 0 && v.Length > _characterLimit) v = v.Substring(0, _characterLimit);
			if (v == _value) return;
			_value = v;
			_selectionStart = _selectionEnd = v.Length;
			UpdateLabel();
			UIInput previous = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = previous; }
		}
	}

	public bool isSelected
	{
		get { return gameObject != null && UICamera.selectedObject == gameObject; }
		set
		{
			if (value) UICamera.selectedObject = gameObject;
			else if (isSelected) UICamera.selectedObject = null;
		}
	}

	public int selectionStart { get { return _selectionStart; } set { _selectionStart = Mathf.Clamp(value, 0, _value.Length); } }
	public int selectionEnd { get { return _selectionEnd; } set { _selectionEnd = Mathf.Clamp(value, 0, _value.Length); } }
	/// <summary>The caret: the end of the selection. Setting it leaves nothing selected.</summary>
	public int cursorPosition { get { return _selectionEnd; } set { selectionEnd = value; _selectionStart = _selectionEnd; } }

	/// <summary>Shows the value on the label, or the default text while empty and not selected.</summary>
	public void UpdateLabel()
	{
		if (label == null) return;
		label.text = _value.Length == 0 && !isSelected ? defaultText : _value;
	}

	/// <summary>Runs the onSubmit delegates, as pressing return does.</summary>
	public void Submit()
	{
		UIInput previous = current;
		current = this;
		try { EventDelegate.Execute(onSubmit); }
		finally { current = previous; }
	}

	void OnSelect(bool selected) { UpdateLabel(); }
}
