using FENSANOR.NGUI;

/// <summary>
/// The category list of the sound mixer window: its category buttons (UI_Btn_MixerCat) show which
/// one is selected by asking this list.
/// </summary>
public partial class UI_Window_SoundMixer_Categories : UIWindow
{
	private UI_Btn_MixerCat _selectedButton;

	public UI_Btn_MixerCat SelectedButton
	{
		get { return _selectedButton; }
	}

	public void SetSelectedButton(UI_Btn_MixerCat inButton)
	{
		_selectedButton = inButton;
	}
}
