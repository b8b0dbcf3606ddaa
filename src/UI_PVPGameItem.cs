/*
 * List entry for a PvP minigame. Setup shows the localized name and starts loading the level's
 * _IconSplash texture from a bundle, with the loading group shown and the button disabled until it
 * arrives. A click asks the local avatar, if present, to show PvP hosting for this def.
 */
using UnityEngine;
using System.Collections;
[ManagedBehaviourManager("WindowManager")]

public class UI_PVPGameItem : ManagedBehaviour {

    public UILabel labelGameName;
	public UITexture textureGameIcon;
	public GameObject groupLoading;
	public UIButton button;

	private MiniGameDef _def;
	
	public void Setup(MiniGameDef inDef)
	{
		_def = inDef;
		labelGameName.text = LocalizationChartData.GetString(_def.localizedNameID);
		// Runs on GCR.instance, so the load's lifetime follows that object rather than this entry.
		GCR.instance.StartCoroutine( SetTexture(inDef) );
	}
	
	private IEnumerator SetTexture(MiniGameDef inDef)
	{
		Loading(true);
		LevelDef _levelDef = ChartDataObject<LevelDef,LevelChartData>.GetDefWithDefID(inDef.levelRef);
        // With no level def the coroutine ends here, leaving the loading group shown and the
        // button disabled.
        if (_levelDef == null) yield break;

		string path = "Levels/" + _levelDef.defName + "/_IconSplash";
		
		Texture _asset = null;
		yield return GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<Texture >(path, delegate(Texture loadedAsset)
		{
			_asset = loadedAsset;
		}));
		
		textureGameIcon.mainTexture = _asset;
		Loading(false);
	}
	
	public void BtnClicked_Game()
	{
		if(Avatar_Local.instance)
		{
			Avatar_Local.instance.ShowHostPVP(_def);
		}
	}
	
	private void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
		button.isEnabled = !inValue;
	}
	
}// class UI_PVPGameItem
