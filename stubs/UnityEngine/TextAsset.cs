// Stand-in for the Unity engine's TextAsset: written from the game's calls, not from the engine's
// source. A text file asset; the blank placeholder holds no text.
namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string _text;
		TextAsset() : this("") { }
		public TextAsset(string text) { _text = text ?? ""; name = ""; }
		public string text { get { return _text; } }
		public override string ToString() { return _text; }
	}
}
