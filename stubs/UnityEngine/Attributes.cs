// Stand-in for the Unity engine's inspector and component attributes: written from the game's
// calls, not from the engine's source. They mark fields and classes and do nothing else.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	public class PropertyAttribute : Attribute { }
	public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	public class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
	/// <summary>
	/// These constructors drop their arguments, which Unity's attributes keep in public readonly
	/// fields (height, min and max, minLines and maxLines).
	/// </summary>
	public class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
	public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public readonly Type[] types;
		public RequireComponent(Type type) { types = new[] { type }; }
		public RequireComponent(Type a, Type b) { types = new[] { a, b }; }
	}
	public class ExecuteInEditMode : Attribute { }
	public class DisallowMultipleComponent : Attribute { }
	public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	public class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
	public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
