// Replacement for the NGUI library's UISprite: written from the game's calls, not from the
// library's source. A sprite holds the name of its image in the atlas; nothing is drawn.
public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName = "";
}
