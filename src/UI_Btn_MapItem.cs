using FENSANOR.NGUI;
using UnityEngine;

/// <summary>
/// A level's button on the map: shows the level and, when clicked, closes the map and takes the
/// player there. Levels that are not open show disabled.
/// </summary>
[ManagedBehaviourManager("WindowManager")]
public partial class UI_Btn_MapItem : ManagedBehaviour
{
	public UILabel labelName;
	public UIButton button;

	private LevelDef _levelDef;

	public void Setup(LevelDef inLevelDef)
	{
		_levelDef = inLevelDef;
		gameObject.name = inLevelDef.defName;
		labelName.text = inLevelDef.defName;
		button.isEnabled = inLevelDef.isAvailable;
	}

	public void BtnClicked_Travel()
	{
		UIWindow window = GetComponentInParent<UIWindow>();
		if (window != null)
		{
			window.Close();
		}
		SingletonManagerBase<LevelManager>.instance.TeleportToLevel(_levelDef.defID);
	}
}
