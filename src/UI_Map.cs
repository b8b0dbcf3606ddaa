/*
 * Map window that, on every enable, rebuilds its grid with one button per level def except login
 * menu, minigame and den levels. Each button's tween, if it has one, gets a random delay of 0 to
 * 0.3 s and duration of 0.3 to 0.5 s and plays from zero scale, so the buttons pop in staggered.
 * Two static handlers teleport to store interiors looked up by def name.
 */
using UnityEngine;
using System.Collections.Generic;
using FENSANOR.NGUI;

[ManagedBehaviourManager("WindowManager")]

public class UI_Map : ManagedBehaviour
{
	public 			UIWindow			window;
	public			UIGrid				gridMapItems;
	public			UIScrollView		scrollViewMapItems;	
	public			UI_Btn_MapItem		mapItemPrefab;

	List<UITweener> _buttonOpenTweens = new List<UITweener>();

	public override void MOnEnable()
	{
		base.MOnEnable();
		
		// The buttons of the last open go, so that each level has one button.
		SharedUtils.DestroyChildren(gridMapItems.transform);
		// Cleared together with the grid children, so only tweens of the buttons built in this
		// pass are restarted below.
		_buttonOpenTweens.Clear();
		
		for (int i=0; i<ChartDataObject<LevelDef, LevelChartData>.instance.defList.Count; i++)
		{
			LevelDef lvlDef = ChartDataObject<LevelDef, LevelChartData>.instance.defList[i];
			if (lvlDef.levelType != ELevelType.MENU_LOGIN
				&& lvlDef.levelType != ELevelType.MINIGAME
				&& lvlDef.levelType != ELevelType.DEN
				)
			{
				UI_Btn_MapItem mapItem = SharedUtils.Instance( mapItemPrefab ) as UI_Btn_MapItem;
				mapItem.transform.parent = gridMapItems.transform;
				mapItem.transform.localScale = SharedUtils.One;
				mapItem.Setup(lvlDef);
				
				UITweener twn = mapItem.gameObject.GetComponent<UITweener>();
				if (twn != null)
				{
					_buttonOpenTweens.Add(twn);
				}
			}
		}
		// Asks the NGUI grid to lay out the new children instead of laying them out here.
		gridMapItems.repositionNow = true;

		for(int i = 0; i < _buttonOpenTweens.Count; ++i)
		{
			if (_buttonOpenTweens[i] != null)
			{
				// Zero scale is set before the tween so a button stays hidden during its random
				// delay instead of showing at full size.
				_buttonOpenTweens[i].gameObject.transform.localScale = SharedUtils.Zero;
				float delay = SharedUtils.Randomize(0f, 0.3f);
				float duration = SharedUtils.Randomize(0.3f, 0.5f);
				_buttonOpenTweens[i].delay = delay;
				_buttonOpenTweens[i].duration = duration;
				
				_buttonOpenTweens[i].ResetToBeginning();
				_buttonOpenTweens[i].Play(true);
			}
		}

	}

	public static void BtnClicked_JamaaStoreStatic()
	{
		LevelDef jamaaStore = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefName("Jamaa/Interior_Store");
		SingletonManagerBase<LevelManager>.instance.TeleportToLevel(jamaaStore.defID);
	}

	public static void BtnClicked_JamMartInteriorStatic()
	{
		LevelDef JamMartInterior = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefName("Jamaa/Interior_Jam_Mart");
		SingletonManagerBase<LevelManager>.instance.TeleportToLevel(JamMartInterior.defID);
	}
	


} // class UI_Map
