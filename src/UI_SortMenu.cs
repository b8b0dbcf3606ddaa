/*
 * Drives a sort drop-down for one item list, choosing a comparison and applying it to an NGUI grid
 * for Shop and Recycle lists or a table for Accessories and DenItems lists. MOnEnable resets the
 * menu to closed, shows the sort options that fit the list type and applies that type's starting
 * sort. Each button handler picks the next SortType and passes it to SetSort. SetSort records the
 * choice, closes the menu, swaps the icon textures, installs a sorting mode and comparison
 * delegate, then repositions the list. The comparison methods are those delegates and return -1, 0
 * or 1 for each pair of child transforms.
 */
using UnityEngine;
using System;


public class UI_SortMenu : ManagedBehaviour
{
    /// <summary>
    /// Which list this menu sorts: SetSort only touches grid for Shop and Recycle and only touches
    /// table for Accessories and DenItems, so just the matching one needs to be assigned.
    /// </summary>
    public enum Type
    {
        Recycle,
        Shop,
        Accessories,
        DenItems,
    }

    /// <summary>
    /// Chron_* and Price* come in pairs that the chronological and price buttons flip between, and
    /// Default has an effect only for the Shop type.
    /// </summary>
    public enum SortType
    {
        Alphabetically,
        Chron_Newest,
        Chron_Oldest,
        PriceHigh,
        PriceLow,
        Default,
    }

    public Type type = Type.Recycle;
    /// <summary>
    /// Starts at the enum's first value, Alphabetically, until MOnEnable calls SetSort; the button
    /// handlers read it to decide which way to toggle.
    /// </summary>
    SortType selectedSort;

    public UIGrid grid;
    public UITable table;
    public UIScrollView scrollView;
    public GameObject groupMenuOpen;
    public GameObject groupMenuClosed;
    /// <summary>
    /// Seconds CloseMenu waits before OnMenuClosed swaps the open and closed groups, so the closing
    /// tween can play while the open group is still shown.
    /// </summary>
    float closeTime = 0.3f;

    /// <summary>
    /// textureCurrentSelection shows the active sort, while the price and chron button textures
    /// show the sort that the next click on that button would pick.
    /// </summary>
    [Header("Texures")]
    public UITexture textureCurrentSelection;
    public UITexture textureButtonPrice;
    public UITexture textureButtonChron;
    public Texture2D textureSortPriceHighest;
    public Texture2D textureSortPriceLowest;
    public Texture2D textureSortAlpha;
    public Texture2D textureSortChronNewest;
    public Texture2D textureSortChronOldest;
    public Texture2D textureSortDefault;


    /// <summary>
    /// groupSortChronically is shown only for non-Shop lists and groupSortDefault only for Shop,
    /// and gridMenu lays them out after that toggle.
    /// </summary>
    [Header("Sort Options")]
    public GameObject groupSortChronically;
    public GameObject groupSortDefault;
    public UIGrid gridMenu;

    public override void MOnEnable()
    {
        base.MOnEnable();

        // The menu removes itself when the recycle window is showing avatar or den items.
        if (UI_Window_RecycleItem.instance != null)
        {
            if (UI_Window_RecycleItem.instance.RecycleType == UI_Window_RecycleItem.ERecycleType.AVATAR || UI_Window_RecycleItem.instance.RecycleType == UI_Window_RecycleItem.ERecycleType.DEN)
            {
                Destroy(gameObject);
            }
        }

        // The menu starts closed on every enable, whatever state it was left in when disabled.
        SharedUtils.SetActiveUI(groupMenuOpen, false);
        SharedUtils.SetActiveUI(groupMenuClosed, true);

        SharedUtils.SetActiveUI(groupSortChronically, type != Type.Shop);
        SharedUtils.SetActiveUI(groupSortDefault, type == Type.Shop);

        // The two option groups were just toggled, so the menu grid is laid out again for the
        // options now visible.
        gridMenu.Reposition();

        // Starting sort: Shop lists use their default order and every other type sorts newest
        // first.
        if (type != Type.Shop )
            SetSort(SortType.Chron_Newest);
        else
            SetSort(SortType.Default);
    }

    public void OpenMenu()
    {
        // The groups are swapped before the tween plays, the reverse of CloseMenu, which waits for
        // its tween before swapping back.
        SharedUtils.SetActiveUI(groupMenuOpen, true);
        SharedUtils.SetActiveUI(groupMenuClosed, false);

        UIUtils.PlayTweenGroup(gameObject, 11, true, true, -1f, false, 0f, 0.3f);
    }

