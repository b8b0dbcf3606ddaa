/*
 * Minigame definitions: localization IDs, a level reference, variable names, player limits and
 * fact references. MiniGameChartData also derives a lazily built list of PVP minigames from a
 * ListChartData entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MiniGameDef : BaseDef
{
	[HeaderAttribute ("Localization")]
	public string localizedNameID;

	public string localizedHintID;
	public string localizedHowToPlayID;

	[HeaderAttribute ("Level Ref")]
	public string levelRef;

	[HeaderAttribute ("Variables")]
	public string gameCountVar;
	public string customVar1;
	public string customVar2;
	public int minPlayers;
	public int maxPlayers;
	public bool canWinGems;
	
	[HeaderAttribute ("Facts")]
	public List<string> factsIDs = new List<string>();

	public override void LoadEntry ()
	{
		base.LoadEntry ();
		localizedNameID = LoadString ("LocalizedName");
		localizedHintID = LoadString ("LocalizedHintRef");
		localizedHowToPlayID = LoadString ("LocalizedHowToPlayRef");
		levelRef = LoadString ("LevelRef");
		factsIDs = LoadStringList ("FactRef");
		gameCountVar = LoadString ("GameCountVar");
		customVar1 = LoadString ("Custom1Var");
		customVar2 = LoadString ("Custom2Var");
		minPlayers = LoadInt ("MinPlayers");
		maxPlayers = LoadInt ("MaxPlayers");
		canWinGems = LoadBool ("CanWinGems");
	}
}

public class MiniGameChartData : ChartDataObject<MiniGameDef, MiniGameChartData>
{
	[NonSerialized]
	private List<MiniGameDef> _pvpList = null;
	/// <summary>
	/// Built on first access from the refs of list def "22007". A ref is kept only if it resolves
	/// to a minigame whose levelRef also resolves in LevelChartData. The result is cached even when
	/// it is empty, so the List, MiniGame and Level charts must be loaded before the first read.
	/// </summary>
	public List<MiniGameDef>  PVPList
	{
		get
		{
			if(_pvpList == null)
			{
				_pvpList = new List<MiniGameDef>();
				ListDef pvpMiniGameListDef = ListChartData.GetDefWithDefID("22007");
				if (pvpMiniGameListDef != null)
				{
					for (int i = 0; i < pvpMiniGameListDef.refs.Count; ++i)
					{
						MiniGameDef miniGameDef = MiniGameChartData.GetDefWithDefID(pvpMiniGameListDef.refs[i]);
						if (miniGameDef != null)
						{
							LevelDef miniGameLevelDef = LevelChartData.GetDefWithDefID(miniGameDef.levelRef);
							if(miniGameLevelDef != null)
							{
								_pvpList.Add(miniGameDef);
							}
						}
					}
				}
			}
			return _pvpList;
		}
	}
}
