using FENSANOR.NGUI;

/// <summary>
/// A window that shows a web page: the journal, which the login queue and the journal button open.
/// No browser is embedded here; the label shows the address of the page. Its close button closes
/// it, which lets the login queue open the next window.
/// </summary>
public class UI_Window_WebView : UIWindow
{
	/// <summary>
	/// The address of the page shown, as the prefab holds it.
	/// </summary>
	public string url;
	public UILabel labelURL;

	protected override void OnOpen()
	{
		base.OnOpen();
		labelURL.text = url;
	}

	public void BtnClicked_Close()
	{
		Close();
	}
}
