/*
 * Holds label references for an end-of-game popup; Start and Update are empty.
 */
using UnityEngine;

public class PvpTriviaEndGamePopUp : MonoBehaviour 
{
	public UILabel labelRoundResult;
	public UILabel labelGemsEarned;
	public UILabel labelNumGems;

	public UILabel labelClose;
	
	void Start () {
	}
	
	void Update () {
	}
}
