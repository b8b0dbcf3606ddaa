using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

/// <summary>
/// Developer tool: lists the avatar and den items of a sort category, shows the picked item's
/// model and lets each of its four colour slots be set from the colour chart. The label shows the
/// item's colour ids, ready for a chart row.
/// </summary>
public partial class UI_Window_ItemEditor : UIWindow
{
	/// <summary>
	/// An item listed in the editor, with the colour ids picked for its four slots.
	/// </summary>
	[System.Serializable]
	public class ItemEditorDef
	{
		public PurchasableDef def;
		public string[] colorDefIDs = { "-1", "-1", "-1", "-1" };
	}

	public UI_ItemEditor_Btn_ItemSelect itemButtonPrefab;
	public UIGrid gridItems;
	public UI_ItemEditor_Btn_ColorSelect colorButtonPrefab;
	public UIGrid gridColors;
	public UI_ItemEditor_Btn_SelectedColor[] selectedColorButtons = new UI_ItemEditor_Btn_SelectedColor[0];
	public GameObject modelParent;
	public UILabel labelColorIDs;

	private readonly List<UI_ItemEditor_Btn_ItemSelect> _itemButtons = new List<UI_ItemEditor_Btn_ItemSelect>();
	private readonly List<UI_ItemEditor_Btn_ColorSelect> _colorButtons = new List<UI_ItemEditor_Btn_ColorSelect>();
	private UI_ItemEditor_Btn_ItemSelect _selectedItem;
	private int _colorSelectionIndex;

	protected override void OnOpen()
	{
		base.OnOpen();
		if (_colorButtons.Count == 0)
		{
			BuildColorButtons();
		}
	}

	private void BuildColorButtons()
	{
		List<ColorDef> colors = ChartDataObject<ColorDef, ColorChartData>.instance.defList;
		for (int i = 0; i < colors.Count; i++)
		{
			UI_ItemEditor_Btn_ColorSelect button = SharedUtils.Instantiate(colorButtonPrefab);
			SharedUtils.SetParentUI(button.transform, gridColors.transform);
			button.Setup(colors[i].primaryColor, colors[i].defName, this, colors[i]);
			_colorButtons.Add(button);
		}
		gridColors.repositionNow = true;
	}

	/// <summary>
	/// Lists the items of the sort category named by the button (avatar and den sort rows alike).
	/// </summary>
	public void SetSort(UI_ItemEditor_SortButton inButton)
	{
		for (int i = 0; i < _itemButtons.Count; i++)
		{
			Destroy(_itemButtons[i].gameObject);
		}
		_itemButtons.Clear();
		_selectedItem = null;

		List<PurchasableDef> defs = new List<PurchasableDef>();
		AvatarAccessorySortDef avatarSort = ChartDataObject<AvatarAccessorySortDef, AvatarAccessorySortChartData>.GetDefWithDefName(inButton.name);
		if (avatarSort != null)
		{
			defs.AddRange(ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData>.instance.defList.FindAll(def => def.sortTags.Contains(avatarSort.defID)));
		}
		DenAccessorySortDef denSort = ChartDataObject<DenAccessorySortDef, DenAccessorySortChartData>.GetDefWithDefName(inButton.name);
		if (denSort != null)
		{
			defs.AddRange(ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.instance.defList.FindAll(def => def.sortTags.Contains(denSort.defID)));
		}

		for (int i = 0; i < defs.Count; i++)
		{
			ItemEditorDef itemDef = new ItemEditorDef();
			itemDef.def = defs[i];
			UI_ItemEditor_Btn_ItemSelect button = SharedUtils.Instantiate(itemButtonPrefab);
			SharedUtils.SetParentUI(button.transform, gridItems.transform);
			button.Setup(LocalizationChartData.GetString(defs[i].localizedNameID), this, itemDef);
			_itemButtons.Add(button);
		}
		gridItems.repositionNow = true;
	}

	/// <summary>
	/// Shows the picked item's model in its colours.
	/// </summary>
	public void SetSelectedItem(UI_ItemEditor_Btn_ItemSelect inButton)
	{
		for (int i = 0; i < _itemButtons.Count; i++)
		{
			_itemButtons[i].SetSelected(_itemButtons[i] == inButton);
		}
		_selectedItem = inButton;
		SharedUtils.DestroyChildren(modelParent.transform);
		string[] colors = inButton.itemDef.colorDefIDs;
		GCR.instance.StartCoroutine(SharedUtils.GetModel(modelParent, null, inButton.itemDef.def, colors[0], colors[1], colors[2], colors[3]));
		UpdateColorDisplay();
	}

	/// <summary>
	/// The colour slot (0-3) that the next colour pick sets.
	/// </summary>
	public void SetColorSelectionIndex(int inIndex)
	{
		_colorSelectionIndex = inIndex;
	}

	/// <summary>
	/// Sets the current colour slot of the picked item and recolours its model.
	/// </summary>
	public void SetSelectedColor(UI_ItemEditor_Btn_ColorSelect inButton)
	{
		for (int i = 0; i < _colorButtons.Count; i++)
		{
			_colorButtons[i].SetSelected(_colorButtons[i] == inButton);
		}
		if (_selectedItem == null)
		{
			return;
		}
		string[] colors = _selectedItem.itemDef.colorDefIDs;
		colors[_colorSelectionIndex] = inButton.colorDef.defID;
		SharedUtils.ChangeColor(modelParent, colors[0], colors[1], colors[2], colors[3]);
		UpdateColorDisplay();
	}

	private void UpdateColorDisplay()
	{
		string[] colors = _selectedItem.itemDef.colorDefIDs;
		for (int i = 0; i < selectedColorButtons.Length && i < colors.Length; i++)
		{
			ColorDef colorDef = ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(colors[i], false);
			Color color = colorDef != null ? colorDef.primaryColor : Color.white;
			selectedColorButtons[i].SetColor(color, color);
		}
		labelColorIDs.text = string.Join(",", colors);
	}
}
