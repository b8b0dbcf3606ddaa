using UnityEngine;
using System.Collections.Generic;
using FENSANOR.NGUI;

/**
 * @class UI_Map_Dens
 * @brief Construct an Array of MapItems from LevelChartData
 **/

public class UI_Map_Dens : UIWindow
{
	/// <summary>
	/// Den picker window: on enable it adds a button for each level def of type DEN to the grid and
	/// pops them in with random tween delays and durations, as the map does; on disable it destroys
	/// the grid's children. A button handler teleports to a level looked up by def name and tweens
	/// the HUD in.
	/// </summary>
	public 			UIWindow			window;
	public			UIGrid				gridSelectDen;
	public			UIScrollView		scrollViewSelectDen;
	public			UI_Btn_MapItem		mapItemPrefab;
	
	
	List<UITweener> _buttonOpenTweens = new List<UITweener>();

	public override void MOnEnable()
	{
		base.MOnEnable();
	
		for (int i=0; i<ChartDataObject<LevelDef, LevelChartData>.instance.defList.Count; i++)
		{
			LevelDef lvlDef = ChartDataObject<LevelDef, LevelChartData>.instance.defList[i];
			if (lvlDef.levelType == ELevelType.DEN )
			{
				UI_Btn_MapItem mapItem = SharedUtils.Instance( mapItemPrefab ) as UI_Btn_MapItem;
				mapItem.transform.parent = gridSelectDen.transform;
				mapItem.transform.localScale = SharedUtils.One;
				mapItem.Setup(lvlDef);
				
				UITweener twn = mapItem.gameObject.GetComponent<UITweener>();
				if (twn != null)
				{
					_buttonOpenTweens.Add(twn);
				}
			}
		}
		gridSelectDen.repositionNow = true;
		
		for(int i = 0; i < _buttonOpenTweens.Count; ++i)
		{
			// Tweens whose buttons have been destroyed compare equal to null under Unity's
			// overloaded operator, and this check skips them.
			if (_buttonOpenTweens[i] != null)
			{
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

	public override void MOnDisable()
	{
		base.MOnDisable();
		// Destroy is deferred to the end of the frame, so childCount stays the same during the
		// loop and indexing by i reaches every child.
		for(int i =0; i < gridSelectDen.transform.childCount; ++i)
		{
			Transform child = gridSelectDen.transform.GetChild(i);
			Destroy(child.gameObject);
		}
	}
	
	public void BtnClicked_GotoDenStore()
	{
		LevelDef CoralStore = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefName("Coral_Canyons/World");
		SingletonManagerBase<LevelManager>.instance.TeleportToLevel(CoralStore.defID);
		// The HUD is tweened back in right after the teleport is requested.
		UI_HUD.instance.TweenIn();
	}
	
	private void OnDenChanged( IMessage inMsg )
	{
		
	}

} // class UI_Map_Dens
