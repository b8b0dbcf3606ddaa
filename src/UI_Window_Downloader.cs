using FENSANOR.NGUI;

/// <summary>
/// Shows what BundleManager is downloading; the open one is exposed statically.
/// </summary>
public class UI_Window_Downloader : UIWindow
{
	public static UI_Window_Downloader instance { get; private set; }

	protected override void OnOpen()
	{
		instance = this;
	}

	protected override void OnCloseComplete()
	{
		instance = null;
	}

	/// <summary>
	/// The path and state of the bundle at the front of the download queue, or "none".
	/// </summary>
	public string GetCurrentDownloadItemPathAndState()
	{
		BundleManager manager = SingletonManagerBase<BundleManager>.instance;
		if (manager == null || manager.downloadingBundles.Count == 0)
		{
			return "none";
		}
		RuntimeBundle bundle = manager.downloadingBundles[0];
		return bundle.path + " " + bundle.state;
	}
}
