/*
 * Simulates one rider in the horse race. A local rider ramps its own speed toward a cap each frame
 * and sends position, speed and a state code through the game manager every quarter second or on
 * finishing. A remote rider extrapolates the position and velocity delivered by
 * receivePositionData and eases its avatar toward that position. heartbeatIntro walks the avatar
 * to the start line and heartbeat drives the race; boost and jump only set timers that heartbeat
 * and updateJumptimer count down. replacePlayer lets a rider borrow another's avatar and state
 * until prepareForStart restores its own.
 */
using UnityEngine;
using System;

namespace MiniGames.HorseRace
{
	public class HorseRacePlayer : MonoBehaviour {
		private const int HURDLE_BUFFER_AMOUNT = 100;
		/// <summary>
		/// Seconds between position messages from a local rider; remote riders also reuse it as the
		/// fraction of the remaining gap their avatar closes each frame.
		/// </summary>
		private const float UPDATE_POSITION_TIME = 0.25f;
		private const int SPEED_BOOST_TIMER = 2;
		/// <summary>
		/// Speed caps in track units per second: boosting, normal running, inside a splash volume
		/// or after landing in a hurdle, and after the finish line.
		/// </summary>
		private const int MAX_SPEED_BOOST = 600;
		private const int MAX_SPEED_RUN = 425;
		private const int MAX_SPEED_FALL = 100;
		private const int MAX_SPEED_FINISH = 200;
		/// <summary>
		/// Rates in units per second per second: toward the boost cap, toward the run cap, down to
		/// a lower cap, and toward finish speed.
		/// </summary>
		private const int BOOST_ACCELERATION = 450;
		private const int RUN_ACCELERATION = 225;
		private const int SLOWDOWN_ACCELERATION = 650;
		private const int STOP_ACCELERATION = 350;
		
		private const float JUMP_TIMER = 1.2f;
		
		// Animation list
		private const int ANIM_JUMP_IN = 35;
		private const int ANIM_IDLE_EAST = 37;
		
		private HorseRaceGameManager _theGame;
		
		public AvatarScreen _avatar;
		/// <summary>
		/// The rider's own avatar, parked while replacePlayer shows another rider's;
		/// prepareForStart puts it back.
		/// </summary>
		private AvatarScreen _replacedAvatar;
	
		private float _jumpingTimer = 0;

		public int _pId;
		public int _sfsId;
		public int _trackLane;
		private bool _localPlayer;

		public float _trackX;
		private float _startX;
		private float _introSpeed;
		private float _speedX;
		private float _updatePositionTimer = 0;
		private float _serverPositionX;
		private float _serverVelocityX;
		/// <summary>
		/// 0 while racing, 1 after crossing the finish and slowing to finish speed, 2 once stopped
		/// at the lane's end point.
		/// </summary>
		private int _raceCompleteState = 0;
		public int _finishPlace = 0;
		private string _name;
		private int _upcomingHurdleIndex = 0;
		public int _laneMarkerIndex;
		private float _speedBoostTimer = 0;
		private int _boostsAvailable;
		private bool _perfectRace;
		/// <summary>
		/// Lowered to MAX_SPEED_FALL while in a splash volume and restored on leaving it.
		/// </summary>
		private int _maxRunSpeed = MAX_SPEED_RUN;
		
		public GameObject _trackLayer;
		private bool _isAI = false;
	
		private HorseRaceAIProfile _aiProfile;
		private System.Random _aiRaceRandomizer;
		private bool[] _aiHurdleDecide;
		
		public HorseRacePlayer () {
			_theGame = MiniGameBase<HorseRaceGameManager>.instance;
			newRandom.Next(1, 5);
		}

		public System.Random newRandom = new System.Random(5); // Create a new Random
		
