/*
 * Turns each primary mouse button press, checked every frame, into a jump by the game manager's
 * local player, with the manager instance fetched once at Start.
 */
using UnityEngine;
using MiniGames.HorseRace;

namespace MiniGames.HorseRace
{
	public class HorseRaceInputHandler : MonoBehaviour 
	{
        private HorseRaceGameManager _game;

		void Start () 
		{
            _game = HorseRaceGameManager.instance; 		
		}
		
		void Update ()
		{
            var click = Input.GetMouseButtonDown(0);

			if (click)
			{			
                HandleHorseRaceTouch();
			}
		}

        private void HandleHorseRaceTouch()
        {
            _game._myPlayer.jump();
        }
	}
}
