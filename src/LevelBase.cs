using UnityEngine;

/// <summary>
/// The root of a loaded level; the last one to wake is exposed statically. loaded turns true once
/// LevelManager has finished bringing the level in.
/// </summary>
public class LevelBase : MonoBehaviour
{
	public static LevelBase instance;

	public bool loaded;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
