/*
 * Shows one purchasable item in a shop grid and reacts when it is tapped. The public Setup picks
 * the item's four color IDs by the runtime type of the item info and passes them to the private
 * Setup, which builds a UI_InventoryItem in shop mode under this transform. A tap on an avatar
 * item spawns that pet in the pet shop window and marks this entry current. A tap on any other
 * item opens the store item popup and, once the popup exists, fills it with this entry's store def
 * ID, info and the inventory item's current colors.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_ShopItem : ManagedBehaviour
{
    private UI_InventoryItem _invItem;
    private PurchasedItemInfo _itemInfo;
    private string _storeDefID;
    private bool _isAvatarShopItem;
    private int _itemIndex;
    /// <summary>
    /// Passed to UI_InventoryItem.Create, so it only affects items built after it is set.
    /// </summary>
    public float inventoryItemScale = 1f;

    public UI_InventoryItem InvItem
    {
        get { return _invItem; }
    }

    public PurchasedItemInfo ItemInfo
    {
        get { return _itemInfo; }
    }

    public int ItemIndex
    {
        get { return _itemIndex; }
    }

    /// <summary>
    /// Only the first matching type is used, checked in the order avatar, avatar accessory, den
    /// accessory, den room. An info of none of these types still sets the index and avatar flag but
    /// builds no inventory item. Avatars and den rooms are built without userItemIDs, and den rooms
    /// get "-1" for all four colors.
    /// </summary>
    public void Setup(string inStoreDefID, PurchasedItemInfo inInfo, int index, List<string> userItemIDs = null)
    {
        AvatarAccessoryInfo accessoryInfo = inInfo as AvatarAccessoryInfo;
        DenAccessoryInfo denItemInfo = inInfo as DenAccessoryInfo;
        DenRoomItemInfo denRoomInfo = inInfo as DenRoomItemInfo;
        AvatarInfo avatarInfo = inInfo as AvatarInfo;

        _itemIndex = index;
        _isAvatarShopItem = (avatarInfo != null);
	    
        if (avatarInfo != null)
        {
            Setup(inStoreDefID, avatarInfo, avatarInfo.colorBody1DefID, avatarInfo.colorBody2DefID, avatarInfo.colorEyeDefID, avatarInfo.colorPatternDefID);
        }
        else if (accessoryInfo != null)
        {
            Setup(inStoreDefID, accessoryInfo, accessoryInfo.color1DefID, accessoryInfo.color2DefID, accessoryInfo.color3DefID, accessoryInfo.color4DefID, userItemIDs);
        }
        else if (denItemInfo != null)
        {
            Setup(inStoreDefID, denItemInfo, denItemInfo.color1DefID, denItemInfo.color2DefID, denItemInfo.color3DefID, denItemInfo.color4DefID, userItemIDs);
        }
        else if (denRoomInfo != null)
        {
            Setup(inStoreDefID, denRoomInfo, "-1", "-1", "-1", "-1");
        }
    }

    private void Setup(string inStoreDefID, PurchasedItemInfo inInfo, string inColor1DefID, string inColor2DefID, string inColor3DefID, string inColor4DefID,
                                                                                    List<string> userItemIDs = null)
    {
        _storeDefID = inStoreDefID;
        _itemInfo = inInfo;

        _invItem = UI_InventoryItem.Create(inInfo.def as PurchasableDef, UI_InventoryItem.Mode.Shop, inColor1DefID, inColor2DefID, inColor3DefID, inColor4DefID, this.transform, inventoryItemScale, userItemIDs);
    }

    public void BtnClicked_Item()
    {
        // Taps are ignored until Setup has built the inventory item, and while that item is still
        // loading.
        if (_invItem == null || _invItem.loading)
            return;

        if (_isAvatarShopItem == true)
        {
            if (UI_Window_PetShop.instance != null)
            {
                UI_Window_PetShop.instance.SetAllUnselected();
                StartCoroutine(UI_Window_PetShop.instance.SpawnSelectedPet(_itemInfo));
                this.SetCurrent(true);
            }
            else
            {
                Dbg.LogError("UI_Window_PetShop.instance is NULL");
            }
        }
        else
        {
            WindowManager.OpenWindow("UI_Popup_StoreItem");
            StartCoroutine(OpenShopItem());
        }
    }

    private IEnumerator OpenShopItem()
    {
        // Polls once per frame because the popup opened just before may not have set its instance
        // yet.
        while (UI_Popup_StoreItem.instance == null)
        {
            yield return null;
        }

        UI_Popup_StoreItem.instance.UpdateWindowPropertiesFromShop(_storeDefID, _itemInfo, _invItem.color1DefID, _invItem.color2DefID, _invItem.color3DefID, _invItem.color4DefID);
    }

    public void SetCurrent(bool inValue)
    {
        _invItem.SetCurrent(inValue);
    }
}
