/*
 * Downloads, caches and unloads asset bundles, and resolves asset paths to bundle files. Init
 * starts one long-running coroutine that runs one pass per frame over two shared lists. Each pass
 * expires idle active bundles, checks a cap on counted bundles, then services the first few queued
 * downloads: it starts them, retries errors or stalls, and promotes finished ones to the active
 * list. LoadBundledAssetAtPath maps a path plus a quality postfix to a platform-prefixed file name
 * and finds its manifest entry. It reuses or queues a runtime bundle, polls its state until the
 * loop settles it, and passes the loaded asset to a callback. Static helpers convert between asset
 * paths, bundle IDs and bundle file names.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Singleton. Per-bundle state lives in the two public lists below, which both the download loop
/// and any number of loader coroutines read and change.
/// </summary>
public class BundleManager : SingletonManagerBase<BundleManager>
{
	//=================================================================================
	public float unloadTime
	{
		get
		{
			// Read from chart data on every access, falling back to 1 second. Each lookup of an
			// active bundle resets its unload timer to this value, so a bundle that keeps being
			// requested stays loaded.
			GlobalDef ccDef = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID( "28866", true );
			if (ccDef != null)
				return ccDef.floatValue;

			return 1.0f;
		}
	}

	//=================================================================================
	public float maxActiveBundles
	{
		get
		{
			// The chart stores an integer, converted to float only for the comparison in
			// DownloadBundles; 30 is used when the entry is missing.
			GlobalDef ccDef = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID( "28867", true );
			if (ccDef != null)
				return (float)ccDef.intValue;

			return 30.0f;
		}
	}

	//=================================================================================
	public List<RuntimeBundle> downloadingBundles = new List<RuntimeBundle>();
	/// <summary>
	/// Bundles whose download finished; removed by UnLoadActiveBundles when their unload timer
	/// reaches zero, unless stayLoaded is set.
	/// </summary>
	public List<RuntimeBundle> activeBundles = new List<RuntimeBundle>();
	/// <summary>
	/// When non-null, replaces the chart value for how many queue entries are serviced per pass.
	/// </summary>
	public int? overrideConcurrentDownloads = null;
	
	//=================================================================================
	private IEnumerator ClearMemory()
	{
		// Once started, this loops for the life of the coroutine, clearing assets every interval,
		// which is 10 seconds unless chart data overrides it.
		float clearMemoryTimer = 10.0f;
		GlobalDef globalDef = ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID( "28873", true );
		if (globalDef != null)
			clearMemoryTimer = globalDef.floatValue;
		else
			Dbg.Report("CLEARMEMORYTIMER GlobalDefDefines not found");

		while (true)
		{
			yield return new WaitForSeconds( clearMemoryTimer );
			SharedUtils.ClearAssets( false );
			Dbg.Log("********************* ClearMemory");
		}
	}

	//=================================================================================
	public static List<string> rebuiltBundlePaths = new List<string>();

	//=================================================================================
	public static List<BundleManagerResourceManifestItem> resourceManifest = new List<BundleManagerResourceManifestItem>();

	//=================================================================================
	public static void ClearCache()
	{
		instance.LogError("Clearing entire bundle cache!");
		string[] 	files;
		// Only files directly inside the cache folder are deleted; an exception from File.Delete
		// stops the loop and leaves the remaining files.
		files = 	Directory.GetFiles(  ManifestDef.BundleCacheFolderPath );
		for (int ii = 0; ii < files.Length; ii++)
		{
			File.Delete( files[ii] );
		}
	}

	//=================================================================================
	override public IEnumerator Init()
	{
		// The loop runs on the GCR host rather than on this object, and Init returns at once, so
		// initialisation does not wait for any download.
		GCR.instance.StartCoroutine( DownloadBundles() );
		yield break;
	}

	//=================================================================================
	public RuntimeBundle GetActiveRuntimeBundleWithManifestDef( ManifestDef inDef )
	{
		// Matches on defID. The in-flight queue is searched first, so a second request for a
		// bundle that is still downloading shares it instead of queuing a duplicate.
		for (int ii = 0; ii < downloadingBundles.Count; ii++)
		{
			if (downloadingBundles[ii].manifestDef.defID == inDef.defID)
			{
				return downloadingBundles[ii];
			}
		}

		for (int ii = 0; ii < activeBundles.Count; ii++)
		{
			if (activeBundles[ii].manifestDef.defID == inDef.defID)
			{
				// Touching an active bundle pushes its expiry back by unloadTime.
				activeBundles[ii].unloadTimer = instance.unloadTime;
				return activeBundles[ii];
			}
		}

		return null;
	}

	//=================================================================================
	public float GetCurrentDownloadProgress()
	{
		// Reports only the head of the queue: -1 if it errored, its progress while downloading,
		// and 1 when the queue is empty or the head has not started.
		if (downloadingBundles.Count > 0 && downloadingBundles[0].www != null)
		{
			if (downloadingBundles[0].www.error != null)
			{
				return -1;
			}
			return downloadingBundles[0].www.progress;
		}

		return 1f;
	}

	///cc this function is meant to throttle downloading of files so we're not hitting
	///the CPU too hard
	IEnumerator DownloadBundles()
	{
		// A timeout of 0 (the default) makes the stall check below `downloadTimer <
		// downloadTimeout` false, which turns stall detection off.
		float downloadTimeout = GlobalChartData.GetFloatWithDefID("26504", 0f);
		// Waits for Unity's cache only when caching is enabled in settings.
		while (GlobalSettingsManager.instance.bundleUseCaching && !Caching.ready)
		{
			Dbg.LogWarning("*********************************** Caching NOT ready");
			yield return null;
		}

		Dbg.Log("*********************************** Caching IS ready");

		while (true)
		{
			if (LevelManager.instance == null)
			{
				yield return new WaitForEndOfFrame();
				continue;
			}

			// Expiring bundles first frees slots before this pass counts them.
			UnLoadActiveBundles();

			// Stay-loaded bundles and downloads that are unstarted, errored or done are not
			// counted. Example: 5 queued plus 30 active, with 10 stay-loaded and 2 downloads done,
			// gives 35 - 10 - 2 = 23, below the default cap of 30.
			int bundleCount = downloadingBundles.Count + activeBundles.Count;
			for (int activeBundlesIndex = 0; activeBundlesIndex < activeBundles.Count; activeBundlesIndex++)
			{
				if (activeBundles[activeBundlesIndex] == null || activeBundles[activeBundlesIndex].stayLoaded) {
					bundleCount--;
				}
			}

			for (int downloadingBundlesIndex = 0; downloadingBundlesIndex < downloadingBundles.Count; downloadingBundlesIndex++)
			{
				if (downloadingBundles[downloadingBundlesIndex] == null
					|| downloadingBundles[downloadingBundlesIndex].www == null
					|| downloadingBundles[downloadingBundlesIndex].www.error != null
					|| downloadingBundles[downloadingBundlesIndex].www.isDone) {
					bundleCount--;
				}
			}

			// At the cap, no queue entry advances this frame, including finished downloads
			// awaiting promotion.
			if (bundleCount >= maxActiveBundles)
			{
				Dbg.Log("Wait for maxActiveBundles: " + bundleCount + '/' + maxActiveBundles);
				yield return new WaitForEndOfFrame();
				continue;
			}

			// With no override and no chart entry this is 0, and the loop below services nothing.
			int consecutiveBundleDownloadMax = overrideConcurrentDownloads ?? GlobalChartData.GetIntWithDefID( "2917", 0 );
			
			for (int ii = 0; ii < consecutiveBundleDownloadMax; ii++)
			{
				if (ii >= downloadingBundles.Count)
					break;

				RuntimeBundle cDownloadingBundle = downloadingBundles[ii];
				if (cDownloadingBundle == null)
				{
					downloadingBundles.RemoveAt( ii );
					Dbg.LogError("NULL Bundle Removed");
					continue;
				}

				///cc if not downloading anything start it
				if (cDownloadingBundle.state == DownloadState.Idle)
				{
					if (cDownloadingBundle.www == null)
					{
						cDownloadingBundle.StartDownload();
					}
				}
				else if (cDownloadingBundle.state == DownloadState.Downloading) ///cc downloading, check if done
				{
					// Errors give up after 3 attempts or at once if the error text contains 404.
					// Giving up removes the entry, runs OnDownloadError and shows the popup that
					// resets the core. Otherwise the entry is reset to Idle and moved to the back
					// of the queue, so other bundles get a turn first.
					if (cDownloadingBundle.www.error != null)
					{
						LogError("Error: " + cDownloadingBundle.manifestDef.DownloadURL + " (" + cDownloadingBundle.www.error + ")");
						if (cDownloadingBundle.downloadAttemptCount >= 3 || cDownloadingBundle.www.error.Contains("404"))
						{
							LogError("(" +  cDownloadingBundle.downloadAttemptCount + ") Attempted Downloads Failed " + cDownloadingBundle.manifestDef.defName);
							downloadingBundles.RemoveAt( ii );
							cDownloadingBundle.OnDownloadError();
							BundleErrorPopup( cDownloadingBundle );
							continue;
						}
						else
						{
							cDownloadingBundle.state = DownloadState.Idle;
							cDownloadingBundle.downloadAttemptCount++;
							cDownloadingBundle.www.Dispose();
							cDownloadingBundle.www = null;
							downloadingBundles.RemoveAt( ii );
							downloadingBundles.Add( cDownloadingBundle );
						}
					}
					else if (cDownloadingBundle.www.isDone)
					{
						Log ("Bundle download done " + cDownloadingBundle.manifestDef.defName);
						cDownloadingBundle.OnDownloadSuccess();

						activeBundles.Add( cDownloadingBundle );
						downloadingBundles.RemoveAt( ii );
					}
					else
					{
						// Any change in progress counts as activity and restarts the stall timer.
						if (cDownloadingBundle.priorProgress != cDownloadingBundle.www.progress)
						{
							cDownloadingBundle.downloadTimer = 0;
							cDownloadingBundle.priorProgress = cDownloadingBundle.www.progress;
						}

						// The timer grows by frame time only while below the timeout, so the stall
						// branch fires once per attempt. Example: with a 10 second timeout, about
						// 10 seconds of unchanged progress triggers it.
						if (cDownloadingBundle.downloadTimer < downloadTimeout)
						{
							cDownloadingBundle.downloadTimer += Time.deltaTime;

							if (cDownloadingBundle.downloadTimer >= downloadTimeout)
							{
								LogError("********** Bundle download not updating progress: " + cDownloadingBundle.manifestDef.DownloadURL + " cDownloadingBundle.downloadAttemptCount: " + cDownloadingBundle.downloadAttemptCount);
								// Stalls allow 5 attempts, more than errors do. A retried stall
								// stays at its queue position and is restarted on the next pass.
								if (cDownloadingBundle.downloadAttemptCount >= 5)
								{
									Dbg.LogError("(" +  cDownloadingBundle.downloadAttemptCount + ") Attempted Downloads Failed " + cDownloadingBundle.manifestDef.defName);
									downloadingBundles.RemoveAt( ii );
									cDownloadingBundle.OnDownloadError();
									BundleErrorPopup( cDownloadingBundle );
								}
								else
								{
									cDownloadingBundle.state = DownloadState.Idle;
									cDownloadingBundle.www.Dispose();
									cDownloadingBundle.www = null;
									cDownloadingBundle.downloadAttemptCount++;
									cDownloadingBundle.downloadTimer = 0;

									Dbg.LogError("Increase cDownloadingBundle.downloadAttemptCount to: " + cDownloadingBundle.downloadAttemptCount);
								}
							}
						}
					}
				}
			}
			// One pass per frame.
			yield return new WaitForEndOfFrame();
		}
	}

	//=================================================================================
	private void UnLoadActiveBundles()
	{
		if (activeBundles.Count > 0)
		{
			// Expired entries are collected first and removed afterwards, so the index loop is not
			// disturbed by removal.
			List<RuntimeBundle> 	removeBundles = new List<RuntimeBundle>();
			for (int ii = 0; ii < activeBundles.Count; ii++)
			{
				if (!activeBundles[ii].stayLoaded)
				{
					activeBundles[ii].unloadTimer -= Time.deltaTime;
					if (activeBundles[ii].unloadTimer <= 0)
					{
						if (activeBundles[ii].bundle != null)
						{
							// Unload(false) releases the bundle's data but leaves assets already
							// loaded from it alive.
							activeBundles[ii].bundle.Unload( false );
						}
						removeBundles.Add( activeBundles[ii] );
					}
				}
			}

			foreach (RuntimeBundle bundle in removeBundles)
			{
				activeBundles.Remove( bundle );
			}
		}
	}

	//=================================================================================
	private RuntimeBundle AddBundleToDownload( RuntimeBundle inRuntimeBundle, bool inReDownload = false )
	{
		// Only these fields are copied into a fresh RuntimeBundle. The attempt count goes up by
		// one, so a new request with 0 attempts is queued with 1.
		RuntimeBundle nRuntimeBundle = new RuntimeBundle();
		nRuntimeBundle.manifestDef = inRuntimeBundle.manifestDef;
		nRuntimeBundle.path = inRuntimeBundle.path;
		nRuntimeBundle.stayLoaded = inRuntimeBundle.stayLoaded;
		nRuntimeBundle.downloadAttemptCount = inRuntimeBundle.downloadAttemptCount + 1;
		nRuntimeBundle.packed = inRuntimeBundle.packed;
		nRuntimeBundle.packedFileName = inRuntimeBundle.packedFileName;

		// Past 3 attempts nothing is queued: OnDownloadError runs on the input bundle and null is
		// returned.
		if (nRuntimeBundle.downloadAttemptCount > 3)
		{
			LogError("Stuck attempting to download: " + inRuntimeBundle.manifestDef.DownloadURL);
			inRuntimeBundle.OnDownloadError();
			return null;
		}

		downloadingBundles.Add( nRuntimeBundle );

		return nRuntimeBundle;
	}

	//=================================================================================
	override public void MOnDestroy()
	{
		UnloadAll();
	}

	//=================================================================================
	public void UnloadAll()
	{
		// Unload(true) also destroys assets loaded from each bundle, then both lists are emptied.
		for (int ii = 0; ii < activeBundles.Count; ii++)
		{
			if (activeBundles[ii].bundle != null)
			{
				activeBundles[ii].bundle.Unload( true );
			}
		}

		for (int ii = 0; ii < downloadingBundles.Count; ii++)
		{
			if (downloadingBundles[ii].bundle != null)
			{
				downloadingBundles[ii].bundle.Unload( true );
			}
		}
		downloadingBundles.Clear();
		activeBundles.Clear();
	}

	#region Handled Bundle Error
	//=================================================================================
	private void BundleIncompatiblePopup( RuntimeBundle inRuntimeBundle )
	{
		StartCoroutine( BundleIncompatiblePopupCoroutine( inRuntimeBundle ) );
	}

	//=================================================================================
	private IEnumerator BundleIncompatiblePopupCoroutine( RuntimeBundle inRuntimeBundle )
	{
		// The popup is held back until the splash manager is gone. Its OK button resets Core.
		while (SplashManager.instance != null)
			yield return null;

		string locTitle = LocalizationChartData.GetString("26526");
		string locBody = LocalizationChartData.GetString("26525");

		WindowManager.QueuePopupOK( locBody, locTitle, (string btnCallback ) =>
			{
				Core.instance.Reset();
			}, null);
	}

	//=================================================================================
	private void BundleErrorPopup( RuntimeBundle inRuntimeBundle )
	{
		// Shares its strings with the incompatible popup and hands off to SharedUtils to show the
		// error and reset the core.
		string title = LocalizationChartData.GetString("26526");
		string locBody = LocalizationChartData.GetString("26525");

		string body = locBody;
		SharedUtils.PopupErrorAndResetCore(body , title);
	}

	//=================================================================================
	private void BundleDownloadFailedPopup( RuntimeBundle inRuntimeBundle )
	{
		Dbg.Log("BundleDownloadFailedPopup: " + inRuntimeBundle.manifestDef.defName);
	}
	
	//=================================================================================
	private void BundleFailedLoadingPopup( RuntimeBundle inRuntimeBundle )
	{
	}

	//=================================================================================
	private void DebugBundleDownloadErrorPopup( RuntimeBundle inRuntimeBundle )
	{
		// The localized body is used as a format string with the bundle's defName as its argument.
		string title = LocalizationChartData.GetString("17637");
		string locBody = LocalizationChartData.GetString("19955");
		string locBundle = inRuntimeBundle.manifestDef.defName;

		string bundle = string.Format( locBody, locBundle );

		LogError("Bundle Failed to download: " + inRuntimeBundle.manifestDef.DownloadURL);

		// do a normal error popup & then restart
		SharedUtils.QueuePopup(bundle, title,(string callback)=>
		{
			SharedUtils.CoreReset(SplashError.NONE);
		}, null);
	}
	#endregion
	
	//=================================================================================
	static public T[] GetLocalAssetsAtPath<T>( string path ) where T : class
	{
		// Only logs and returns null, whatever T is.
		Dbg.LogError("Attempted to load local assets instead of bundle on device: " + Application.dataPath + "/" + path);
		return null;
	}

	//=================================================================================
	public static string RepairBundleIDString( string inString )
	{
		// Null, empty or "-1" come back unchanged. Example: "Chars_Hero" becomes "chars_hero",
		// then "chars/hero", then "/chars/hero", then "/chars/hero/".
		if (string.IsNullOrEmpty(inString) || inString == "-1")
		{
			return inString;
		}
		inString = inString.ToLower();

		//cc fix mainly for ArtImport bundles where filenamed are x_y_z, but instead are x/y/z in the chart but still don't want to modify automatically
		inString = inString.Replace("//", "/");
		inString = inString.Replace('_', '/');
		
		if (inString[0] != '/')
		{
			inString = "/" + inString;
		}

		// Guarantees exactly one trailing slash is present, after the leading slash was added.
		int lastIndex = inString.LastIndexOf('/');
		if (lastIndex != inString.Length - 1)
		{
			inString = inString + "/";
		}

		return inString;
	}

	//=================================================================================
	public IEnumerator InstantiateBundledAssetAtPath<T>(string inPath, Action<T> inResult,
		Vector3 inPosition = default( Vector3 ),
		Quaternion inRotation = default( Quaternion ),
		string inSubID = null,
		QualityLevel inForceQuality = QualityLevel.Default,
		bool inStayLoaded = false,
		bool inHighPriority = false) where T : UnityEngine.Object
	{
		// Waits for the load to finish, then clones the asset at the given position and rotation.
		// On a failed load or clone the callback still runs, with null.
		T asset = null;
		
		yield return GCR.instance.StartCoroutine( LoadBundledAssetAtPath<T>( inPath,
																   delegate( T loadedAsset )
																	{
																		asset = loadedAsset;
																	},
																	inSubID,
																	inForceQuality,
																	inStayLoaded,
																	inHighPriority ) );

		if (asset == null)
		{
			instance.LogError("Unable to instantiate BundledAssets/" + inPath);
			inResult(null);
			yield break;
		}

		T assetInstance = UnityEngine.Object.Instantiate( asset, inPosition, inRotation ) as T;

		if (assetInstance == null)
		{
			instance.LogError("Unable to instantiate BundledAssets/" + inPath);
			inResult(null);
			yield break;
		}
		
		inResult( assetInstance );
	}

	//=================================================================================
	public IEnumerator CacheBundledAssetAtPathIfNotAlreadyCached(string inPath) 
	{
	    // With a null callback the bundle is downloaded and kept in the active list, but no asset
	    // is loaded from it.
	    yield return GCR.instance.StartCoroutine(LoadBundledAssetAtPath<UnityEngine.Object>(inPath, null, null, QualityLevel.Default, false, false, true));
	}

	//=================================================================================
	static string[] _lqPostfixes =
		{
			"_LQ",
			"",
			"_HQ"
		};

	static string[] _hqPostfixes =
		{
			"_HQ",
			"",
			"_LQ"
		};

	//=================================================================================
	public IEnumerator LoadBundledAssetAtPath<T>(string inPath,
												 Action< T > inResult,
												 string inSubID = null,
												 QualityLevel inForceQuality = QualityLevel.Default,
												 bool inStayLoaded = false,
												 bool inHighPriority = false,
												 bool inDownloadOnly = false) where T : UnityEngine.Object
	{
		if (inPath == null || inPath.Length == 0)
		{
			Dbg.LogError("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!! NO PATH to LoadBundledAssetAtPath");
			yield break;
		}

		// A forced quality wins over the global setting.
		QualityLevel cQualityLevel = inForceQuality != QualityLevel.Default ? inForceQuality : GlobalSettingsManager.instance.quality;
		string[] lookForPostfixes = cQualityLevel == QualityLevel.Low ? _lqPostfixes : _hqPostfixes;

		BundleManagerMode bundleMode = GlobalSettingsManager.instance.bundleMode;
		// In any mode other than Network this coroutine ends without calling inResult.
		if (bundleMode != BundleManagerMode.Network)
		{
		}
		else
		{
			string cFoundBundlePathWithPostfix = null;
			string cFoundBundleFileName = null;
			string cFoundPackedBundleFileName = null;
			ManifestDef cFoundManifestDef = null;
			RuntimeBundle nRuntimeBundle = null;

			// Each postfix is tried in order, and the first that names a manifest def wins.
			// Example on Android: low quality, "chars/hero/" becomes "chars/hero_LQ/", which
			// GetBundleFileName turns into "android_chars_hero_lq".
			for (int ii = 0; ii < lookForPostfixes.Length; ii++)
			{
				string cPathWithPostfix = inPath;

				cPathWithPostfix = cPathWithPostfix.Replace("//", "/");
				int slashIndex = cPathWithPostfix.LastIndexOf('/');
				if (slashIndex == cPathWithPostfix.Length - 1)
				{
					cPathWithPostfix = cPathWithPostfix.Substring(0, cPathWithPostfix.Length - 1);
				}
				cPathWithPostfix = cPathWithPostfix + lookForPostfixes[ii] + '/';
				string cFileName = GetBundleFileName(cPathWithPostfix);

				cFoundManifestDef = ChartDataObject<ManifestDef, ManifestChartData>.GetDefWithDefID(cFileName, false);
				if (cFoundManifestDef != null)
				{
					cFoundBundlePathWithPostfix = cPathWithPostfix;
					cFoundBundleFileName = cFileName;
					break;
				}
			}
			// For a packed entry the pack's def name replaces the file name, and the entry's own
			// name is kept to pick its object out of the pack later.
			if (cFoundBundleFileName != null && cFoundManifestDef.packed)
			{
				Log("Requested packed asset: " + cFoundBundleFileName + ", lives in pack: " + cFoundManifestDef.packDefName);
				cFoundPackedBundleFileName = cFoundBundleFileName;
				cFoundBundleFileName = cFoundManifestDef.packDefName; 
			}
			if (cFoundManifestDef != null)
			{
				// A reused bundle keeps its own flags, and this request's stayLoaded, priority and
				// quality are ignored.
				nRuntimeBundle = GetActiveRuntimeBundleWithManifestDef(cFoundManifestDef);
				if (nRuntimeBundle == null)
				{
					nRuntimeBundle = new RuntimeBundle()
						                 {
							                 manifestDef = cFoundManifestDef,
							                 path = RepairBundleIDString(cFoundBundlePathWithPostfix),
							                 stayLoaded = inStayLoaded,
							                 isHighPriority = inHighPriority,
							                 qualityLevel = inForceQuality,
							                 downloadOnly = inDownloadOnly,
							                 packed = cFoundManifestDef.packed,
							                 packedFileName = cFoundPackedBundleFileName,
						                 };

					nRuntimeBundle = AddBundleToDownload(nRuntimeBundle);
				}
			}
			else
			{
				instance.LogError("Can't find manifestdef for " + inPath);
				yield break;
			}

			// Polls each frame until the download loop moves the bundle out of Idle or
			// Downloading.
			while (nRuntimeBundle.state == DownloadState.Idle || nRuntimeBundle.state == DownloadState.Downloading)
			{
				yield return null;
			}

			// An incompatible bundle ends the request without a callback and queues a popup that
			// resets Core.
			if (nRuntimeBundle.state == DownloadState.Incompatible)
			{
				if (!nRuntimeBundle.isCached)
				{
					Dbg.Report("-----------------------------Incompatible Downloaded Bundle " + inPath);
				}
				else
				{
					Dbg.Report("-----------------------------Incompatible Cached Bundle " + inPath);
				}
				BundleIncompatiblePopup( nRuntimeBundle );
				yield break;													
			}
			
			if (nRuntimeBundle.state == DownloadState.Failed)
			{
				Dbg.Report("----------------------------- Failed Downloading " + inPath);
				BundleDownloadFailedPopup( nRuntimeBundle );
				yield break;
			}

			// A packed bundle's first asset is an AssetBundlePackObject. The callback runs once
			// per entry whose bundlePath matches, so zero or several calls are possible. Unpacked
			// bundles load their first listed asset, or the asset named by inSubID.
			if (nRuntimeBundle.bundle != null && inResult != null)
			{
				List< string > assets = new List<string>( nRuntimeBundle.bundle.GetAllAssetNames() );
				if (nRuntimeBundle.packed)
				{
					AssetBundlePackObject packObject = nRuntimeBundle.bundle.LoadAsset< AssetBundlePackObject >(assets[0]);
					for(int iPackedFile = 0; iPackedFile < packObject.objectList.Count; iPackedFile++)
					{
						if(packObject.objectList[iPackedFile].bundlePath == nRuntimeBundle.packedFileName)
						{
							inResult( packObject.objectList[iPackedFile].fileObject as T );
						}
					}
				}
				else if (inSubID == null)
				{
					inResult( nRuntimeBundle.bundle.LoadAsset<T>(assets[0]) );
				}
				else
				{
					inResult( nRuntimeBundle.bundle.LoadAsset< T >( inSubID ) );
				}
			}				
			// Reported separately from download failures; this also runs when inResult was null.
			if (nRuntimeBundle.bundle == null)
			{
				Dbg.Report("----------------------------- Failed Loading " + inPath);
				BundleFailedLoadingPopup(nRuntimeBundle);
			}
		}
		yield break;
	}

	/// <summary>
	/// Keyed by the raw input path, and filled only while the application is playing.
	/// </summary>
	static Dictionary< string, string > _getBundleFileNameCache = new Dictionary< string, string >();

	public static SimplePlatform GetSimplePlatformFromBuildTarget()
	{
		// Returns Unknown, so editor-mode file names start with "unknown_".
		return SimplePlatform.Unknown; 
	}

	public static SimplePlatform GetSimplePlatformFromRunTime()
	{
		// Every platform other than Android and iPhone maps to PC.
		switch ( Application.platform )
		{
			case RuntimePlatform.Android:
				return SimplePlatform.Android;
			case RuntimePlatform.IPhonePlayer:
				return SimplePlatform.iOS;
			default :
				return SimplePlatform.PC; 
		}
	}

	static string[] _platformNames;
	static string[] PlatformNames
	{
		get
		{
			// Built lazily once: the enum names in lower case, matching the lower-cased file
			// names.
			if (_platformNames == null)
			{
				_platformNames = Enum.GetNames( typeof(SimplePlatform) );
				for (int ii = 0; ii < _platformNames.Length; ii++)
				{
					_platformNames[ ii ] = _platformNames[ ii ].ToLower();
				}
			}
			return _platformNames;
		}
	}

	/// <summary>
	/// Reverses GetBundleFileName. Example: "android_chars_hero_lq.unity3d" loses its platform
	/// prefix and extension, becomes "chars/hero/lq", is repaired to "/chars/hero/lq/" and ends as
	/// "/chars/hero_lq/". Only one platform prefix is stripped, and only at index 0.
	/// </summary>
	public static string GetBundleIDFromFileName( string inBundleFileName )
	{
		string bundleID = inBundleFileName.ToLower();
		for (int iPlatform = 0; iPlatform < PlatformNames.Length; iPlatform++)
		{
			var nextPlatform = PlatformNames[ iPlatform ] + '_';
			var nextPlatformIndex = bundleID.IndexOf( nextPlatform );
			if (nextPlatformIndex == 0)
			{
				bundleID = bundleID.Substring( nextPlatform.Length );
				break;
			}
		}
		bundleID = bundleID.Replace( ".unity3d", string.Empty );
		bundleID = bundleID.Replace( '_', '/' );
		bundleID = RepairBundleIDString( bundleID );
		bundleID = bundleID.Replace( "/lq", "_lq" );
		bundleID = bundleID.Replace( "/hq", "_hq" );
		return bundleID;
	}

	/// <summary>
	/// Empty input throws on the index check. The leading slash is stripped only when a trailing
	/// slash is also present. Example: "/chars/hero/" becomes "chars/hero", then "chars_hero".
	/// </summary>
	public static string GetBundleName( string inBundlePath )
	{
		inBundlePath = inBundlePath.Replace( "\\", "/" );
		inBundlePath = inBundlePath.Replace( "//", "/" );
		int start = 0;
		if (inBundlePath[ 0 ] == '/')
			start = 1;
		if(inBundlePath[inBundlePath.Length - 1] == '/')
			inBundlePath = inBundlePath.Substring(start, inBundlePath.Length - 1 - start); 
		return inBundlePath.Replace( Application.dataPath + "/BundledAssets/Resources/", string.Empty ).Replace( Application.dataPath + "/BundledAssets/", string.Empty ).Replace( "/", "_" );
	}

	public static string GetBundleFileName( string inBundlePath, bool inEditorMode = false )
	{
		// The ContainsKey check here keeps the later Add from meeting a duplicate key.
		if (Application.isPlaying && _getBundleFileNameCache.ContainsKey( inBundlePath ))
			return _getBundleFileNameCache[inBundlePath];
		string cacheKey = inBundlePath;

		inBundlePath = inBundlePath.Replace( "\\", "/" );
		inBundlePath = inBundlePath.Replace( "//", "/" );

		string platformName;
		platformName = inEditorMode ? GetSimplePlatformFromBuildTarget().ToString() : GetSimplePlatformFromRunTime().ToString();

		// Example on Android at runtime: "/chars/hero/" gives "Android__chars_hero_.unity3d".
		string result = platformName + "_" + inBundlePath.Replace( Application.dataPath + "/BundledAssets/Resources/", string.Empty ).Replace( Application.dataPath + "/BundledAssets/", string.Empty ).Replace( "/", "_" ) + ".unity3d";
		// Continuing the example, this collapses it to "Android_chars_hero_.unity3d". At runtime
		// the trailing "_.unity3d" is dropped, giving "android_chars_hero". A path without a
		// trailing slash keeps ".unity3d".
		result = result.Replace("__","_");
		result = result.Replace("_.unity3d", inEditorMode ? ".unity3d" : string.Empty);
		result = result.ToLower();

		if( Application.isPlaying )
			_getBundleFileNameCache.Add( cacheKey, result );

		return result;
	}
}
