using System;
using System.Collections.Generic;

/// <summary>
/// A list of named entries, edited in the inspector.
/// </summary>
[Serializable]
public class FancyList<T> where T : FancyListItem
{
	public List<T> items = new List<T>();

	/// <summary>
	/// The entry named inName, or null.
	/// </summary>
	public T GetItemWithName(string inName)
	{
		return items.Find(item => item.name == inName);
	}
}