		/// <summary>
		/// When the other rider's avatar is parented, both avatars are detached and hidden, this
		/// rider's own avatar is parked the first time (a later borrowed one is destroyed instead),
		/// and the other avatar moves onto this lane layer. Name, lane, local flag and _perfectRace
		/// are not copied.
		/// </summary>
		public void replacePlayer(HorseRacePlayer player) {
			ActorBase goParent = null;
			if (player._avatar != null) {
				goParent = player._avatar.avatar;
			}
			if (goParent != null && goParent.transform.parent != null) {
				goParent.transform.parent = null;
				SharedUtils.SetActive(goParent.gameObject, false);
				_avatar.avatar.transform.parent = null;
				SharedUtils.SetActive(_avatar.avatar.gameObject, false);
				if (_replacedAvatar == null) {
					_replacedAvatar = _avatar;
				} else {
					_avatar.destroy();
				}
				_avatar = player._avatar;
				_avatar.avatar.transform.parent = _trackLayer.transform;
				SharedUtils.SetActive(_avatar.avatar.gameObject, true);
			}
			_laneMarkerIndex = player._laneMarkerIndex;
			_jumpingTimer = player._jumpingTimer;
			_trackX = player._trackX;
			_startX = player._startX;
			_introSpeed = player._introSpeed;
			_speedX = player._speedX;
			_updatePositionTimer = player._updatePositionTimer;
			_serverPositionX = player._serverPositionX;
			_serverVelocityX = player._serverVelocityX;
			_raceCompleteState = player._raceCompleteState;
			_finishPlace = player._finishPlace;
			_upcomingHurdleIndex = player._upcomingHurdleIndex;
			_speedBoostTimer = player._speedBoostTimer;
			_boostsAvailable = player._boostsAvailable;
			if (_trackLayer) {
				SharedUtils.SetActive(_trackLayer, true);
			}
		}
		
		/// <summary>
		/// Clears the avatar so init creates a fresh one; posX becomes the server position init
		/// copies into the avatar's x.
		/// </summary>
		public void setupHumanPlayer(bool isLocal, int posX, string name) {
			_name = name;
			_avatar = null;
			_raceCompleteState = 0;
			_serverPositionX = posX;
			_localPlayer = isLocal;
		}

		/// <summary>
		/// Swaps any borrowed avatar back, resets race fields and sets x to -100 so heartbeatIntro
		/// walks the avatar up to startX.
		/// </summary>
		public void prepareForStart(int startX) {
			if (_replacedAvatar != null) {
				if (_avatar != null) {
					if (_avatar.avatar.transform.parent) {
						_avatar.avatar.transform.parent = null;
					}
					_avatar.destroy();
					_avatar = null;
				}
				_avatar = _replacedAvatar;
				_replacedAvatar = null;
				_avatar.avatar.transform.parent = _trackLayer.transform;
				SharedUtils.SetActive(_avatar.avatar.gameObject, true);
			}
			if (_trackLayer) {
				SharedUtils.SetActive(_trackLayer, true);
			}
			_laneMarkerIndex = 0;
			_upcomingHurdleIndex = 0;
			_startX = startX;
			_raceCompleteState = 0;
			_jumpingTimer = 0;
			_speedX = 0;
			_serverPositionX = _startX;
			_serverVelocityX = 0;
			_avatar.x = -100;
			// Random.value lies in 0..1, so the walk-in speed is 85 to 170 units per second.
			_introSpeed = (0.2f + UnityEngine.Random.value * 0.2f) * MAX_SPEED_RUN;
			_boostsAvailable = 3;
			_speedBoostTimer = 0;
			_perfectRace = true;
		}
		
		public void start() {
		}

		/// <summary>
		/// E.g. start 100, track length 5000, x 2600 gives 0.5; any finish state reports 1.
		/// </summary>
		public float percentComplete() {
			if (_raceCompleteState > 0) {
				return 1.0f;
			}
			return (_avatar.x - _startX)/_theGame._trackLength;
		}
		
		public void init(int trackLane) {
			if (_avatar == null) {
			    _avatar = new AvatarScreen();
			} 
			_serverVelocityX = 0;
			_trackX = 0;
			_speedX = 0;
			_jumpingTimer = 0;
			_updatePositionTimer = 0;
			_trackLane = trackLane;		
			if (_trackLayer == null) {
				// The rider's lane, on the track's player layer, which scrolls with the track.
				_trackLayer = new GameObject("Lane" + trackLane);
				_trackLayer.transform.parent = _theGame._layerPlayer.transform;
			}
			_avatar.x = _serverPositionX;
			_avatar.avatar = AvatarManager.CreateAvatarNow("22089", AvatarInfo.CreateDefault("28527"), 
				Vector3.zero, Quaternion.identity, 
				new System.Action<ActorInfo>(AvatarCreateDone));
		}
		/// <summary>
		/// Gives the new avatar the pose of the playerPositions child whose index is this lane,
		/// then parents it under the player layer.
		/// </summary>
		private void AvatarCreateDone(ActorInfo inInfo) {
			Transform parentTrans = _theGame.playerPositions.transform.GetChild (_trackLane);
			_avatar.avatar.transform.localPosition = parentTrans.localPosition;
			_avatar.avatar.transform.localRotation = parentTrans.localRotation;
			_avatar.avatar.transform.parent = _theGame._layerPlayer.transform;
		}
	
