// Replacement for the NGUI library's UIBasicSprite: written from the game's calls, not from the
// library's source. The base of sprites and textures; it holds how the image is flipped.
public abstract class UIBasicSprite : UIWidget
{
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	public Flip flip = Flip.Nothing;
}
