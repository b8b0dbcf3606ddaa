using System.Collections.Generic;
using UnityEngine;

namespace MiniGames.Scooped
{
	/// <summary>
	/// A cone that stacks one piece per selection, bottom to top; the pieces are copies of the
	/// prefab for each selection type.
	/// </summary>
	public partial class IceCreamCone : MonoBehaviour
	{
		/// <summary>
		/// One prefab per ScoopedSelectionType, in enum order.
		/// </summary>
		public GameObject[] selectionPrefabs;
		public Transform stackBase;
		public float pieceHeight = 0.25f;

		public GameObject failedFX;
		public GameObject completedFX;

		private readonly List<GameObject> _pieces = new List<GameObject>();

		/// <summary>
		/// Puts the next piece on top of the stack.
		/// </summary>
		public void SetNextSelection(ScoopedSelectionType inSelection)
		{
			int index = (int)inSelection;
			if (selectionPrefabs == null || index >= selectionPrefabs.Length || selectionPrefabs[index] == null)
			{
				return;
			}

			Transform parent = stackBase != null ? stackBase : transform;
			GameObject piece = SharedUtils.Instance(selectionPrefabs[index]) as GameObject;
			piece.transform.parent = parent;
			piece.transform.localPosition = new Vector3(0f, pieceHeight * _pieces.Count, 0f);
			piece.transform.localRotation = Quaternion.identity;
			piece.SetActive(true);
			_pieces.Add(piece);
		}

		/// <summary>
		/// The top piece, or null when the cone is empty.
		/// </summary>
		public GameObject GetLastSelectionObject()
		{
			return _pieces.Count > 0 ? _pieces[_pieces.Count - 1] : null;
		}

		/// <summary>
		/// Empties the cone; inFailed or inCompleted plays the matching effect.
		/// </summary>
		public void Clear(bool inFailed, bool inCompleted)
		{
			for (int i = 0; i < _pieces.Count; i++)
			{
				Destroy(_pieces[i]);
			}
			_pieces.Clear();

			if (inFailed && failedFX)
			{
				failedFX.SetActive(false);
				failedFX.SetActive(true);
			}
			if (inCompleted && completedFX)
			{
				completedFX.SetActive(false);
				completedFX.SetActive(true);
			}
		}
	}
}
