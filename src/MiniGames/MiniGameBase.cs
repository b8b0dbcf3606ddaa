using UnityEngine;

namespace MiniGames
{
///-------------------------------------------------------------------------------
/// <summary>
/// Generic base for a Mini Game, giving typed singleton access
/// </summary>
public class MiniGameBase<T> : MiniGameBase where T : class
{
	///-----------------------------------------------------------------------------
	/// <summary>
	/// Singleton access to the object
	/// </summary>
	public static T instance
	{
		// Returns null when the base instance is not of type T.
		get { return baseInstance as T; }     // cast as the generic type
	}
}
}
