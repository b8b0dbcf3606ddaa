/*
 * Runs a checkpoint balloon. Until the checkpoint is reached, it restarts the go-chant audio loop
 * when the player crosses a line ahead of it and stops the loop if the player's health runs out.
 * On player entry it emits the checkpoint gem reward, crossfades the balloon to its fly clip,
 * plays effects and reports the checkpoint to the game manager.
 */
using UnityEngine;

namespace MiniGames.PhantomRunner
{
	public class BonusObstacle : MonoBehaviour
	{
		public GemEmitter gemEmitter; //spawn gems source
		
		public float goChantDuration = 2.3f;
		
		public Animation ballonAnimation;
		public AnimationClip flyAnim;
		
		PhantomRunGameManager _game;
		bool _checkpointReached;
		float _lastPlayerPosX;
		
		void OnEnable()
		{
			if (ballonAnimation)
			{
				ballonAnimation.Play();
			}
			
			// OnEnable runs before Start, so on the first enable _game is still null and the last
			// position keeps its default. Later re-enables refresh it.
			if(_game)
			{
				_lastPlayerPosX = _game.player.gameObject.transform.position.x;
			}
			
			_checkpointReached = false;
		}
		
		void Start()
		{
			_game = PhantomRunGameManager.instance;
		}
		
		void Update()
		{
			if(_game!=null && !_checkpointReached)
			{
				float playerPos = _game.player.gameObject.transform.position.x;
				// This is the distance the mover covers in goChantDuration. At speed 10 and 2.3 s,
				// the loop starts 23 units before the obstacle.
				float playerWarningPos = goChantDuration * _game.gameMover.speed;
				
				float triggerGoLine = transform.position.x - playerWarningPos;
				
				// This fires only on the frame the player crosses the line, measured against the
				// previous frame's position.
				if(_lastPlayerPosX < triggerGoLine && playerPos >= triggerGoLine)
				{
					PhantomRunAudio.StopCheckpointGoLoop();
					PhantomRunAudio.StartCheckpointGoLoop();
				}
				
				_lastPlayerPosX = playerPos;
				
				if(_game.player.health<=0)
				{
					PhantomRunAudio.StopCheckpointGoLoop();
				}
			}
		}

		public void OnPlayerEnter()
		{
			int itemCount = _game.GetCheckpointReward();

			gemEmitter.emitCount = itemCount;
			// Sets the time between gems: 10 gems give 0.1 and 30 give 0.05. A reward of 0 gives
			// infinity, and Min keeps 0.1.
			gemEmitter.emitTime = Mathf.Min(0.1f, 1.5f/itemCount);
				
			gemEmitter.StartEmitter();
			
			if (ballonAnimation)
			{
				ballonAnimation.CrossFade(flyAnim.name,.25f);
			}
			
			PhantomRunAudio.PlayCheckpointBalloons();
			PhantomRunAudio.StopCheckpointGoLoop();
			_game.player.PlayCheckpointFX();
			
			_checkpointReached = true;
			
			_game.OnCheckpointReached();
		}
	}
}
