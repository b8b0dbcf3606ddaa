/*
 * Swaps level prefabs in and out. LoadLevel destroys the current level object and instantiates the
 * prefab at the clamped index, at the origin and under this transform. It then exposes that
 * level's PhantomBlastLevel and start point.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast
{
	public class PhantomBlastLevelManager : MonoBehaviour
	{
		public GameObject[] levelList;

		private PhantomBlastGameManager gameManager;

		public PhantomBlastLevel currentLevel { get; protected set; }

		public Transform levelStart
		{
			get
			{
				if (currentLevel) return currentLevel.startPosition;
				return transform;
			}
		}

		public void LoadLevel(int index)
		{
			// Remove previous level
			if (currentLevel != null)
			{
				Destroy(currentLevel.gameObject);
			}

			// Out-of-range indexes are clamped, so -1 loads the first prefab and any index past
			// the end loads the last.
			index = Mathf.Clamp(index, 0, levelList.Length - 1);

			GameObject newLevelObj = Object.Instantiate(levelList[index]) as GameObject;
			if (newLevelObj)
			{
				newLevelObj.transform.position = Vector3.zero;
				newLevelObj.name = levelList[index].name;
			}
			currentLevel = newLevelObj.GetComponent<PhantomBlastLevel>();
			currentLevel.transform.parent = transform;
		}
	}
}
