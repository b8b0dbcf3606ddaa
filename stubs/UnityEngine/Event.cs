// Stand-in for the Unity engine's Event (the immediate-mode GUI event) and EventType: written from
// the game's calls, not from the engine's source. No GUI runs, so there is no current event unless
// the host or a test sets one.
namespace UnityEngine
{
	public class Event
	{
		public static Event current { get; set; }
		public EventType type { get; set; }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
	}

	public enum EventType { KeyDown = 4, KeyUp = 5 }
}
