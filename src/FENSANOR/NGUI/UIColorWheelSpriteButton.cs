using UnityEngine;

namespace FENSANOR.NGUI
{
	/// <summary>
	/// A colour swatch button: sprite1 shows the colour, sprite2 a second colour where the button
	/// has one.
	/// </summary>
	public partial class UIColorWheelSpriteButton : MonoBehaviour
	{
		public UISprite sprite1;
		public UISprite sprite2;

		/// <summary>
		/// A swatch of a wheel's ring picks its colour on that wheel; any other swatch does nothing.
		/// </summary>
		public void BtnClicked()
		{
			UIColorWheel wheel = GetComponentInParent<UIColorWheel>();
			int index = wheel == null ? -1 : System.Array.IndexOf(wheel.buttons, this);
			if (index >= 0)
			{
				wheel.SelectColor(index);
			}
		}
	}
}
