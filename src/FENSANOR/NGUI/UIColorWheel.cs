using System.Collections.Generic;
using UnityEngine;

namespace FENSANOR.NGUI
{
	/// <summary>
	/// A ring menu of colour swatches, one per colour row in colorDefIDs. The chosen colour shows on
	/// the centre swatch, and a pick is sent to eventReceiver's functionName with the ColorDef.
	/// </summary>
	public partial class UIColorWheel : UIRingMenu
	{
		public List<string> colorDefIDs = new List<string>();
		public UIColorWheelSpriteButton[] buttons = new UIColorWheelSpriteButton[0];
		public UIColorWheelSpriteButton selectedButton;
		public GameObject eventReceiver;
		public string functionName;

		private ColorDef _selectedColor;

		/// <summary>
		/// The colour shown as chosen; setting it does not notify the receiver.
		/// </summary>
		public ColorDef SelectedColor
		{
			get { return _selectedColor; }
			set
			{
				_selectedColor = value;
				if (value != null && selectedButton != null && selectedButton.sprite1 != null)
				{
					selectedButton.sprite1.color = value.primaryColor;
				}
			}
		}

		public override void MStart()
		{
			base.MStart();
			for (int i = 0; i < buttons.Length && i < colorDefIDs.Count; i++)
			{
				ColorDef def = ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(colorDefIDs[i]);
				if (def != null && buttons[i].sprite1 != null)
				{
					buttons[i].sprite1.color = def.primaryColor;
				}
			}
		}

		/// <summary>
		/// Picks the colour at inIndex: shows it, tells the receiver and closes the ring.
		/// </summary>
		public void SelectColor(int inIndex)
		{
			SelectedColor = ChartDataObject<ColorDef, ColorChartData>.GetDefWithDefID(colorDefIDs[inIndex]);
			if (inIndex < buttons.Length)
			{
				SetSelectionFromWindow(buttons[inIndex].gameObject);
			}
			else
			{
				CloseRingMenu();
			}
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			{
				eventReceiver.SendMessage(functionName, SelectedColor, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
