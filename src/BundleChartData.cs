/*
 * Describes downloadable content listed in a manifest: each ManifestDef is either an asset bundle
 * or a chart text file, identified by defID and versioned by timestamp. From those two values it
 * builds a download URL and file paths in two places, the read-only streaming assets folder
 * shipped with the app and a writable cache under the persistent data path. WriteToCache stores a
 * newly fetched file and first deletes any older timestamped copy for the same defID.
 * ManifestChartData.Init then trims the loaded manifest to entries for the running platform plus
 * all charts, and rebuilds the lookup dictionaries to match.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ionic.Zlib;

[Serializable]
public class ManifestDef : BaseDef
{
	/// <summary>
	/// Version stamp of the file; it is part of every file name built below, so a new timestamp
	/// gives a new path and makes IsCached false until the new file is written.
	/// </summary>
	public int timestamp;
    public float size;
	public bool packed;
	public string packDefName;

	// The unity defined name of the asset that this defID maps to.
	public string fileName;

    public bool isChart;

	private string _downloadURL;
	private static string _bundleCacheFolderPath;
	private static string _bundleIncludedFolderPath;
    private static string _chartCacheFolderPath;
    private static string _chartIncludedFolderPath;

	public static string _baseURL = null;

	/// <summary>
	/// The name fields are reassigned after the base load. The loaded defName moves to fileName,
	/// the loaded lowerDefName becomes defID, and both defName and lowerDefName are replaced with
	/// the bundle ID that BundleManager derives from that defID. The order matters, because each
	/// step reads a field before the next step overwrites it.
	/// </summary>
	public override void LoadEntry()
	{
		base.LoadEntry();
		fileName = defName;
		defID = lowerDefName;
		defName = BundleManager.GetBundleIDFromFileName(defID);
		lowerDefName = defName;
		timestamp = LoadInt("Timestamp");
        // Case-sensitive check on the unlowered file name, while ManifestChartData.Init tests
        // defID for a lowercase "chart" suffix.
        isChart = fileName.EndsWith("Chart");
	}

    /// <summary>
    /// Static, so it is computed once and shared by every ManifestDef. Because _baseURL is public,
    /// it can be set back to null to force a recompute from the current bundle mode.
    /// </summary>
    private static string BaseDownloadURL
    {
		get
        {
			if(_baseURL == null)
            {
                switch (SingletonManagerBase<GlobalSettingsManager>.instance.bundleMode) {
				case BundleManagerMode.Network:
					_baseURL = GlobalSettingsManager.GetNetworkAssetBundleURL();
					break;
				default:
					// This won't go anywhere.
					_baseURL = "UNDEFINED_MODE";
					break;
				}
			}
			return _baseURL;
		}
    }

	public string DownloadURL
	{
		get
		{
			if(_downloadURL == null) {
				// Cached per instance on first read, so a later change to the base URL does not
				// reach a def whose URL was already built. Example: base "B/" with defID "abc"
				// gives "B/abc.unity3d".
				_downloadURL = BaseDownloadURL + defID + ".unity3d";
			}
			return _downloadURL;
		}
	}
	
	/// <summary>
	/// Reads the gzip stream in 4096-byte chunks until Read returns 0, appending each chunk to a
	/// growing memory stream, and returns all the decompressed bytes.
	/// </summary>
	private static byte[] Decompress(byte[] inBytes) 
    {
		using(MemoryStream compressedStream = new MemoryStream(inBytes))
		{
			using(GZipStream zipStream = new GZipStream(compressedStream, CompressionMode.Decompress))
			{
				byte[] buffer = new byte[4096];
				using(MemoryStream opStream = new MemoryStream())
				{
					int count = 0;
					do
					{
						count = zipStream.Read(buffer, 0, 4096);
						if (count > 0)
						{
							opStream.Write(buffer, 0, count);
						}
					}
					while (count > 0);
					return opStream.ToArray();
				}
			}
		}
	}

    public bool IsIncluded
    {
        get
        {
            if (isChart)
            {
                return File.Exists(ChartIncludedFilePath);
            }
            return File.Exists(BundleIncludedFilePath);
        }
    }

	public bool IsCached
	{
		get
		{
            if (isChart)
            {
                return File.Exists(ChartCacheFilePath);
            }
			return File.Exists(BundleCacheFilePath);
		}
	}
	
	/// <summary>
	/// Chooses the chart or bundle cache folder by isChart. Reading the folder property also
	/// creates that folder if it is missing, so GetFiles has a directory to list.
	/// </summary>
	public void WriteToCache(byte[] inBytes)
	{
		string folderPath = string.Empty;
        string filePath = string.Empty;
        if (isChart) {
            folderPath = ChartCacheFolderPath;
            filePath = ChartCacheFilePath;
        }
        else
        {
            folderPath = BundleCacheFolderPath;
            filePath = BundleCacheFilePath;
        }

        string[] existingCachedFiles = Directory.GetFiles(folderPath);

        for (int i = 0; i < existingCachedFiles.Length; i++)
        {
            string fileNameToCheck = Path.GetFileNameWithoutExtension(existingCachedFiles[i]);


            // The dot after defID keeps "abcd.5" from matching def "abc". Only the last extension
            // is stripped, so "abc.100.unity3d" is checked as "abc.100" and deleted. A file with
            // the current timestamp is deleted too, then rewritten below.
            if (fileNameToCheck.StartsWith(defID + "."))
            {
                Dbg.Log("Deleting old cached file: " + existingCachedFiles[i]);
                File.Delete(existingCachedFiles[i]);
            }
        }
        Dbg.Log("Writing file to cache: " + filePath);
        File.WriteAllBytes(filePath, inBytes);		
	}

    public static string
    BundleCacheFolderPath
    {
        get
        {
            // Built and created on first access only; later reads return the cached string without
            // checking the disk again.
            if (_bundleCacheFolderPath == null)
            {
                _bundleCacheFolderPath = SharedUtils.persistentDataPath
                                         + Path.DirectorySeparatorChar
                                         + "BundleCache"
                                         + Path.DirectorySeparatorChar;
                if (!Directory.Exists(_bundleCacheFolderPath))
                {
                    Directory.CreateDirectory(_bundleCacheFolderPath);
                }
            }
            return _bundleCacheFolderPath;
        }
    }

    public static string
    BundleIncludedFolderPath
    {
        get
        {
            if (_bundleIncludedFolderPath == null)
            {
                // Unlike the cache folders, this folder is never created, because it only holds
                // files shipped with the app.
                _bundleIncludedFolderPath = Application.streamingAssetsPath
                    + Path.DirectorySeparatorChar
                    + "BundleCache"
                    + Path.DirectorySeparatorChar;
            }
            return _bundleIncludedFolderPath;
        }
    }

    public static string
    ChartCacheFolderPath
    {
        get
        {
            if (_chartCacheFolderPath == null)
            {
                _chartCacheFolderPath = SharedUtils.persistentDataPath
                                         + Path.DirectorySeparatorChar
                                         + "ChartCache"
                                         + Path.DirectorySeparatorChar;
                if (!Directory.Exists(_chartCacheFolderPath))
                {
                    Directory.CreateDirectory(_chartCacheFolderPath);
                }
            }
            return _chartCacheFolderPath;
        }
    }

    public static string
    ChartIncludedFolderPath
    {
        get
        {
            if (_chartIncludedFolderPath == null)
            {
                _chartIncludedFolderPath = Application.streamingAssetsPath
                    + Path.DirectorySeparatorChar
                    + "ChartCache"
                    + Path.DirectorySeparatorChar;
            }
            return _chartIncludedFolderPath;
        }
    }
	
    public string
    BundleIncludedFilePath
	{
		get
        {
			// Example: defID "abc" with timestamp 100 gives
			// "<BundleIncludedFolderPath>abc.100.unity3d". The cache and chart variants follow the
			// same pattern, and the chart ones end in ".txt".
			return BundleIncludedFolderPath + defID + "." + timestamp + ".unity3d";
		}
	}
	
    public string
    BundleCacheFilePath
	{
		get
        {
			return BundleCacheFolderPath + defID + "." + timestamp + ".unity3d";
		}
	}

    public string
    ChartIncludedFilePath
    {
        get
        {
            return ChartIncludedFolderPath + defID + "." + timestamp + ".txt";
        }
    }

    public string
    ChartCacheFilePath
    {
        get
        {
            return ChartCacheFolderPath + defID + "." + timestamp + ".txt";
        }
    }
}

public class ManifestChartData : ChartDataObject<ManifestDef, ManifestChartData>
{
    [NonSerialized] private string _platformPrefix;
    /// <summary>
    /// The lowercased platform name followed by "_", computed on first use. NonSerialized keeps a
    /// stale value from being stored with the asset.
    /// </summary>
    private string PlatformPrefix
    {
        get
        {
            if (string.IsNullOrEmpty(_platformPrefix))
            {
                _platformPrefix = BundleManager.GetSimplePlatformFromRunTime().ToString().ToLower() + "_";
            }
            return _platformPrefix;
        }
    }

    /// <summary>
    /// An iterator, so none of the filtering runs until the caller starts enumerating it.
    /// Everything finishes on the first MoveNext, before the yield break.
    /// </summary>
    public IEnumerator Init()
    {
        // Only the bundles for the current platform and the charts are kept in memory.
        List<ManifestDef> nDefList = new List<ManifestDef>(defList.Count);
        for (int i = 0; i < defList.Count; i++)
        {
            if (defList[i].defID.StartsWith(PlatformPrefix) || defList[i].defID.EndsWith("chart"))
            {
                nDefList.Add(defList[i]);
            }
        }
        defList = nDefList;
        // Rebuilt after defList is replaced, so lookups by ID and by name only see the kept
        // entries.
        ReinitDefIDDict(true);
        ReinitDefNameDict(true);
        yield break;
    }
}
