using UnityEngine;

/// <summary>
/// One item slot on a 3D store's table: StoreManager puts the item's model in it and sizes its
/// collider to the model; touching it shows the item in the store item popup.
/// </summary>
public partial class StoreAccessory : MonoBehaviour
{
	public BoxCollider boxCollider;

	private string _storeDefID;
	private PurchasedItemInfo _info;

	/// <summary>
	/// Records the store and the item this slot sells.
	/// </summary>
	public void External_SetupAccessory(string inStoreDefID, PurchasedItemInfo inInfo)
	{
		_storeDefID = inStoreDefID;
		_info = inInfo;
	}

	public void TouchStart(Touchable inTouchable)
	{
		if (_info == null)
		{
			return;
		}
		WindowManager.OpenWindow("UI_Popup_StoreItem");
		if (UI_Popup_StoreItem.instance != null)
		{
			UI_Popup_StoreItem.instance.SetStoreItemInfo(_storeDefID, _info);
			UI_Popup_StoreItem.instance.SpawnUIItem();
		}
	}
}
