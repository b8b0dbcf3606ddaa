/*
 * Builds buddy list rows from the template under the given parent, on the parent's layer, in
 * COMPOSE select mode.
 */
using UnityEngine;

public class UI_Window_BuddySelect : UI_BuddyList
{
    protected override UI_BuddyRow CreateRow(Transform parent, BuddyInfo buddyInfo, BuddyList_Tabs tab)
    {
        UI_BuddyRow row = Instantiate(buddyTemplate);
        Transform rowTransform = row.transform;
        // With worldPositionStays false, the row keeps the template's local position, rotation and
        // scale under the parent.
        rowTransform.SetParent(parent, false);
        row.gameObject.layer = parent.gameObject.layer;
        row.Mode = UI_BuddyRow.RowSelectAction.COMPOSE;
        // The second argument is true only for rows on the Nearby tab.
        row.SetBuddyInfo(buddyInfo, tab == BuddyList_Tabs.Nearby);
        return row;
    }
}