    public void CloseMenu()
    {
        UIUtils.PlayTweenGroup(gameObject, 11, false);

        // The closed group is restored only after closeTime through Invoke, so the open group
        // stays visible while the tween plays.
        Invoke("OnMenuClosed", closeTime);
    }

    /// <summary>
    /// Invoked by name from CloseMenu, so renaming this method stops the delayed swap from
    /// happening.
    /// </summary>
    public void OnMenuClosed()
    {
        SharedUtils.SetActiveUI(groupMenuOpen, false);
        SharedUtils.SetActiveUI(groupMenuClosed, true);
    }

    public void BtnClicked_SortAlphabetically()
    {
        // Clicking the alphabetical sort again while it is active does nothing, so the menu stays
        // open and the list is not moved.
        if (selectedSort != SortType.Alphabetically)
            SetSort(SortType.Alphabetically);
    }

    public void BtnClicked_SortChronological()
    {
        // Toggle: Chron_Newest goes to Chron_Oldest, and any other sort, Chron_Oldest included,
        // goes to Chron_Newest.
        if ( selectedSort == SortType.Chron_Newest )
            SetSort(SortType.Chron_Oldest);
        else
            SetSort(SortType.Chron_Newest);
    }

    public void BtnClicked_SortPrice()
    {
        // Same toggle for price: PriceHigh goes to PriceLow and anything else goes to PriceHigh,
        // so switching from another sort starts at highest first.
        if (selectedSort == SortType.PriceHigh)
            SetSort(SortType.PriceLow);
        else
            SetSort(SortType.PriceHigh);
    }

    public void BtnClicked_SortDefault()
    {
        // Unlike the alphabetical button, this runs again even when Default is already selected.
        // For non-Shop types it only changes the icon, closes the menu and repositions the list
        // under the sorting set earlier.
        SetSort(SortType.Default);
    }

