// Replacement for the NGUI library's UISlider: written from the game's calls, not from the
// library's source. A slider is a progress bar that the player drags; it holds its value.
public class UISlider : UIProgressBar
{
}
