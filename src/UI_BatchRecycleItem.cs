/*
 * Copies the item name and recycle price text from a recycle button into this row's labels.
 */
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_BatchRecycleItem : ManagedBehaviour
{
    public UILabel labelName;
    public UILabel labelRecycleCost;

    public void Setup ( UI_Btn_RecycleItem inItem )
    {
        labelName.text = inItem.labelItemName.text;
        labelRecycleCost.text = inItem.labelRecyclePrice.text;
    }
}
