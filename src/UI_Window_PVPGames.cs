/*
 * Fills a scrollable grid with one item per mini game in a chart list, skipping mini games whose
 * level is missing or unavailable. OnOpen builds the list, then hides the HUD loading indicator.
 */
using UnityEngine;
using FENSANOR.NGUI;

public class UI_Window_PVPGames : UIWindow
{
	// Designer configurable.
	public UIGrid gridGameList;
	public UIScrollView scrollGameList;
	public UI_PVPGameItem prefabMiniGame;

	protected override void OnOpen()
	{
		base.OnOpen();

		BuildList();
		UI_HUD.instance.Loading(false);
	}

	// Build the mini games list.
	private void BuildList()
	{
		ListDef listMiniGames = ChartDataObject<ListDef, ListChartData>.GetDefWithDefID("22007");

		for ( int i = 0; i < listMiniGames.refs.Count; i++ )
		{
			MiniGameDef miniGame = ChartDataObject<MiniGameDef, MiniGameChartData>.GetDefWithDefID(listMiniGames.refs[i]);
			LevelDef levelForMG = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(miniGame.levelRef);
			// A mini game gets an item only if its levelRef resolves to an available level. The
			// warning names the level if it was found, else the raw ref.
			if (levelForMG == null || !levelForMG.isAvailable)
			{
				Dbg.LogWarning("Level not available: " + (levelForMG != null ? levelForMG.defName : miniGame.levelRef));
				continue;
			}

			UI_PVPGameItem actGameItem = SharedUtils.Instance(prefabMiniGame) as UI_PVPGameItem;
			// The local transform is reset after parenting so the item starts at the grid's origin
			// with unit scale before the grid lays it out.
			actGameItem.transform.parent = gridGameList.transform;
			actGameItem.transform.localPosition = Vector3.zero;
			actGameItem.transform.localRotation = Quaternion.identity;
			actGameItem.transform.localScale = Vector3.one;
			actGameItem.Setup(miniGame);
			// Named by defName, which is what the alphabetic sorting below orders by.
			actGameItem.gameObject.name = miniGame.defName;
		}

		gridGameList.sorting = UIGrid.Sorting.Alphabetic;
		gridGameList.repositionNow = true;
		scrollGameList.ResetPosition();
	}

}
