/*
 * Bridges the physics interactor's touch and release callbacks to SortingItem. A pickup flags the
 * item, moves it to the foreground layer and plays its pickup sound. A release returns it to the
 * sorting-item layer before OnDropped resolves any receptacle.
 */
using UnityEngine;

namespace MiniGames.Sorting
{
	public class SortingInputManager : MonoBehaviour
	{
		public string sortingItemLayerName;
		public string foregroundLayerName;

		private int sortingItemLayer;
		private int foregroundLayer;
	
		// Use this for initialization
		private void Start()
		{
			// Layer names are resolved once; a name that does not exist yields -1.
			sortingItemLayer = LayerMask.NameToLayer(sortingItemLayerName);
			foregroundLayer = LayerMask.NameToLayer(foregroundLayerName);
		}

		public void OnMiniGameObjectTouched(Collider inTouchedCollider, Vector3 inTouchPos, bool inPickedUp)
		{
			if (!inPickedUp)
			{
				return;
			}
		
			var sortingItem = inTouchedCollider.attachedRigidbody.GetComponentInParent<SortingItem>();
			if (sortingItem)
			{
				sortingItem.OnPickedUp();
				SharedUtils.SetLayerRecursively(sortingItem.gameObject, foregroundLayer);
			
				// Bad items lose all rigidbody constraints while held, and ResetItem restores the
				// saved constraints when the item is reused.
				if (sortingItem.sortingType == SortingItemType.Bad)
				{
					var rb = sortingItem.GetComponent<Rigidbody>();
					if (rb)
					{
						rb.constraints = RigidbodyConstraints.None;
					}
				}

				SortingAudio.PlayItemPickedUp(sortingItem.sortingType);
			}
		}

		public void OnMiniGameObjectReleased(GameObject inReleasedObject)
		{
			var releasedSortingItem = inReleasedObject.GetComponentInParent<SortingItem>();
			if (releasedSortingItem)
			{
				SharedUtils.SetLayerRecursively(releasedSortingItem.gameObject, sortingItemLayer);
				releasedSortingItem.OnDropped();
			}
		}
	}
}
