using UnityEngine;

namespace MiniGames.PhantomRunner
{
	public class BatPopper : MonoBehaviour 
	{
	    public ParticleSystem[] batParticleSystems;
	    public GemEmitter gemEmiiter;

		const string BALANCE_DEF_ID = "20419";
		PhantomRunGameManager _game;
		Camera _gameCamera;
		
		// The world space touch radius around the particle to pop it.
		public float touchRadius = 1.5f;
		
		// The world space min lifetime the particle needs to not spawn gems when popped.
		public float minParticleLifetime;
		
		// The gem emitter we spawn gems at when a bat is killed.
		public GemEmitter gemEmitter;
		int gemReward = 1;
		
		
		// How far ahead of the combo emitter System should we activate the bat. (-1 means never turn off)
		public float activateDistance = 30;
		
		// By default the emitter's max particle count is huge.
		// We wanna manually set this to the amount of bats we want
		public int maxParticles = 1;
		
		// The bat animates off, then disables on a timer, so we need to keep track of whether he's active separately.
		bool _activated;

		// Particle at this bat's position.
		public ParticleSystem batPopFX;
		
	    [Space(10f)]
	    public ParticleSystem batFX;
	
		void OnEnable()
		{
			SetMaxParticles();
			
			// Start off if we need it right away
			if(activateDistance < 0)
			{
				_activated = true;
				batFX.gameObject.SetActive(true);
			}
			else
			{
				_activated = false;
				batFX.gameObject.SetActive(false);				
			}

		}
		
		void Start()
		{
			_game = PhantomRunGameManager.instance;
			if(_game && _game.gameCamera)
			{
				_gameCamera = _game.gameCamera.GetComponent<Camera>();
			}
			
			MiniGameBalanceDef gemCountDef = MiniGameBalanceDef.GetDefWithDefID(BALANCE_DEF_ID, true);
			if(gemCountDef!=null){
				gemReward = gemCountDef.Int;
			}
			
			if (batPopFX)
			{
				batPopFX.Stop();
			}
		}
		
		void Update()
		{
			// don't do any checks if the game is paused
			if(!_game.input.enabled || _game.IsPaused()) return;
			
			if(!_activated)
			{
				float myXPos = transform.position.x;
				float gameMoverX = _game.gameMover.transform.position.x;

				float relativeDist = myXPos - gameMoverX;
				
				if(myXPos > gameMoverX && relativeDist <= activateDistance)
				{
					batFX.gameObject.SetActive(true);
					_activated = true;
				}
			}
			else
			{
				bool hasTapped=false;

#if UNITY_WEBPLAYER || UNITY_EDITOR || UNITY_WEBGL
				if(Input.GetMouseButtonDown(0)) 
				{
					hasTapped = true;
				}
#else
				foreach(Touch t in Input.touches)
				{
					if(t.phase == TouchPhase.Began) 
					{
						hasTapped = true;
						break;
					}
				}
#endif
				if(hasTapped && batParticleSystems != null && _game!=null)
				{
					foreach(ParticleSystem ps in batParticleSystems)
					{

						bool bFoundObject = false;

						ParticleSystem.Particle[] allParticles = new ParticleSystem.Particle[ps.particleCount];
						int particlesFound = ps.GetParticles(allParticles);
						
						for(int i=0; i<particlesFound; i++)
						{
							// don't allow the bat to die if it's not "alive"
							if(allParticles[i].startLifetime-allParticles[i].lifetime <= minParticleLifetime) continue;
							
							// find the world space position of the particle, if the particle
							// is using local space then we need to multiple this by it's
							// transform
							Vector3 partWorldPos = allParticles[i].position;
							if(ps.simulationSpace == ParticleSystemSimulationSpace.Local)
							{
								partWorldPos = ps.gameObject.transform.TransformPoint(allParticles[i].position);
							}
							
							// create a plane at the z depth of the particle
							Plane partPlane = new Plane(Vector3.forward, partWorldPos);
							
							// then a raycast where the player tapped from their camera
							Ray touch = _gameCamera.ScreenPointToRay(Input.mousePosition);
							
							// determine if the touch raycast actually hit it's z-located plane
							// if it did, we can compare that point with the circular region
							// we've allowed the player to tap in
							float enter = 0f;
							
							if(partPlane.Raycast(touch, out enter))
							{
								// find the point on that plane the player tapped
								Vector3 touchPoint3D = touch.GetPoint(enter);

								// get the distance between that point and the particle
								if(Vector3.Distance(touchPoint3D, partWorldPos) <= touchRadius)
								{
									bFoundObject = true;
								}
							}
							
							// if we found the particle, kill it, spawn some gems, and animate
							// more emitters in the other direction, finally start that animation on a delay
							// from the kill method.
							if(bFoundObject)
							{
								//it killed the particle
								allParticles[i].lifetime = -1f;
								ps.SetParticles(allParticles, particlesFound);
								
								ps.maxParticles = ps.maxParticles-1;
								
								// play a gem emitter
								gemEmitter.transform.position = partWorldPos;
								gemEmitter.StartEmitter(gemReward,0f,0f, true);
								
								if(batPopFX)
								{
									batPopFX.gameObject.transform.position = partWorldPos;
									batPopFX.Emit(10);
								}
								PhantomRunAudio.PlayBatPop();
								
								break;
							}

						}
						
						if(bFoundObject)
						{
							break;
						}
						
					}
				}
			}
		}
		
		void SetMaxParticles()
		{
			if(batParticleSystems!= null){
				for(int i = 0 ; i < batParticleSystems.Length; i++){

				    batParticleSystems[i].maxParticles = maxParticles;
				}
			}
			
		}
	}
}