		/// <summary>
		/// Codes match those heartbeat sends: only 3 and 4 change the finish state; other codes
		/// just update position and velocity.
		/// </summary>
		public void receivePositionData(int posX, int velX, int state) {
			_serverPositionX = posX;
			_serverVelocityX = velX;
			switch (state) {
				case 1: // Jumping
					break;
				case 3: //RaceState.COMPLETE_WAITING
					_raceCompleteState = 1;
					break;
				case 4: //RaceState.COMPLETED
					if (_raceCompleteState != 2) {
						_raceCompleteState = 2;
					}
					break;
			}
		}
		
		public void updateJumptimer(float frameTime) {
			if (_jumpingTimer > 0) {
				_jumpingTimer -= frameTime;
				if (_jumpingTimer <= 0) {
					cancelJump();
				}		
			}	
		}
		
		/// <summary>
		/// On landing mid-race inside a hurdle, speed drops to fall speed unless a boost is
		/// running.
		/// </summary>
		public void cancelJump() {
			_jumpingTimer = 0;
			if (_theGame._gameState == HorseRaceGameManager.GameState.RACING) {
				HorseRaceHurdle hurdle = isInHurdle();
				if (hurdle != null) {
					if (_speedBoostTimer <= 0 && _speedX > MAX_SPEED_FALL) {
						_speedX = MAX_SPEED_FALL;
					}
				}
			}
		}
		
		private HorseRaceHurdle isInHurdle() {
			HorseRaceHurdle hurdle = null;
			float layerX = _trackLayer.transform.parent.transform.localPosition.x + _avatar.x;
			return hurdle;
		}