    private void SetSort(SortType inSortType)
    {
        // Every call closes the menu and ends with a reposition, so the list is sorted again even
        // when the comparison is unchanged.
        selectedSort = inSortType;

        CloseMenu();
        // Both button icons are reset first, and each case overrides only the icon of its own
        // pair, so each button shows the sort its next click selects. For example, Chron_Newest
        // sets the chron button to the oldest icon, and BtnClicked_SortChronological would then
        // pick Chron_Oldest.
        textureButtonChron.mainTexture = textureSortChronNewest;
        textureButtonPrice.mainTexture = textureSortPriceHighest;

        switch (inSortType)
        {
            case SortType.Alphabetically:
                textureCurrentSelection.mainTexture = textureSortAlpha;
                // Shop uses the grid's built-in name sort, and the table types use the table's
                // built-in name sort. Recycle needs a custom comparison so that recyclable items
                // still come first.
                if (type == Type.Shop)
                    grid.sorting = UIGrid.Sorting.Alphabetic;
                else if (type == Type.Recycle)
                {
                    grid.sorting = UIGrid.Sorting.Custom;
                    grid.onCustomSort = RecycleSort_Alphabetic;
                }
                else
                    table.sorting = UITable.Sorting.Alphabetic;
                break;

            case SortType.Chron_Newest:
                textureCurrentSelection.mainTexture = textureSortChronNewest;
                textureButtonChron.mainTexture = textureSortChronOldest;

                // The mode is set to Custom so that the grid or table uses the onCustomSort
                // delegate assigned below.
                if (type == Type.Shop || type == Type.Recycle)
                    grid.sorting = UIGrid.Sorting.Custom;
                else
                    table.sorting = UITable.Sorting.Custom;    

                // Shop has no date order here and falls back to its default ItemIndex order.
                if (type == Type.Shop)
                    grid.onCustomSort = ShopSort_Default;
                else if (type == Type.Recycle)
                    grid.onCustomSort = RecycleSort_DateNewToOld;
                else if (type == Type.Accessories)
                    table.onCustomSort = AccessorySort_DateNewToOld;
                else if (type == Type.DenItems)
                    table.onCustomSort = DenItemSort_DateNewToOld;
                break;

            case SortType.Chron_Oldest:
                textureCurrentSelection.mainTexture = textureSortChronOldest;
                textureButtonChron.mainTexture = textureSortChronNewest;

                if (type == Type.Shop || type == Type.Recycle)
                    grid.sorting = UIGrid.Sorting.Custom;
                else
                    table.sorting = UITable.Sorting.Custom;

                // As in the newest-first case, Shop keeps its default ItemIndex order for oldest
                // first.
                if (type == Type.Shop)
                    grid.onCustomSort = ShopSort_Default;
                else if (type == Type.Recycle)
                    grid.onCustomSort = RecycleSort_DateOldToNew;
                else if (type == Type.Accessories)
                    table.onCustomSort = AccessorySort_DateOldToNew;
                else if (type == Type.DenItems)
                    table.onCustomSort = DenItemSort_DateOldToNew;
                break;

            case SortType.PriceLow:
                textureCurrentSelection.mainTexture = textureSortPriceLowest;
                textureButtonPrice.mainTexture = textureSortPriceHighest;

                if (type == Type.Shop || type == Type.Recycle)
                    grid.sorting = UIGrid.Sorting.Custom;
                else
                    table.sorting = UITable.Sorting.Custom;

                // Shop compares ItemInfo.cost, Recycle compares recycleCost, and the table types
                // compare storeCost on their item definition.
                if (type == Type.Shop )
                    grid.onCustomSort = ShopSort_PriceLowToHigh;
                else if (type == Type.Recycle)
                    grid.onCustomSort = RecycleSort_PriceLowToHigh;
                else if ( type == Type.Accessories )
                    table.onCustomSort = AccessorySort_PriceLowToHigh;
                else if (type == Type.DenItems)
                    table.onCustomSort = DenItemSort_PriceLowToHigh;
                break;

            case SortType.PriceHigh:
                textureCurrentSelection.mainTexture = textureSortPriceHighest;
                textureButtonPrice.mainTexture = textureSortPriceLowest;

                if (type == Type.Shop || type == Type.Recycle)
                    grid.sorting = UIGrid.Sorting.Custom;
                else
                    table.sorting = UITable.Sorting.Custom;

                if (type == Type.Shop)
                    grid.onCustomSort = ShopSort_PriceHighToLow;
                else if (type == Type.Recycle)
                    grid.onCustomSort = RecycleSort_PriceHighToLow;
                else if (type == Type.Accessories)
                    table.onCustomSort = AccessorySort_PriceHighToLow;
                else if (type == Type.DenItems)
                    table.onCustomSort = DenItemSort_PriceHighToLow;
                break;

            case SortType.Default:
                textureCurrentSelection.mainTexture = textureSortDefault;

                // Only Shop has a default order. For other types this case changes only the icon,
                // and the sorting installed earlier stays in effect.
                if (type == Type.Shop)
                {
                    grid.sorting = UIGrid.Sorting.Custom;
                    grid.onCustomSort = ShopSort_Default;
                }
                break;
        }




        // Reposition runs the sort again with the mode and delegate installed above and lays the
        // children out.
        if (type == Type.Shop || type == Type.Recycle)
            grid.Reposition();
        else
            table.Reposition();

        // The scroll view is optional; when it is present it is reset so the sorted list is viewed
        // from its start.
        if (scrollView != null)
        {
            scrollView.ResetPosition();
        }
    }

    #region Sort Functions

    // recycle
    public int RecycleSort_PriceLowToHigh(Transform a, Transform b)
    {
        // Pairs where either item lacks UI_Btn_RecycleItem compare equal. Otherwise recyclable
        // items come first, then the lower recycleCost. For example, two recyclable items costing
        // 5 and 8 return -1, so the 5 comes first.
        UI_Btn_RecycleItem itemInfoA = a.GetComponent<UI_Btn_RecycleItem>();
        UI_Btn_RecycleItem itemInfoB = b.GetComponent<UI_Btn_RecycleItem>();

        if (itemInfoA != null && itemInfoB != null)
        {
            // Grouping by CanRecycle takes priority over the secondary key in each recycle
            // comparison.
            if ( RecycleSort_CanRecycle(itemInfoA,itemInfoB) != 0)
                return RecycleSort_CanRecycle(itemInfoA, itemInfoB);
            if (itemInfoA.recycleCost < itemInfoB.recycleCost)
                return -1;
            else if (itemInfoB.recycleCost < itemInfoA.recycleCost)
                return 1;
        }

        return 0;
    }

