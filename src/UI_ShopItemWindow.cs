/*
 * Fills a shop item panel's name and price labels, and its member, sale and new badges, from a
 * PurchasableDef.
 */
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_ShopItemWindow : ManagedBehaviour
{
    public UITexture iconItem;
    public UILabel labelItemName;
    public UILabel labelItemPrice;
    public GameObject groupIsMemberItem;
    public GameObject groupIsOnSale;
    public GameObject groupIsNew;

    public void BtnClicked_Buy()
    {
    }

    public void BtnClicked_SwapColor()
    {
    }

    /// <summary>
    /// The name comes from the localization chart by localizedNameID, and the price is storeCost
    /// passed through SharedUtils.FormatNumber.
    /// </summary>
    public void UpdateWindowPropertiesFromShop(PurchasableDef inDef)
    {
        Dbg.Log(labelItemPrice);
        string localizedName = LocalizationChartData.GetString(inDef.localizedNameID);
        labelItemName.text = localizedName;
        labelItemPrice.text = SharedUtils.FormatNumber(inDef.storeCost);

        // OnSale and New each show only their own badge, and any other status hides all three.
        // Clearance leaves the badges as an earlier call set them, and no case shows the member
        // badge.
        switch (inDef.storeStatus)
        {
            case PurchasableDefStatus.OnSale:
                SharedUtils.SetActiveUI(groupIsMemberItem, false);
                SharedUtils.SetActiveUI(groupIsOnSale, true);
                SharedUtils.SetActiveUI(groupIsNew, false);
                break;
            case PurchasableDefStatus.New:
                SharedUtils.SetActiveUI(groupIsMemberItem, false);
                SharedUtils.SetActiveUI(groupIsOnSale, false);
                SharedUtils.SetActiveUI(groupIsNew, true);
                break;
            case PurchasableDefStatus.Clearance:
                break;
            default:
                SharedUtils.SetActiveUI(groupIsMemberItem, false);
                SharedUtils.SetActiveUI(groupIsOnSale, false);
                SharedUtils.SetActiveUI(groupIsNew, false);
                break;
        }
    }
}
