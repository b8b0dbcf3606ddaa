using UnityEngine;

/// <summary>
/// A behaviour of which one lives at a time, made on first use: instance finds the one in the
/// scene, or makes it on a new object that outlives level loads.
/// </summary>
public partial class FENSANORMonoSingleton<T> : MonoBehaviour where T : FENSANORMonoSingleton<T>
{
	private static T _instance;

	public static T instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<T>();
			}
			if (_instance == null)
			{
				GameObject go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<T>();
			}
			return _instance;
		}
	}
}
