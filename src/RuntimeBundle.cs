using UnityEngine;

/// <summary>
/// Where a bundle's download stands.
/// </summary>
public enum DownloadState
{
	Idle,
	Downloading,
	Done,
	Incompatible,
	Failed
}

/// <summary>
/// A bundle that BundleManager is downloading or holds loaded: its manifest row, its request and,
/// once done, the loaded AssetBundle.
/// </summary>
public class RuntimeBundle
{
	public ManifestDef manifestDef;
	public string path;
	public WWW www;
	public AssetBundle bundle;
	public DownloadState state = DownloadState.Idle;
	public int downloadAttemptCount;
	public float downloadTimer;
	public float priorProgress;
	public float unloadTimer;
	public bool stayLoaded;
	public bool isHighPriority;
	public QualityLevel qualityLevel;
	public bool downloadOnly;
	public bool packed;
	public string packedFileName;
	public bool isCached;

	/// <summary>
	/// Starts the request: from the cache when this row's timestamp is there, else from the server.
	/// </summary>
	public void StartDownload()
	{
		state = DownloadState.Downloading;
		isCached = SingletonManagerBase<GlobalSettingsManager>.instance.bundleUseCaching && manifestDef.IsCached;
		www = isCached ? new WWW(new System.Uri(manifestDef.BundleCacheFilePath).AbsoluteUri) : new WWW(manifestDef.DownloadURL);
	}

	/// <summary>
	/// Takes the downloaded bundle; one that does not load is incompatible. A fresh download is
	/// written to the cache.
	/// </summary>
	public void OnDownloadSuccess()
	{
		bundle = www.assetBundle;
		if (bundle == null)
		{
			state = DownloadState.Incompatible;
			return;
		}
		if (!isCached && SingletonManagerBase<GlobalSettingsManager>.instance.bundleUseCaching)
		{
			manifestDef.WriteToCache(www.bytes);
		}
		unloadTimer = BundleManager.instance.unloadTime;
		state = DownloadState.Done;
	}

	public void OnDownloadError()
	{
		state = DownloadState.Failed;
	}
}
