using UnityEngine;

/// <summary>
/// One suggestion in the "what next" popup: its text and picture, and on click the place it
/// suggests: the player's own den, a level, or a window.
/// </summary>
[ManagedBehaviourManager("WindowManager")]
public partial class UI_Btn_WhatNext : ManagedBehaviour
{
	public UILabel label;
	public UITexture texture;

	private UI_Popup_WhatNext.WhatNextOption _option;

	public void Setup(UI_Popup_WhatNext.WhatNextOption inOption)
	{
		_option = inOption;
		label.text = LocalizationChartData.GetString(inOption.locString);
		SharedUtils.SetIconUsingImageDefID(inOption.imageString, texture);
	}

	/// <summary>
	/// Closes the popup, then goes to the den if the option says so, else to its level, else
	/// opens its window.
	/// </summary>
	public void BtnClicked()
	{
		WindowManager.CloseWindow("UI_Popup_WhatNext");
		if (_option.GoToDen)
		{
			DenXtHandler.RequestJoinDen("den" + UserInfo.Me.UserName, RoomXtHandler.RT_PARAM_GET_SHARD_FROM_DEN, false, false);
		}
		else if (!string.IsNullOrEmpty(_option.levelID))
		{
			SingletonManagerBase<LevelManager>.instance.TeleportToLevel(_option.levelID);
		}
		else if (!string.IsNullOrEmpty(_option.windowIdString))
		{
			WindowDef windowDef = ChartDataObject<WindowDef, WindowChartData>.GetDefWithDefID(_option.windowIdString);
			WindowManager.OpenWindow(windowDef.defName);
		}
	}
}
