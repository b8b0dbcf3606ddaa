using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The slides of the loaded level, found by ID; it turns each spinner while it is ridden.
/// </summary>
public class LevelSlideManager : MonoBehaviour
{
	public static LevelSlideManager instance;

	public List<LevelSlideItem> slideItems = new List<LevelSlideItem>();

	public LevelSlideItem GetSlideItemWithID(string inSlideID)
	{
		return slideItems.Find(item => item.slideID == inSlideID);
	}

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		foreach (LevelSlideItem item in slideItems)
		{
			if (item.spinnerActive && item.spinner != null)
			{
				item.spinner.transform.Rotate(0f, item.spinnerDegreesPerSecond * Time.deltaTime, 0f);
			}
		}
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
