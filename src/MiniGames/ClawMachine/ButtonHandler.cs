/*
 * Turns a held left or right button into movement flags on the claw game manager, and checks those
 * flags every frame once the manager singleton exists.
 */
using UnityEngine;
using MiniGames.ClawMachine;

namespace MiniGames.ClawMachine
{
	public class ButtonHandler : MonoBehaviour 
	{
		bool _buttonDown;
		bool _gameStart;
		
		/// <summary>
		/// Only stores the press state here, so that Update applies it on every frame while the
		/// button is held.
		/// </summary>
		void OnPress(bool isPressed)
		{
			if (isPressed)
			{
				_buttonDown = true;
			}
			else
			{
				_buttonDown = false;
			}
		}
		
		public bool isRight;
		
		ClawGameManager gameManager;
		
		void Update()
		{
			if(_gameStart)
			{
				if(_buttonDown)
				{
					// Holding either button clears setToMove.
					gameManager.setToMove = false;
					
					if(isRight)
					{
						gameManager.moveRight = true;
				 	}
					else
					{
						gameManager.moveLeft = true;
					}
				}
				else
				{
					if(isRight)
					{
						gameManager.moveRight = false;
					}
					else
					{
						gameManager.moveLeft = false;
					}
				}
			}
			else
			{
				// Until the manager is found, this branch retries every frame; _gameStart then
				// stays true.
				gameManager = MiniGameBase<ClawGameManager>.instance;
				
				if(gameManager != null)
				{
					_gameStart = true;
				}
			}
		}
	}
}
