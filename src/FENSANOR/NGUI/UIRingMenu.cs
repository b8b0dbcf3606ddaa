using UnityEngine;

namespace FENSANOR.NGUI
{
	/// <summary>
	/// A ring of choice buttons that opens around a centre button; picking a choice marks it and
	/// closes the ring.
	/// </summary>
	[ManagedBehaviourManager("WindowManager")]
	public partial class UIRingMenu : ManagedBehaviour
	{
		/// <summary>
		/// The ring of buttons, shown while the menu is open.
		/// </summary>
		public GameObject groupRing;
		/// <summary>
		/// Sits on the chosen button.
		/// </summary>
		public GameObject selectedMarker;

		public bool IsOpen { get; private set; }

		public override void MStart()
		{
			base.MStart();
			SharedUtils.SetActiveUI(groupRing, IsOpen);
		}

		public void OpenRingMenu()
		{
			IsOpen = true;
			SharedUtils.SetActiveUI(groupRing, true);
		}

		public void CloseRingMenu()
		{
			IsOpen = false;
			SharedUtils.SetActiveUI(groupRing, false);
		}

		/// <summary>
		/// The centre button: opens a closed ring and closes an open one.
		/// </summary>
		public void BtnClicked_Toggle()
		{
			if (IsOpen)
			{
				CloseRingMenu();
			}
			else
			{
				OpenRingMenu();
			}
		}

		/// <summary>
		/// Marks inButton as chosen (a window outside the ring picked it) and closes the ring.
		/// </summary>
		public void SetSelectionFromWindow(GameObject inButton)
		{
			if (selectedMarker != null && inButton != null)
			{
				selectedMarker.transform.position = inButton.transform.position;
			}
			CloseRingMenu();
		}
	}
}
