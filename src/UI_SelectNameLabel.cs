/*
 * Represents one selectable name entry in a UI_SelectName list. It caches both gendered forms of
 * its localization def, shows one of them, and changes colour, scale and gradient when selected.
 * Selecting it reports back to the owning list through SetSelectedName.
 */
using UnityEngine;

[ManagedBehaviourManagerAttribute("WindowManager")]
public class UI_SelectNameLabel : ManagedBehaviour
{
	
	private UILabel _label;
	private Color _selectedColor;
	private Color _defaultColor;
	private Vector3 _selectedSize;
	private UI_SelectName _mainWindow;
	private string _maleText;
	private string _femaleText;
	private string _text;

	public LocalizationDef LocalizedNameDef {get; private set;}
	public bool IsFemale{get; private set;}
	public string Text{ get { return _text; } }

	/// <summary>
	/// Must run before any other method, since it fetches the UILabel and both text forms; a label
	/// starts with the male form in the default colour.
	/// </summary>
	public void Setup(LocalizationDef inLocalizationDef, Color inDefaultColor, Color inSelectedColor, Vector3 inSelectedSize, UI_SelectName inWindow)
	{
		LocalizedNameDef = inLocalizationDef;
		_label = GetComponent<UILabel>();
		_selectedColor = inSelectedColor;
		_defaultColor = inDefaultColor;
		_selectedSize = inSelectedSize;
		_mainWindow = inWindow;
		IsFemale = LocalizedNameDef.IsFemale;
		_maleText = LocalizedNameDef.GetAsMaleOrFemale(false);
		_femaleText = LocalizedNameDef.GetAsMaleOrFemale(true);
		
		UpdateLabel();
		_label.color = _defaultColor;
	}
	
	public void UpdateLabel(bool inFemale = false)
	{
		 _text = inFemale ? _femaleText : _maleText;
		// The GameObject is renamed to the shown text as well.
		name = _text;
		_label.text = _text;
	}
	
	public void ToggleSelected(bool inBool)
	{
		if (inBool)
		{
			_label.color = _selectedColor;
			_label.transform.localScale = _selectedSize;
			_label.applyGradient = false;
			// Only the selecting branch calls Select, so deselecting never notifies the owning
			// list.
			Select();
		}
		else
		{
			_label.color = _defaultColor;
			_label.transform.localScale = SharedUtils.One;
			_label.applyGradient = true;
		}
	}
	
	public void Select()
	{		
		_mainWindow.SetSelectedName(this);
		UIUtils.PlayTweenGroup(gameObject, 5, true, true);
	}
}
