using UnityEngine;

/** Used for category list box on the FX mixer window */
[ManagedBehaviourManager("WindowManager")]
public class UI_Btn_MixerCat : ManagedBehaviour
{
	public string id;
	public UILabel labelSortButton;
	public GameObject spriteSelected;
	
	/** a reference to the category list object that spawned this button */
	private UI_Window_SoundMixer_Categories _sortListParent = null;
	public UI_Window_SoundMixer_Categories sortListParent
	{
		get { return _sortListParent; }
	}

	public UIWidget buttonBackgroundWidget;

	// colors for button text
	private Color selectedFontColor = SharedUtils.SetColor(53, 65, 86);
	private Color unselectedFontColor = SharedUtils.SetColor(43, 80, 124);

	/** the window name to close on focus */
	public string windowToClose;
	
	/// <summary>
	/// Fills the label, renames the GameObject after the label and stores the parent list. The
	/// "All" button selects itself, so a new list starts with "All" chosen.
	/// </summary>
	public void Setup(string inLabelText, string inID, UI_Window_SoundMixer_Categories inParent)
	{
		labelSortButton.text = inLabelText;
		gameObject.name = inLabelText;
		id = inID;
		_sortListParent = inParent;
		if (inID == "All")
		{
			_sortListParent.SetSelectedButton(this);
		}
	}
	
	public override void MUpdate()
	{
		base.MUpdate();
		// Selection is held by the parent list, so each button checks it every frame instead of
		// being told when it changes.
		bool selected = (_sortListParent.SelectedButton == this);
		
		SharedUtils.SetActiveUI(spriteSelected, selected);
		
		if (selected)
		{
			// The color is set only when it differs, so the widget is not changed every frame.
			if(labelSortButton.color != selectedFontColor)
			{
				labelSortButton.color = selectedFontColor;
			}
		}
		else 
		{
			if(labelSortButton.color != unselectedFontColor)
			{
				labelSortButton.color = unselectedFontColor;
			}
		}
	}
	
	/// <summary>
	/// Selects this category, then closes the window named in windowToClose. If no window has that
	/// name, the click only selects and logs.
	/// </summary>
	public void OnClick()
	{
		sortListParent.SetSelectedButton(this);
			
		if ( WindowManager.GetWindow(windowToClose) != null )
		{
			WindowManager.CloseWindow(windowToClose);
		}
		else
		{
			Dbg.Log("Window Name Does Not Exist!");
		}
	}		
}