    /// <summary>
    /// Mirror of the low-to-high comparison: recyclable items first, then the larger recycleCost
    /// first.
    /// </summary>
    public int RecycleSort_PriceHighToLow(Transform a, Transform b)
    {
        UI_Btn_RecycleItem itemInfoA = a.GetComponent<UI_Btn_RecycleItem>();
        UI_Btn_RecycleItem itemInfoB = b.GetComponent<UI_Btn_RecycleItem>();

        if (itemInfoA != null && itemInfoB != null)
        {
            if (RecycleSort_CanRecycle(itemInfoA, itemInfoB) != 0)
                return RecycleSort_CanRecycle(itemInfoA, itemInfoB);
            if (itemInfoA.recycleCost > itemInfoB.recycleCost)
                return -1;
            else if (itemInfoB.recycleCost > itemInfoA.recycleCost)
                return 1;
        }

        return 0;
    }

    /// <summary>
    /// A higher index sorts earlier here, so with indices 3 and 7 the 7 comes first, still after
    /// grouping by CanRecycle.
    /// </summary>
    public int RecycleSort_DateNewToOld(Transform a, Transform b)
    {
        UI_Btn_RecycleItem itemInfoA = a.GetComponent<UI_Btn_RecycleItem>();
        UI_Btn_RecycleItem itemInfoB = b.GetComponent<UI_Btn_RecycleItem>();

        if (itemInfoA != null && itemInfoB != null)
        {
            if (RecycleSort_CanRecycle(itemInfoA, itemInfoB) != 0)
                return RecycleSort_CanRecycle(itemInfoA, itemInfoB);
            if (itemInfoA.index > itemInfoB.index)
                return -1;
            else if (itemInfoB.index > itemInfoA.index)
                return 1;
        }

        return 0;
    }

    /// <summary>
    /// Lower index first, the reverse of RecycleSort_DateNewToOld, still after grouping by
    /// CanRecycle.
    /// </summary>
    public int RecycleSort_DateOldToNew(Transform a, Transform b)
    {
        UI_Btn_RecycleItem itemInfoA = a.GetComponent<UI_Btn_RecycleItem>();
        UI_Btn_RecycleItem itemInfoB = b.GetComponent<UI_Btn_RecycleItem>();

        if (itemInfoA != null && itemInfoB != null)
        {
            if (RecycleSort_CanRecycle(itemInfoA, itemInfoB) != 0)
                return RecycleSort_CanRecycle(itemInfoA, itemInfoB);
            if (itemInfoA.index < itemInfoB.index)
                return -1;
            else if (itemInfoB.index < itemInfoA.index)
                return 1;
        }

        return 0;
    }

    /// <summary>
    /// Grouping by CanRecycle applies only when both items have the component. Otherwise, and for
    /// ties, GameObject names are compared with the culture-sensitive string.Compare.
    /// </summary>
    public int RecycleSort_Alphabetic(Transform a, Transform b)
    {
        UI_Btn_RecycleItem itemInfoA = a.GetComponent<UI_Btn_RecycleItem>();
        UI_Btn_RecycleItem itemInfoB = b.GetComponent<UI_Btn_RecycleItem>();

       if (itemInfoA != null && itemInfoB != null)
        {
            if (RecycleSort_CanRecycle(itemInfoA, itemInfoB) != 0)
                return RecycleSort_CanRecycle(itemInfoA, itemInfoB);
        }

        return string.Compare(a.name, b.name);
    }
    /// <summary>
    /// Returns -1 when only a can be recycled, 1 when only b can, and 0 when both agree, which puts
    /// recyclable items ahead.
    /// </summary>
    private int RecycleSort_CanRecycle(UI_Btn_RecycleItem a, UI_Btn_RecycleItem b)
    {
        if (a.CanRecycle == b.CanRecycle)
        {
            return 0;
        }

        return a.CanRecycle && !b.CanRecycle ? -1 : 1;
    }

    // shop
    public int ShopSort_PriceLowToHigh(Transform a, Transform b)
    {
        // Compares ItemInfo.cost in ascending order; if either transform lacks UI_ShopItem, the
        // pair is treated as equal.
        UI_ShopItem aItem = a.GetComponent<UI_ShopItem>();
        UI_ShopItem bItem = b.GetComponent<UI_ShopItem>();
        
        if(aItem != null && bItem != null)
        {
            if (aItem.ItemInfo.cost < bItem.ItemInfo.cost)
                return -1;
            else if (bItem.ItemInfo.cost < aItem.ItemInfo.cost)
                return 1;
        }

        return 0;
    }

