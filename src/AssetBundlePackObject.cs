using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The one asset of a packed bundle: the small bundles packed into it, each with its own bundle
/// path and object.
/// </summary>
public class AssetBundlePackObject : ScriptableObject
{
	[Serializable]
	public class PackedObject
	{
		public string bundlePath;
		public UnityEngine.Object fileObject;
	}

	public List<PackedObject> objectList = new List<PackedObject>();
}
