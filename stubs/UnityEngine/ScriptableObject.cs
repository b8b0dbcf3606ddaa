// Stand-in for the Unity engine's ScriptableObject: written from the game's calls, not from the
// engine's source. A plain data object; CreateInstance makes a blank one.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
			o.name = "";
			return o;
		}
	}
}
