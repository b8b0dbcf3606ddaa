using System.Collections.Generic;
using FENSANOR.NGUI;
using FENSANOR.UI;

/// <summary>
/// The trade window: a row of trade item slots, and the player's accessories, which are dragged
/// onto the slots. In Edit mode the player edits the items they offer for trade; clicking a filled
/// slot takes its item off the list.
/// </summary>
public partial class UI_Window_Trade : UIWindow
{
	public enum Mode
	{
		Edit
	}

	public UI_Trade_Item[] tradeItems = new UI_Trade_Item[0];
	public UIGrid gridAccessories;
	public UI_AvatarAccessoryItem accessoryItemPrefab;

	private Mode _mode;
	private readonly List<UI_AvatarAccessoryItem> _accessoryItems = new List<UI_AvatarAccessoryItem>();

	protected override void OnOpen()
	{
		base.OnOpen();

		foreach (AvatarAccessoryInfo info in UserInfo.Me.User.avatarAccessories)
		{
			UI_AvatarAccessoryItem item = (UI_AvatarAccessoryItem)SharedUtils.Instance(accessoryItemPrefab);
			item.transform.SetParent(gridAccessories.transform, false);
			item.Setup(this, info);
			_accessoryItems.Add(item);
		}
		gridAccessories.repositionNow = true;
	}

	protected override void OnClose()
	{
		base.OnClose();

		for (int i = 0; i < _accessoryItems.Count; i++)
		{
			Destroy(_accessoryItems[i].gameObject);
		}
		_accessoryItems.Clear();
	}

	public void SetMode(Mode inMode)
	{
		_mode = inMode;
		for (int i = 0; i < tradeItems.Length; i++)
		{
			tradeItems[i].mode = UI_Trade_Item.Mode.Edit;
			tradeItems[i].SetListener(OnTradeItemClicked);
		}
	}

	private void OnTradeItemClicked(UI_Trade_Item inItem)
	{
		if (_mode == Mode.Edit && inItem.assigned)
		{
			inItem.SetUnassigned();
		}
	}
}