    /// <summary>
    /// Same as the ascending shop comparison with the cost test reversed, so the dearest item comes
    /// first.
    /// </summary>
    public int ShopSort_PriceHighToLow(Transform a, Transform b)
    {
        UI_ShopItem aItem = a.GetComponent<UI_ShopItem>();
        UI_ShopItem bItem = b.GetComponent<UI_ShopItem>();

        if (aItem != null && bItem != null)
        {
            if (aItem.ItemInfo.cost > bItem.ItemInfo.cost)
                return -1;
            else if (bItem.ItemInfo.cost > aItem.ItemInfo.cost)
                return 1;
        }

        return 0;
    }

    public int ShopSort_DateNewToOld(Transform a, Transform b)
    {
        // This reads UI_ShopItem without a null check, so every child must carry one. Defs that
        // are not PurchasableDef compare equal, and passing b before a to DateTime.Compare puts
        // later dateAdd values first.
        PurchasableDef aPDef = a.GetComponent<UI_ShopItem>().ItemInfo.def as PurchasableDef;
        PurchasableDef bPDef = b.GetComponent<UI_ShopItem>().ItemInfo.def as PurchasableDef;

        if(aPDef != null && bPDef != null)
        {
            return DateTime.Compare(bPDef.dateAdd, aPDef.dateAdd);
        }

        return 0;
    }

    public int ShopSort_DateOldToNew(Transform a, Transform b)
    {
        // Earlier dateAdd comes first; the same UI_ShopItem requirement as the newest-first
        // version applies.
        PurchasableDef aPDef = a.GetComponent<UI_ShopItem>().ItemInfo.def as PurchasableDef;
        PurchasableDef bPDef = b.GetComponent<UI_ShopItem>().ItemInfo.def as PurchasableDef;

        if (aPDef != null && bPDef != null)
        {
            return DateTime.Compare(aPDef.dateAdd, bPDef.dateAdd);
        }

        return 0;
    }

    /// <summary>
    /// Orders by ItemIndex in ascending order, the order that Default and both chronological
    /// choices use for Shop.
    /// </summary>
    public int ShopSort_Default(Transform a, Transform b)
    {
        UI_ShopItem aItem = a.GetComponent<UI_ShopItem>();
        UI_ShopItem bItem = b.GetComponent<UI_ShopItem>();

        if (aItem != null && bItem != null)
        {
            if (aItem.ItemIndex  < bItem.ItemIndex )
                return -1;
            else if (bItem.ItemIndex < aItem.ItemIndex)
                return 1;
        }

        return 0;
    }

    // avatar accessories
    public int AccessorySort_PriceLowToHigh(Transform a, Transform b)
    {
        // ui accessories can be type avataraccessorydef or evotarupgradedef
        AvatarAccessoryDef aAvatarAccessory = a.GetComponent<UI_AvatarAccessoryItem>().AccessoryInfo.def as AvatarAccessoryDef;
        // Each child must carry UI_AvatarAccessoryItem, which is dereferenced directly. A def that
        // is not AvatarAccessoryDef makes the pair compare equal; otherwise storeCost is compared
        // in ascending order.
        AvatarAccessoryDef bAvatarAccessory = b.GetComponent<UI_AvatarAccessoryItem>().AccessoryInfo.def as AvatarAccessoryDef;

        if (aAvatarAccessory != null && bAvatarAccessory != null)
        {
            if (aAvatarAccessory.storeCost < bAvatarAccessory.storeCost)
                return -1;
            else if (bAvatarAccessory.storeCost < aAvatarAccessory.storeCost)
                return 1;
        }

        return 0;
    }

    /// <summary>
    /// Same as the ascending accessory comparison with storeCost compared the other way, so the
    /// dearest item comes first.
    /// </summary>
    public int AccessorySort_PriceHighToLow(Transform a, Transform b)
    {
        // ui accessories can be type avataraccessorydef or evotarupgradedef
        AvatarAccessoryDef aAvatarAccessory = a.GetComponent<UI_AvatarAccessoryItem>().AccessoryInfo.def as AvatarAccessoryDef;
        AvatarAccessoryDef bAvatarAccessory = b.GetComponent<UI_AvatarAccessoryItem>().AccessoryInfo.def as AvatarAccessoryDef;

        if (aAvatarAccessory != null && bAvatarAccessory != null)
        {
            if (aAvatarAccessory.storeCost > bAvatarAccessory.storeCost)
                return -1;
            else if (bAvatarAccessory.storeCost > aAvatarAccessory.storeCost)
                return 1;
        }

        return 0;
    }

