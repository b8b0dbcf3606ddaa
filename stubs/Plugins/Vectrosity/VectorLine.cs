// Replacement for the vector line library's VectorLine, LineType and Joins: written from the game's
// calls, not from the library's source. A line holds its points, texture, width, colour, type and
// canvas; nothing is drawn, so Draw shows nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous, Discrete, Points }
	public enum Joins { None, Weld }

	/// <summary>A line through a list of screen points, shared with the caller, on a UI canvas.</summary>
	public class VectorLine
	{
		readonly string _name;
		readonly List<Vector2> _points;
		readonly Texture _texture;
		readonly LineType _lineType;
		readonly Joins _joins;
		float _width;
		Canvas _canvas;

		public Color color = Color.white;
		/// <summary>Whether the line shows.</summary>
		public bool active = true;
		/// <summary>The line's place on its canvas.</summary>
		public RectTransform rectTransform { get; } = new RectTransform();

		public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType)
			: this(name, points, texture, width, lineType, Joins.None) { }
		public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType, Joins joins)
		{
			_name = name;
			_points = points;
			_texture = texture;
			_width = width;
			_lineType = lineType;
			_joins = joins;
		}

		public void SetCanvas(Canvas canvas) { _canvas = canvas; }
		public void SetWidth(float width) { _width = width; }
		/// <summary>Redraws the line from its points; nothing is drawn on this machine.</summary>
		public void Draw() { }
	}
}
