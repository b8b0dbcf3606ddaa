using FENSANOR.NGUI;

/// <summary>
/// The trade window: a row of trade item slots. In Edit mode the player edits the items they
/// offer for trade; clicking a filled slot takes its item off the list.
/// </summary>
public partial class UI_Window_Trade : UIWindow
{
	public enum Mode
	{
		Edit
	}

	public UI_Trade_Item[] tradeItems = new UI_Trade_Item[0];

	private Mode _mode;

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
