/// <summary>
/// The game's text input: an NGUI input that the game's own keyboard can also type into. text is
/// its value; isFocused tells whether it is selected; defaultTextDefID names its localized hint.
/// </summary>
public class UIInputAJ : UIInput
{
	public string defaultTextDefID;

	public string text
	{
		get { return value; }
		set { this.value = value; }
	}

	public bool isFocused
	{
		get { return isSelected; }
		set { isSelected = value; }
	}
}
