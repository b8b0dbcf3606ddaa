using System.Collections.Generic;

namespace FENSANOR.NGUI
{
	/// <summary>
	/// A ring menu whose buttons show bundled icons, one per bundle ID, in order.
	/// </summary>
	public partial class UIObjectWheel : UIRingMenu
	{
		public UI_Btn_RingMenu[] buttons = new UI_Btn_RingMenu[0];
		public List<string> bundleIDs = new List<string>();

		/// <summary>
		/// The index of the chosen icon; -1 before any choice.
		/// </summary>
		public int selectedIndex { get; private set; } = -1;

		public override void MStart()
		{
			base.MStart();
			for (int i = 0; i < buttons.Length && i < bundleIDs.Count; i++)
			{
				buttons[i].Setup(this, bundleIDs[i], i);
			}
		}

		/// <summary>
		/// A ring button was clicked: it becomes the choice.
		/// </summary>
		public void BtnClicked(int inIndex)
		{
			selectedIndex = inIndex;
			SetSelectionFromWindow(buttons[inIndex].gameObject);
		}
	}
}
