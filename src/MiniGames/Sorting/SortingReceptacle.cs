using UnityEngine;


namespace MiniGames.Sorting
{
	// Sorting

	public class SortingReceptacle : MonoBehaviour
	{
		// Properties

		public SortingItemType receivingType;
		public Animation anim;
		public GameObject fx;
		
		SortingGameManager _game;
		
		ParticleSystem[] _cachedFx;
		
		
		// Implementation
		
		void Start()
		{
			// Hook up game
			
			_game = MiniGameBase<SortingGameManager>.instance;
		
			// Cache the particles
			
			if (fx)
			{
				_cachedFx = fx.GetComponentsInChildren<ParticleSystem>();
			}			
		}
	
		/// <summary>
		/// Triggered by any collider entering; assumes it has an attached rigidbody, since that is
		/// read before any check.
		/// </summary>
		void OnTriggerEnter(Collider sortingItem)
		{
			// If the item has a sorting item component, and the item itself is active, handle it
		
			SortingItem si = sortingItem.attachedRigidbody.gameObject.GetComponent<SortingItem>();
			
			// Inactive items are skipped so an item already despawned this frame is not scored
			// twice.
			if (si && si.gameObject.activeSelf)
			{
				bool dofx = false;
				bool doanim = false;
				bool doDespawn = false;
				
				// If this is the incinerator, then ALWAYS despawn this item
				
				if (receivingType >= SortingItemType.Incinerator)
				{
					dofx = true;
					doanim = true;
					doDespawn = true;
					
					// Play the incinerated sound
					
					SortingAudio.PlayItemIncinerated();
					
					// WEREN'T we supposed to match this item here?
					
					if (si.sortingType < SortingItemType.Incinerator)
					{
						// Miss
					
						_game.OnSortingMismatch(si.transform.position);
					}
				}
				else
				{
					// No? Check to see if we have the right one
					
					if (si.sortingType == receivingType)
					{
						// Match!
						
						dofx = true;
						doanim = true;
						doDespawn = true;
						
						if (_game)
						{
							_game.OnSortingMatch(si.transform.position);
						}
					}
				}
				
				
				// Fx
				
				if (doanim && anim != null)
				{
					anim.Play();
				}
				
				if (dofx)
				{
					EmitFx();
				}
				
				// Despawn the item?

				if (doDespawn)
				{
					// Despawn comes last so the position passed to the game callbacks is read
					// while the item is still in place.
					_game.poolManager.Despawn(si.gameObject);
				}
			}
		}
		
		
		/// <summary>
		/// A mismatch despawns the item only when a game manager exists, so without one the wrong
		/// item stays in play.
		/// </summary>
		public void OnItemReleasedInReceptacle(SortingItem inItem)
		{
			// This function allows an item to "test" whether it should be in this receptacle or not.
			// If it's doing it's job right, the sorting items will have their colliders turned off
			// once they grab something, to avoid accidental destruction
		
			// If the item wasn't picked, be sure to animate the receptacle to give visual feedback
			
			if (inItem.sortingType != receivingType)
			{
				if (anim)
				{
					anim.Play();
				}
				
				if (_game)
				{
					// Miss
					
					_game.OnSortingMismatch(inItem.transform.position);
					_game.poolManager.Despawn(inItem.gameObject);
				}
			}
		}
		
		
		void EmitFx()
		{
			if (_cachedFx == null) return;
			
			for (var p = 0; p < _cachedFx.Length; p++)
			{
				ParticleSystem particle = _cachedFx[p];
				
				if (particle)
				{
					// Particle children are matched by exact object name; renamed children emit
					// nothing.
					if (particle.gameObject.name.CompareTo("Poof") == 0)
					{
						// Small burst, just once
					
						particle.Emit(35);
					}
					else if (particle.gameObject.name.CompareTo("Highlight") == 0)
					{
						// Bigger bit, occasional
					
						particle.Emit(Random.Range(8,20));
					}
				}
			}
		}
	}
}
