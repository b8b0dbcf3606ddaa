/*
 * A pooled item that keeps its body inside a depth band along z, tracks which receptacles it
 * overlaps while held, and hands itself to the first of them when dropped. OnEnable resets per-use
 * state, so an item reused from the pool starts unheld with its saved layers, constraints and zero
 * velocity.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.Sorting
{
	public class SortingItem : MonoBehaviour
	{
		public SortingItemType sortingType;
		public bool pickedUp;

		public float startingDepth;
		public float startingDepthWidth = 1f;

		public float pickedUpDepth = -4f;
		public float pickedUpDepthWidth = 2f;

		public GameObject playerInteractObj;

		private Rigidbody _rb;
		/// <summary>
		/// These stay -1 until Start captures the real values. OnEnable runs before Start, so the
		/// first ResetItem skips restoring layers.
		/// </summary>
		private int _originalMainLayer = -1;
		private int _originalInteractLayer = -1;
		private RigidbodyConstraints _originalConstraints;
		private float _lifetime;

		private List<SortingReceptacle> _inSortingReceptacles;

		private void OnEnable()
		{
			ResetItem();
		}

		private void Start()
		{
			_rb = GetComponent<Rigidbody>();
			if (_rb)
			{
				_originalConstraints = _rb.constraints;
			}

			_originalMainLayer = gameObject.layer;
			if (playerInteractObj)
			{
				_originalInteractLayer = playerInteractObj.layer;
			}

			_lifetime = 0f;
		}

		private void FixedUpdate()
		{
			if (_rb != null)
			{
				// The band is centre ± half width. Depth 0 with width 1 gives -0.5 to 0.5; held
				// with the defaults -4 and 2, the band is -5 to -3. Only z is corrected, through
				// MovePosition.
				var minZ = startingDepth - startingDepthWidth * 0.5f;
				var maxZ = startingDepth + startingDepthWidth * 0.5f;
				if (pickedUp)
				{
					minZ = pickedUpDepth - pickedUpDepthWidth * 0.5f;
					maxZ = pickedUpDepth + pickedUpDepthWidth * 0.5f;
				}
				if (_rb.position.z < minZ || _rb.position.z > maxZ)
				{
					var keepPosition = _rb.position;
					keepPosition.z = Mathf.Clamp(keepPosition.z, minZ, maxZ);
					_rb.MovePosition(keepPosition);
				}
				
				
			}
		}

		private void Update()
		{
			_lifetime += Time.deltaTime;
		}

		private void OnTriggerEnter(Collider trigger)
		{
			// Receptacles are tracked only while the item is held, and duplicates are skipped so
			// each appears once.
			if (pickedUp)
			{
				var receptacle = trigger.gameObject.GetComponent<SortingReceptacle>();
				if (receptacle && !_inSortingReceptacles.Contains(receptacle))
				{
					_inSortingReceptacles.Add(receptacle);
				}
			}
		}

		public void OnTriggerExit(Collider trigger)
		{
			if (pickedUp)
			{
				var receptacle = trigger.gameObject.GetComponent<SortingReceptacle>();
				if (receptacle && _inSortingReceptacles.Contains(receptacle))
				{
					_inSortingReceptacles.Remove(receptacle);
				}
			}
		}

		private void OnCollisionEnter(Collision collision)
		{
			// Collisions make no sound until one second after Start.
			if (_lifetime > 1f)
			{
				SortingAudio.PlayItemCollide(sortingType);
			}
		}

		private void ResetItem()
		{
			pickedUp = false;
			if (_inSortingReceptacles == null)
			{
				_inSortingReceptacles = new List<SortingReceptacle>();
			}
			else
			{
				_inSortingReceptacles.Clear();
			}

			if (_originalMainLayer >= 0)
			{
				SharedUtils.SetLayerRecursively(gameObject, _originalMainLayer);
			}
			if (playerInteractObj && _originalInteractLayer >= 0)
			{
				SharedUtils.SetLayerRecursively(playerInteractObj, _originalInteractLayer);
			}

			if (_rb)
			{
				_rb.velocity = Vector3.zero;
				_rb.angularVelocity = Vector3.zero;
				_rb.constraints = _originalConstraints;
			}
		}

		public void OnPickedUp()
		{
			pickedUp = true;
		}

		public void OnDropped()
		{
			// Only the first receptacle still in the list receives the item, and the list is
			// cleared either way.
			if (_inSortingReceptacles.Count > 0)
			{
				_inSortingReceptacles[0].OnItemReleasedInReceptacle(this);
			}
			pickedUp = false;
			_inSortingReceptacles.Clear();
		}
	}
}
