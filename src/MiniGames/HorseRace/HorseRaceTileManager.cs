/*
 * Pools tile objects along a scrolling layer, with a tile's screen x taken as its local x plus the
 * layer's local x. heartbeat returns tiles that pass -200 on screen to the inactive list, then
 * places inactive tiles at _currentX while that point is under 1100, advancing it by a random
 * spacing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniGames.HorseRace
{
	public class HorseRaceTileManager {
	public List<GameObject> _active = new List<GameObject>();
	public List<GameObject> _inactive = new List<GameObject>();

	public int _minSpacing;
	public int _varSpacing;
	
	public int _currentX;
	
	public int _fixedWidth; 
	
	public HorseRaceGameManager _theGame;

	/// <summary>
	/// Pre-instantiates max copies of the tile, all starting inactive.
	/// </summary>
	public HorseRaceTileManager(GameObject tile, int y, int max, int minSpacing, int varSpacing, int fixedWidth = 0) {
		_theGame = MiniGameBase<HorseRaceGameManager>.instance;

		_minSpacing = minSpacing;
		_varSpacing = varSpacing;
		_fixedWidth = fixedWidth;
		for (int i=0; i<max; i++) {
			GameObject g = SharedUtils.Instance(tile) as GameObject;
			_inactive.Add(g);
		}
	}

	public void reset() {
		// Random starting offset between 0 and _varSpacing.
		_currentX = (int)(Random.value * _varSpacing);

		while (_active.Count > 0) {
			GameObject g = _active[0];
			SharedUtils.SetActive(g, false);
			_active.Remove(g);
			_inactive.Add(g);
		}
		
	}

	public void heartbeat(GameObject textureLayer) {
		// Get active tiles out
		int i;
		GameObject g;
		// Walks backwards so removing an item does not skip the next one.
		for (i=_active.Count - 1; i>=0; i--) {
			g = _active[i];
			if (g.transform.localPosition.x + textureLayer.transform.localPosition.x < -200 ) {
				SharedUtils.SetActive(g, false);
				_active.Remove(g);
				_inactive.Add(g);
			}
		}

		while (_inactive.Count > 0 && _currentX + textureLayer.transform.localPosition.x < 1100) {
			g = _inactive[0];
			_inactive.Remove(g);
			_active.Add(g);
			SharedUtils.SetActive(g, true);
			g.transform.localPosition = new Vector3(_currentX, g.transform.localPosition.y, g.transform.localPosition.z);
			g.transform.parent = textureLayer.transform;
			if (_fixedWidth > 0) {
				// E.g. width 64, min 10, var 20 advances 74 to 94.
				_currentX += _fixedWidth + _minSpacing + (int)(Random.value * _varSpacing);
			}
			else {
				_currentX += _minSpacing + (int)(Random.value * _varSpacing);
			}
		}
		
	}
	}
}
