using UnityEngine;

/// <summary>
/// Global coroutine runner: runs coroutines whose lifetime must not follow the object that starts
/// them. Created on first use and kept across loads.
/// </summary>
public class GCR : MonoBehaviour
{
	private static GCR _instance;

	public static GCR instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("GCR");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<GCR>();
			}
			return _instance;
		}
	}
}
