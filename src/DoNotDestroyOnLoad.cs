using UnityEngine;

/// <summary>
/// Keeps its GameObject alive when a new scene is loaded.
/// </summary>
public class DoNotDestroyOnLoad : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