		/// <summary>
		/// Clamps so the avatar stops exactly at startX and reports arrival: x -100, startX 0,
		/// speed 100, frame 0.5 s gives x -50.
		/// </summary>
		public bool heartbeatIntro(float frameTime) {
			if (_avatar != null) {
				updateJumptimer(frameTime);
				if (_avatar.x < _startX) {
					float speed = _introSpeed*frameTime;
					_avatar.x += speed;
					if (_avatar.x >= _startX) {
						_avatar.x = _startX;
					}
				}
				return (_avatar.x == _startX);
			}
			return false;
		
		}
		
		
		/// <summary>
		/// Caps come from the boost timer first; then either the local or the remote branch moves
		/// the rider, and splash state is updated last.
		/// </summary>
		public void heartbeat(float frameTime) {
			bool justFinished = false;
			HorseRaceHurdle hurdle ;
			float layerX;
			int maxSpeed = _maxRunSpeed;
			int acceleration = RUN_ACCELERATION;
			updateJumptimer(frameTime);
			
			if (_speedBoostTimer > 0) {
				_speedBoostTimer -= frameTime;
				if (_speedBoostTimer > 0) {
					maxSpeed  = MAX_SPEED_BOOST;
					acceleration = BOOST_ACCELERATION;
				} else {
					_speedBoostTimer = 0;
				}
			}
			bool updateServer = false;
			if (_localPlayer) {			
				// user controlled
				if (_raceCompleteState > 0) {
					if (_raceCompleteState == 1) {
						// The end point lies 400 past the finish, plus 150 on odd lanes: track
						// 5000, startX 100, lane 3 gives 5650.
						if (_avatar.x < (_theGame._trackLength + _startX + 400 + 150 * ( _trackLane % 2 ))) {
							// Eases toward finish speed from either side, clamped so it never
							// overshoots.
							if (_speedX > MAX_SPEED_FINISH) {
								_speedX -= frameTime * STOP_ACCELERATION;
								if (_speedX < MAX_SPEED_FINISH) {
									_speedX = MAX_SPEED_FINISH;
								}
							} else if (_speedX < MAX_SPEED_FINISH) {
								_speedX += frameTime * STOP_ACCELERATION;
								if (_speedX > MAX_SPEED_FINISH) {
									_speedX = MAX_SPEED_FINISH;
								}
							}
						}
						else {
						_raceCompleteState = 2;
							_speedX = 0;
							justFinished = true;
							_avatar.x = _theGame._trackLength + _startX + 400 + 150 * ( _trackLane % 2 );
						}
					}
				}
				else if (_speedX < maxSpeed) {
					// E.g. from 0 at 0.1 s per frame, speed gains 22.5.
					_speedX += frameTime * acceleration;
					if (_speedX > maxSpeed) {
						_speedX = maxSpeed;
					}
				} else if (_speedX > maxSpeed) {
					// Above the cap, as after a boost ends or on entering a splash volume, speed
					// falls at the faster slowdown rate.
					_speedX -= frameTime * SLOWDOWN_ACCELERATION;
					if (_speedX < maxSpeed) {
						_speedX = maxSpeed;
					}
				}
				
				layerX = _trackLayer.transform.parent.transform.localPosition.x + _avatar.x;
			
				// Calculate moving distance
				float distance = _speedX * frameTime;
				// Check if adjusting for hurdle impact is needed
				while (_upcomingHurdleIndex < _theGame._theHurdles.Count) {
					hurdle = _theGame._theHurdles[_upcomingHurdleIndex].GetComponent<HorseRaceHurdle>();
					break;
				}
				
				_trackX = distance;
				// Calculate moving distance on the screen
				_avatar.x += _trackX;
				// Crossing the finish line sets state 1 and forces a message this frame.
				if (_raceCompleteState == 0 && _avatar.x > _theGame._trackLength + _startX) {
					_raceCompleteState = 1;
					justFinished = true;
				}
				
				// A finished rider that has stopped no longer advances the timer, so its messages
				// stop.
				if (_raceCompleteState == 0 || _speedX != 0) {
					_updatePositionTimer += frameTime;
				}
				if (_updatePositionTimer >= UPDATE_POSITION_TIME || justFinished) {
					// Time to update your position to server
					// if you're a computer, pass on the message
					if (!_isAI || justFinished) {
						string[] vars = new string[5];
						vars[0] = "pos";
						// Ids are sent 1-based so 0 is never used; a negative id marks a computer
						// rider.
						vars[1] = (_isAI?(-(_pId+1)):(_pId+1))  + "";
						vars[2] = ((int)_avatar.x) + "";
						vars[3] = ((int)_speedX) + "";
						if (_raceCompleteState > 0) {
							if (_raceCompleteState == 2) {
								vars[4] = "4";
							}
							else {
								vars[4] = "3";
							}
						} else if (_jumpingTimer > 0){
							vars[4] = "1";
						} else {
							vars[4] = "0";
						}
						_theGame.messageServer(vars);
						_updatePositionTimer = 0;
					}
					
					updateServer = _speedX > 0;
				}
				
			} else {
				// server controlled
				if (_raceCompleteState > 0) {
					if (_raceCompleteState == 1) {
						if (_serverVelocityX > MAX_SPEED_FINISH) {
							_serverVelocityX -= frameTime * STOP_ACCELERATION;
							if (_serverVelocityX < MAX_SPEED_FINISH) {
								_serverVelocityX = MAX_SPEED_FINISH;
							}
						} else if (_serverVelocityX < MAX_SPEED_FINISH) {
							_serverVelocityX += frameTime * STOP_ACCELERATION;
							if (_serverVelocityX > MAX_SPEED_FINISH) {
								_serverVelocityX = MAX_SPEED_FINISH;
							}
						}
					}
					else {
						_serverVelocityX = 0;
						_serverPositionX = _theGame._trackLength + _startX + 400 + 150 * ( _trackLane % 2 );
					}
				}
				else if (_serverVelocityX < maxSpeed) {
					_serverVelocityX += frameTime * acceleration;
					if (_serverVelocityX > maxSpeed) {
					_serverVelocityX = maxSpeed;
					}
				} else if (_serverVelocityX > maxSpeed) {
					_serverVelocityX -= frameTime * SLOWDOWN_ACCELERATION;
					if (_serverVelocityX < maxSpeed) {
					_serverVelocityX = maxSpeed;
					}
				}
				
				// Calculate moving distance
				_serverPositionX += _serverVelocityX * frameTime;
				if (_serverPositionX > _theGame._trackLength + _startX + 400 + 150 * ( _trackLane % 2 )) {
					_serverPositionX = _theGame._trackLength + _startX + 400 + 150 * ( _trackLane % 2 );
				}
				// Closes a quarter of the gap each frame: a gap of 40 moves the avatar 10.
				float diff = _serverPositionX - _avatar.x;
				_avatar.x += diff * UPDATE_POSITION_TIME;
				
				updateServer = (_serverPositionX > 0);
				if (updateServer) {
					layerX = _avatar.x;
				}
			}
			string splashType = null;
			// Splash checks are skipped mid-jump; hurdle types 0 to 3 pick the splash name.
			if (_jumpingTimer <= 0) {
				if (_raceCompleteState == 0 || updateServer) {
					hurdle = isInHurdle();
					if (hurdle != null) {
						switch(hurdle._type) {
						case 0:
							splashType = "hay";
							break;
						case 1:
							splashType = "mud";
							break;
						case 2:
							splashType = "water";
							break;
						case 3:
							splashType = "grass";
							break;
						}
					}
				}
			}
			// Acts only on entering or leaving: leaving restores the run cap, entering lowers it
			// and clears _perfectRace.
			if (splashType == null) {
				if (_avatar._bInSplashVolume) {
					_maxRunSpeed = MAX_SPEED_RUN;
					
					_avatar.toggleSplash(false, null);
				}
			} else {
				if (!_avatar._bInSplashVolume) {
					_perfectRace = false;
					_maxRunSpeed = MAX_SPEED_FALL;
					
					_avatar.toggleSplash(true, splashType);
				}
			}
		}

