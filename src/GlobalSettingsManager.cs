/*
 * Holds inspector-set options for version, quality, platform emulation, language, charts, asset
 * bundles, networking and debug startup, and builds CDN URLs from them. Init moves the bundle mode
 * off ProjectFile, then overwrites a fixed set of fields with release values and turns
 * forceKeepAlive off, so those inspector values do not survive Init. The static URL helpers read
 * serverTier and currentBuild from the singleton instance, so they need it to exist.
 */
using UnityEngine;
using System.Collections;
using System;

public class GlobalSettingsManager : SingletonManagerBase<GlobalSettingsManager> 
{
	[Header("Version")]
	public string				version				= "1.0";
	[Header("Current Build")]
	[RootSelectorAttribute("Build ID", "BuildVersionsChartData", true)]
	public string				currentBuild		= "Dev";
	[Header("Quality")]
	public QualityLevel 		quality				= QualityLevel.High;
	public bool					qualityAutoSetOnDevice = true;
	
	public bool					platformEmulatePlatformInEditor;
	[Header("Platform")]
	public SimplePlatform		platformEmulatedPlatform	= SimplePlatform.iOS;
	public bool					platformEmulatePhoneInEditor;
	
	[Header("Localization")]
	public SystemLanguage		editorLanguage				= SystemLanguage.English;
	/// <summary>
	/// Static, so the resolved language is shared by every instance and computed once.
	/// </summary>
	private static SystemLanguage? _language;
	public SystemLanguage		language					{ get	
	{
		// The first read takes the system language, uses English when the localization map lacks
		// it, and stores the matching account language id; the setter skips that account update.
		if(!_language.HasValue)
		{
			_language = Application.systemLanguage;
			if(!LocalizationChartData.systemLanguageMap.ContainsKey(_language.Value))
			{
				_language = SystemLanguage.English;
			}
			UserInfo.Me.AccountLanguageId = LocalizationChartData.SystemLanguageToLanguageId(_language.Value);
		}
		
		return _language.Value; } set { _language = value; }
	}
	public bool					showUnlocalizedLabels		= false;
	/// <summary>
	/// True only for French, Portuguese and Spanish.
	/// </summary>
	public bool 				IsLanguageReversed		{ get {return (language == SystemLanguage.French || language == SystemLanguage.Portuguese || language == SystemLanguage.Spanish);} }


	
	[Header("Charts")]
	public ChartManagerMode		chartMode;
	public bool					chartUseCachingInEditor 	= true;
	public bool					chartUseCachingOnDevice 	= true;
	/// <summary>
	/// This getter and the bundle ones below read only the on-device flags; the editor flags are
	/// not consulted here.
	/// </summary>
	public bool 				chartUseCaching			{ get {return (chartUseCachingOnDevice);} }
	
	[Header("Asset Bundles")]
	public BundleManagerMode	bundleMode;
	public SimplePlatform		bundlePlatform;
	public bool					bundleUseDownloaderOnDevice = true;
	public bool					bundleUseDownloaderInEditor;
	public bool					bundleUseCachingOnDevice 	= true;
	public bool					bundleUseCachingInEditor;
	public bool					bundleEmulateSlowBundlesInEditor;
	public bool					bundleUseDownloader		{ get {return (bundleUseDownloaderOnDevice);} }

	public bool					bundleUseCaching		{ get {return (bundleUseCachingOnDevice);} }

	[Header("Networking")]
	public ServerTier			serverTier;
	public bool					offlineOnly;
	public bool					forceAutoLoginInEditor;
	public bool					forceKeepAlive;
	

	
	[Header("Debug")]
	public bool					airplaneMode;
	[RootSelectorAttribute("Login Level", "LevelChartData")]
	public string				loginLevelID;
	[RootSelectorAttribute("Start Level", "LevelChartData")]
	public string				startLevelID;
	[RootSelectorAttribute("Start Avatar", "AvatarChartData")]
	public string				startAvatarID;
	public bool					showNewsPageInEditor;

	public bool					multipleAvatars;
	
	private static string		_networkChartURL				= null;
	private static string		_networkAssetBundleURL			= null;
		
	
	private const string 		DevBaseURL					= "https://external-dev-content-ww.example:6970/public/mobile/";
	private const string 		ProdBaseURL					= "https://content-mobile-cdn.example/";
	private const string		StageBaseURL				= "https://stage-content-mobile-cdn.example/";
	
	public static string GetDevCDNBaseURL()
	{
		return DevBaseURL;
	}
	
	public static string GetCDNBaseURL()
	{
		string url = string.Empty;
		// PROD and STAGE map to their own hosts; every other tier uses the dev host.
		switch(GlobalSettingsManager.instance.serverTier)
		{
			case ServerTier.PROD:
				url = ProdBaseURL;
				break;
			case ServerTier.STAGE:
				url = StageBaseURL;
				break;
			default:
				url = GetDevCDNBaseURL();
				break;
		}
		return url;
	}
	
	public static string GetNetworkChartURL()
	{
		// E.g. with currentBuild "Dev" this is the tier's base URL followed by Dev/charts/; the
		// result is also kept in the static field.
		_networkChartURL = GetCDNBaseURL() + GlobalSettingsManager.instance.currentBuild + "/charts/";
		return _networkChartURL;
	}
	
	public static string GetNetworkAssetBundleURL()
	{
		_networkAssetBundleURL = GetCDNBaseURL() + GlobalSettingsManager.instance.currentBuild + "/assetBundles/";
		return _networkAssetBundleURL;
	}
	
	public override IEnumerator Init()
	{			
		// Safe settings run first, but SetReleaseSettings then sets bundleMode to Network
		// regardless.
		SetSafeSettingsForCurrentPlatform();
		SetReleaseSettings();

		forceKeepAlive = false;
		yield break;
	}
	
	private void SetSafeSettingsForCurrentPlatform()
	{
		// Only ProjectFile is changed; every other mode is kept.
		switch(bundleMode)
		{
			case BundleManagerMode.ProjectFile:
			{
				LogError("Invalid bundleMode " + bundleMode + " for non editor platform, changing to network");
				bundleMode = BundleManagerMode.Network;
				break;
			}
		}	
	}
	
	private void SetReleaseSettings()
	{
		LogError("DEBUG define symbol not set, resetting all global settings to release!");
		
		airplaneMode = false;
		chartMode = ChartManagerMode.DownloadChart;
		bundleMode = BundleManagerMode.Network;
		showUnlocalizedLabels = false;
		qualityAutoSetOnDevice = true;
		bundleUseCachingOnDevice = true;
		showNewsPageInEditor = false;
	}
	
	void OnApplicationQuit()
	{
		// Writes local saves out when the application quits.
		LocalSaveManager.Save(true);
	}
}