    public int AccessorySort_DateNewToOld(Transform a, Transform b)
    {
        // Higher InventoryIndex comes first; if either component is missing, the pair compares
        // equal instead of failing.
        UI_AvatarAccessoryItem aAvatarAccessoryItem = a.GetComponent<UI_AvatarAccessoryItem>();
        UI_AvatarAccessoryItem bAvatarAccessoryItem = b.GetComponent<UI_AvatarAccessoryItem>();

        if(aAvatarAccessoryItem != null && bAvatarAccessoryItem != null)
        {
            if (aAvatarAccessoryItem.InventoryIndex > bAvatarAccessoryItem.InventoryIndex)
                return -1;
            else if (bAvatarAccessoryItem.InventoryIndex > aAvatarAccessoryItem.InventoryIndex)
                return 1;
        }

        return 0;
    }

    public int AccessorySort_DateOldToNew(Transform a, Transform b)
    {
        // Lower InventoryIndex comes first, the reverse of AccessorySort_DateNewToOld.
        UI_AvatarAccessoryItem aAvatarAccessoryItem = a.GetComponent<UI_AvatarAccessoryItem>();
        UI_AvatarAccessoryItem bAvatarAccessoryItem = b.GetComponent<UI_AvatarAccessoryItem>();

        if (aAvatarAccessoryItem != null && bAvatarAccessoryItem != null)
        {
            if (aAvatarAccessoryItem.InventoryIndex < bAvatarAccessoryItem.InventoryIndex)
                return -1;
            else if (bAvatarAccessoryItem.InventoryIndex < aAvatarAccessoryItem.InventoryIndex)
                return 1;
        }

        return 0;
    }

    // den items
    public int DenItemSort_PriceLowToHigh(Transform a, Transform b)
    {
        // Each child must carry UI_DenItem. Pairs whose def is not a DenAccessoryDef compare
        // equal, and others are ordered by storeCost in ascending order.
        DenAccessoryDef aDenAccessory = a.GetComponent<UI_DenItem>().denAccessoryInfo.def as DenAccessoryDef;
        DenAccessoryDef bDenAccessory = b.GetComponent<UI_DenItem>().denAccessoryInfo.def as DenAccessoryDef;

        if (aDenAccessory != null && bDenAccessory != null)
        {
            if (aDenAccessory.storeCost < bDenAccessory.storeCost)
                return -1;
            else if (bDenAccessory.storeCost < aDenAccessory.storeCost)
                return 1;
        }

        return 0;
    }

    /// <summary>
    /// Counterpart of DenItemSort_PriceLowToHigh that orders by storeCost in descending order.
    /// </summary>
    public int DenItemSort_PriceHighToLow(Transform a, Transform b)
    {
        DenAccessoryDef aDenAccessory = a.GetComponent<UI_DenItem>().denAccessoryInfo.def as DenAccessoryDef;
        DenAccessoryDef bDenAccessory = b.GetComponent<UI_DenItem>().denAccessoryInfo.def as DenAccessoryDef;

        if (aDenAccessory != null && bDenAccessory != null)
        {
            if (aDenAccessory.storeCost > bDenAccessory.storeCost)
                return -1;
            else if (bDenAccessory.storeCost > aDenAccessory.storeCost)
                return 1;
        }

        return 0;
    }

    public int DenItemSort_DateNewToOld(Transform a, Transform b)
    {
        // The lower inventoryIndex comes first, so indices 2 and 9 put 2 ahead.
        UI_DenItem aDenAccessoryItem = a.GetComponent<UI_DenItem>();
        UI_DenItem bDenAccessoryItem = b.GetComponent<UI_DenItem>();

        if (aDenAccessoryItem != null && bDenAccessoryItem != null)
        {
            if (aDenAccessoryItem.inventoryIndex < bDenAccessoryItem.inventoryIndex)
                return -1;
            else if (bDenAccessoryItem.inventoryIndex < aDenAccessoryItem.inventoryIndex)
                return 1;
        }

        return 0;
    }

    public int DenItemSort_DateOldToNew(Transform a, Transform b)
    {
        // The higher inventoryIndex comes first, the reverse of DenItemSort_DateNewToOld.
        UI_DenItem aDenAccessoryItem = a.GetComponent<UI_DenItem>();
        UI_DenItem bDenAccessoryItem = b.GetComponent<UI_DenItem>();

        if (aDenAccessoryItem != null && bDenAccessoryItem != null)
        {
            if (aDenAccessoryItem.inventoryIndex > bDenAccessoryItem.inventoryIndex)
                return -1;
            else if (bDenAccessoryItem.inventoryIndex > aDenAccessoryItem.inventoryIndex)
                return 1;
        }
        return 0;
    }

    #endregion
}
