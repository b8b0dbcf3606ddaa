using System;

/// <summary>
/// A named entry of a FancyList. The ListGUI* helpers and OnGUI draw the entry in the editor's
/// inspector; at run time there is no inspector, so they draw nothing.
/// </summary>
[Serializable]
public class FancyListItem
{
	public string name;

	public virtual void OnGUI()
	{
	}

	/// <summary>
	/// True for entries that show only their name in the inspector.
	/// </summary>
	public virtual bool ShowHeaderOnly()
	{
		return false;
	}

	protected void ListGUILabel(string inLabel)
	{
	}

	protected void ListGUIObject<T>(string inLabel, ref T ioObject) where T : UnityEngine.Object
	{
	}

	protected void ListGUIFancyList<T>(string inLabel, T inList)
	{
	}
}
