/*
 * Holds a game manager reference and inspector-set UI parts: start and level-complete objects,
 * shot and gem count labels, and a fade tween.
 */
using UnityEngine;
using MiniGames.PhantomBlast;


namespace MiniGames.PhantomBlast
{
	public class PhantomBlastUIManager : MonoBehaviour
	{
		PhantomBlastGameManager gameManager;
		public GameObject startGoText;
		public GameObject levelCompleteText;
		public UILabel shotCountText;
		public UILabel gemCountLabel;
		public UITweener tweenFade;
	}
}
