/*
 * One slot in a trade view, showing a TradeItem as a created inventory item or an empty
 * placeholder. Setting mode updates the button, the close icon and, on the next SetAssigned, the
 * placeholder group. BtnClicked_Item stops in-app purchases, untradeable items and buddy cards off
 * this server with popups before forwarding the click to the listener given to SetListener.
 * SetAssigned looks up the def in the avatar or den chart by item type and rebuilds the child
 * inventory item.
 */
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_Trade_Item : ManagedBehaviour 
{
	public enum Mode
	{
		None,
		NoButton,
		Request,
		Edit
	}

	/// <summary>
	/// Fetched in MAwake and may be null, which SetModeNoButton allows for.
	/// </summary>
	private UIButton _button;
	private Mode _mode;

	public UISprite spriteCloseIcon;

	public GameObject groupAssigned;
	public GameObject groupUnasssigned;

	private UI_InventoryItem _invItem;
	private System.Action<UI_Trade_Item> _onClickEvent;

	public float inventoryItemScale = 0.5f;
	public TradeItem item{ get; private set; }
	public PurchasableDef def{ get; private set; }
	/// <summary>
	/// True whenever item is non-null; def isn't considered.
	/// </summary>
	public bool assigned { get { return item != null; } }

	public Mode mode
	{
		get { return _mode; }
		// Each set applies all three helpers, so leaving a mode undoes its effect;
		// groupUnasssigned only follows the mode when SetAssigned runs again.
		set
		{
			_mode = value;
			SetModeNoButton(_mode == Mode.NoButton);
			SetModeRequest(_mode == Mode.Request);
			SetModeEdit(_mode == Mode.Edit);
		}
	}

	public override void MAwake()
	{
		base.MAwake();
		_button = GetComponent<UIButton>();
	}

	void SetModeNoButton(bool inNoButton)
	{
		// Compares with isEnabled and writes enabled only when the requested state differs.
		if (_button != null)
		{
			// Only if whether we're changing the state
			if (_button.isEnabled && inNoButton)
			{
				_button.enabled = false;
			}
			else if (!_button.isEnabled && !inNoButton)
			{
				_button.enabled = true;
			}
		}
	}

	void SetModeRequest(bool inRequest)
	{
	}

	void SetModeEdit(bool inEdit)
	{
		// spriteCloseIcon is used without a null check, so it must be assigned.
		SharedUtils.SetActiveUI(spriteCloseIcon.gameObject, inEdit);
	}

	public void SetListener(System.Action<UI_Trade_Item> onClick)
	{
		_onClickEvent = onClick;
	}

	public void BtnClicked_Item()
	{
		// Checks run in order IAP, not tradeable, then server; the first match shows a popup and
		// the listener isn't called, and a null def skips the first two.
		if(def != null && def.isIAP)
		{
			WindowManager.QueuePopupOK(LocalizationChartData.GetString("26658"), LocalizationChartData.GetString("17640"), null, null);	
			return;
		}

		if(def != null && !def.canTrade)
		{
			WindowManager.QueuePopupOK(LocalizationChartData.GetString("26657"), LocalizationChartData.GetString("17640"), null, null);	
			return;
		}

		// Off the buddy card's server, a yes/no popup offers to join the room; TradeNotMyServer
		// handles the answer.
		if(UI_BuddyCard.instance != null && !UI_BuddyCard.instance.IsOnMyServer)
		{
			Dbg.Log("---------------------- !IsOnMyServer");
			string body = LocalizationChartData.GetString("21558");
			string title = LocalizationChartData.GetString("17640");
			string buttonYes = LocalizationChartData.GetString("21560");
			string buttonNo = LocalizationChartData.GetString("21561");
			WindowManager.QueuePopupYesNo(body, title, TradeNotMyServer, buttonYes, buttonNo);
			return;
		}

		if (_onClickEvent != null)
			_onClickEvent.Invoke(this);	
	}

	void TradeNotMyServer(string inButton)
	{
		// Only the "btn_yes" answer acts; any other does nothing.
		if(inButton == "btn_yes")
		{
			UI_BuddyCard.instance.BtnClicked_JoinRoom();
		}
	}

	public void SetUnassigned()
	{
		// Delegate
		SetAssigned(null);
	}

	/// <summary>
	/// Null clears the item and removes _invItem, but def keeps its previous value.
	/// </summary>
	public void SetAssigned(TradeItem inTradeItem)
	{
		item = inTradeItem;

		// Any previous inventory item is destroyed first, so a slot holds at most one.
		if (_invItem != null)
		{
			Destroy(_invItem.gameObject);
			_invItem = null;
		}

		if (assigned)
		{
			// Every type other than AvatarAccessory is looked up in the den chart.
			if (inTradeItem.type == TradeItemType.AvatarAccessory)
			{
				def = AvatarAccessoryChartData.GetDefWithDefID(inTradeItem.defId, true);
			}
			else
			{
				def = DenAccessoryChartData.GetDefWithDefID(inTradeItem.defId, true);
			}
			_invItem = UI_InventoryItem.Create(def, UI_InventoryItem.Mode.Trade, inTradeItem.color1DefID, inTradeItem.color2DefID, inTradeItem.color3DefID, inTradeItem.color4DefID, this.transform, inventoryItemScale, null);
		}

		SharedUtils.SetActiveUI(groupAssigned, assigned);
		// The empty placeholder shows only in Request mode.
		SharedUtils.SetActiveUI(groupUnasssigned, !assigned && mode == Mode.Request);

		// Edit mode tints _invItem only when this assignment created one.
		if (mode == Mode.Edit && _invItem != null)
			_invItem.spriteBG.color = SharedUtils.SetColor(255f, 246f, 115f);
	}
}
