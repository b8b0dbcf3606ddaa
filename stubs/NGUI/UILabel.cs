// Replacement for the NGUI library's UILabel: written from the game's calls, not from the
// library's source. A label holds its text.
public class UILabel : UIWidget
{
	public string text = "";
}
