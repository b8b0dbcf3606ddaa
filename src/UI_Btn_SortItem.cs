using UnityEngine;

/// <summary>
/// One tab of a sort list: an icon and a category name. The object is named after the category,
/// so the list can find its tabs by name; clicking it makes it the list's selected tab.
/// </summary>
[ManagedBehaviourManager("WindowManager")]
public partial class UI_Btn_SortItem : ManagedBehaviour
{
	public UISprite spriteBG;
	public UITexture textureIcon;
	public UILabel label;
	/// <summary>
	/// Shown while this tab is the selected one.
	/// </summary>
	public GameObject groupSelected;

	private UI_SortList _sortList;
	private bool _selected;

	public bool selected
	{
		get { return _selected; }
		set
		{
			_selected = value;
			SharedUtils.SetActiveUI(groupSelected, value);
		}
	}

	public void Setup(ImageDef inImageDef, string inName, UI_SortList inSortList)
	{
		_sortList = inSortList;
		gameObject.name = inName;
		if (label != null)
		{
			label.text = inName;
		}
		SharedUtils.SetIconUsingImageDef(inImageDef, textureIcon);
		selected = false;
	}

	/// <summary>
	/// Layers the tab: tabs later in the order draw above the earlier ones.
	/// </summary>
	public void SetDepth(int inDepth)
	{
		spriteBG.depth = inDepth * 3;
		if (textureIcon != null)
		{
			textureIcon.depth = inDepth * 3 + 1;
		}
		if (label != null)
		{
			label.depth = inDepth * 3 + 2;
		}
	}

	/// <summary>
	/// Selects this tab (only this one) and filters the items by it, in the den's list too.
	/// </summary>
	public void OnClick()
	{
		for (int i = 0; i < _sortList.SortButtons.Count; i++)
		{
			_sortList.SortButtons[i].selected = _sortList.SortButtons[i] == this;
		}
		_sortList.SetSelectedButton(this, true);
		if (UI_AvatarCustomizer.instance != null)
		{
			UI_AvatarCustomizer.instance.UpdateCurrentSortCategory(gameObject.name);
		}
		if (UI_DenCustomize.instance != null)
		{
			UI_DenCustomize.instance.On_SortItems();
		}
	}
}
