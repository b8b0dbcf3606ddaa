/// <summary>
/// The icons a keyboard skin holds a texture for, one per special key face.
/// </summary>
public enum KeyboardSkinID
{
	MenuCloseIcon,
	ActionIcon
}
