/*
 * While enabled, spawns a random pooled item at its own position every spawnInterval seconds and
 * plays its animation, light and sound on each spawn. It uses the bad-item list with probability
 * badItemChance. The game manager toggles enabled and sets the interval and parent.
 */
using UnityEngine;

namespace MiniGames.Sorting
{
	public class SortingItemSpawner : MonoBehaviour
	{
		public Animation anim;
		public Material blinkyLight;
		
		public GameObject[] items;
		public GameObject[] badItems;
    
		public float spawnInterval;
		public float badItemChance = 0.25f;
		public Transform spawnItemParent;

		private float _timer;
		private SortingGameManager _game;

		private void OnEnable()
		{
			_timer = 0f;
		}

		private void Start()
		{
			_game = SortingGameManager.instance;
			blinkyLight.SetInt("_UVAnimateFramerate", 0);
		}

		private void Update()
		{
			_timer += Time.deltaTime;
			if (_timer >= spawnInterval)
			{
				Spawn();
				// Subtracting keeps the overshoot: with an interval of 2, a timer at 2.03 spawns
				// and carries 0.03 into the next cycle.
				_timer -= spawnInterval;
			}
		}

		private void OnDisable()
		{
			blinkyLight.SetInt("_UVAnimateFramerate", 0);
		}

		public void Spawn()
		{
			var spawnItems = items;
			if (Random.value <= badItemChance)
			{
				spawnItems = badItems;
			}

			var randomIndex = Random.Range(0, spawnItems.Length);
			var spawnedObject = _game.poolManager.Spawn(spawnItems[randomIndex], transform.position, spawnItems[randomIndex].transform.rotation);
			if (spawnedObject)
			{
				spawnedObject.transform.parent = spawnItemParent;
			}
			
			anim.Play();
			blinkyLight.SetInt("_UVAnimateFramerate", 4);
			
			SortingAudio.PlayItemSpawned();
		}
	}
}
