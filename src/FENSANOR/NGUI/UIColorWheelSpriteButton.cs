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
	}
}