		public void remove() {
		}
		
		/// <summary>
		/// A network boost skips every check, the count included; a local one needs no active
		/// boost, an unfinished race and a boost left.
		/// </summary>
		public bool boost(bool fromNetwork) {
			if (_avatar != null) {
				if (fromNetwork || (_speedBoostTimer <= 0 && _raceCompleteState == 0 && _boostsAvailable > 0)) {
					_boostsAvailable--;
					_speedBoostTimer = SPEED_BOOST_TIMER;

					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Needs the rider at or past the start, racing, not already jumping and outside a splash
		/// volume.
		/// </summary>
		public bool jump() {
			if (_avatar != null) {
				if (_avatar.x >= _startX && _raceCompleteState == 0 && _jumpingTimer <= 0 && !_avatar._bInSplashVolume) {
					_jumpingTimer = JUMP_TIMER;
					_avatar.avatar.Mesh.PlayAnim("Jump", false, false);
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// The seed fixes the profile and all 64 decisions; Next(100) yields 0 to 99, so a
		/// probability of 70 makes values 0 to 69 true.
		/// </summary>
		public void setAIRaceRandomizer(int randomSeed) {
			_aiRaceRandomizer = new System.Random(randomSeed);
			_aiProfile = _theGame._aiProfiles[_aiRaceRandomizer.Next(0, _theGame._aiProfiles.Length)];
			_aiHurdleDecide = new bool[64];
			for (int i = 0; i < 64; i++) {
				_aiHurdleDecide[i] = _aiRaceRandomizer.Next(100) < _aiProfile._jumpDetectionProbability;
			} 
		}
		
		
		
		/// <summary>
		/// toggleSplash records only the flag; the type argument is ignored.
		/// </summary>
		public class AvatarScreen {
			public float x;
			public float y;
			public bool _bInSplashVolume = false;
			public ActorBase avatar;
			
			public void toggleSplash(bool on, string type = null) {
				_bInSplashVolume = on;
			}
			
			public void destroy() {
				if (avatar != null) {
					UnityEngine.Object.Destroy(avatar.gameObject);
					avatar = null;
				}
			}

			
		}
		
	}
}
