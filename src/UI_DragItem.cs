using UnityEngine;

/// <summary>
/// Makes an accessory row of the wardrobe draggable inside the trade window: let go over an empty
/// trade slot, the accessory fills that slot, unless it already stands in one.
/// </summary>
public partial class UI_DragItem : UIDragDropItem
{
	protected override void OnDragDropRelease(GameObject surface)
	{
		base.OnDragDropRelease(surface);
		UI_Trade_Item slot = surface == null ? null : surface.GetComponentInParent<UI_Trade_Item>();
		UI_AvatarAccessoryItem accessory = GetComponent<UI_AvatarAccessoryItem>();
		if (slot != null && !slot.assigned && accessory != null
			&& !System.Array.Exists(slot.GetComponentInParent<UI_Window_Trade>().tradeItems, other => other.assigned && other.item.type == TradeItemType.AvatarAccessory && other.item.invId == accessory.AccessoryInfo.invId))
		{
			slot.SetAssigned(TradeItem.CreateFromInfo(accessory.AccessoryInfo));
		}
	}
}
