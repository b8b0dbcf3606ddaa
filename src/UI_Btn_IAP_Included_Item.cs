using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of an in-app purchase's contents: the item's name and picture, the bonus marker for
/// gems that come with other items, and the names of the items the row groups.
/// </summary>
public partial class UI_Btn_IAP_Included_Item : MonoBehaviour
{
	public UILabel labelName;
	public UITexture textureIcon;
	public GameObject groupGemBonus;
	public UILabel labelItemList;

	public void Setup(string inLocalizedName, string inImageDefID, bool inIsGemBonus, List<string> inItemList)
	{
		labelName.text = inLocalizedName;
		SharedUtils.SetIconUsingImageDefID(inImageDefID, textureIcon, SharedUtils.EImageQuality.LQ);
		SharedUtils.SetActiveUI(groupGemBonus, inIsGemBonus);
		labelItemList.text = inItemList == null ? string.Empty : string.Join("\n", inItemList);
		SharedUtils.SetActiveUI(labelItemList.gameObject, inItemList != null && inItemList.Count > 0);
	}
}
