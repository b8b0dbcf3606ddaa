using UnityEngine;

namespace MiniGames.Scooped
{
	/// <summary>
	/// A finished cone on a player's shelf; hidden until the cone is made.
	/// </summary>
	public partial class DisplayCone : MonoBehaviour
	{
		public IceCreamCone cone;

		/// <summary>
		/// Shows the shelf cone built from inSelections, bottom to top.
		/// </summary>
		public void ShowDisplayCone(ScoopedSelectionType[] inSelections)
		{
			gameObject.SetActive(true);
			if (cone == null)
			{
				return;
			}

			cone.Clear(false, false);
			for (int i = 0; i < inSelections.Length; i++)
			{
				cone.SetNextSelection(inSelections[i]);
			}
		}
	}
}
