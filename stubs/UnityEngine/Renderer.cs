// Stand-in for the Unity engine's renderers, meshes and materials (Renderer, MeshRenderer,
// SkinnedMeshRenderer, MeshFilter, Mesh, Material, Shader, RenderSettings, GeometryUtility): written
// from the game's calls, not from the engine's source. Inert: nothing is drawn; each holds the values
// set on it.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Behaviour
	{
		public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
		Material[] _materials;
		bool _instanced;

		/// <summary>The materials this renderer shares (one blank default material until others are set).</summary>
		public Material[] sharedMaterials
		{
			get { if (_materials == null) _materials = new[] { new Material(Shader.Find("Standard")) { name = "Default-Material" } }; return (Material[])_materials.Clone(); }
			set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); _instanced = false; }
		}
		public Material sharedMaterial
		{
			get { Material[] m = sharedMaterials; return m.Length > 0 ? m[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}
		/// <summary>This renderer's own materials: the shared ones are copied the first time they are asked for, and used from then on.</summary>
		public Material[] materials
		{
			get
			{
				if (!_instanced)
				{
					Material[] m = sharedMaterials;
					for (int i = 0; i < m.Length; i++) if (m[i] != null) m[i] = new Material(m[i]) { name = m[i].name + " (Instance)" };
					_materials = m;
					_instanced = true;
				}
				return (Material[])_materials.Clone();
			}
			set { sharedMaterials = value; _instanced = true; }
		}
		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { materials = new[] { value }; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	/// <summary>A mesh: the art is blank, so it holds nothing.</summary>
	public class Mesh : Object
	{
		public Mesh() { name = ""; }
	}

	public class Shader : Object
	{
		Shader() { }
		/// <summary>Any name is found: a shader that holds the name.</summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	/// <summary>A material: its shader, and its properties kept by name (color is "_Color").</summary>
	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Vector2 mainTextureOffset = Vector2.zero;
		public Vector2 mainTextureScale = Vector2.one;
		readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

		Material() { name = ""; }
		public Material(Shader shader) { this.shader = shader; name = ""; }
		public Material(Material source)
		{
			name = source.name; shader = source.shader;
			mainTexture = source.mainTexture; mainTextureOffset = source.mainTextureOffset; mainTextureScale = source.mainTextureScale;
			foreach (var p in source._colors) _colors[p.Key] = p.Value;
			foreach (var p in source._floats) _floats[p.Key] = p.Value;
			foreach (var p in source._textures) _textures[p.Key] = p.Value;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string name, Color value) { _colors[name] = value; }
		public Color GetColor(string name) { return _colors.TryGetValue(name, out Color c) ? c : Color.white; }
		public void SetFloat(string name, float value) { _floats[name] = value; }
		public float GetFloat(string name) { return _floats.TryGetValue(name, out float f) ? f : 0f; }
		public void SetInt(string name, int value) { _floats[name] = value; }
		public void SetTexture(string name, Texture value) { if (name == "_MainTex") mainTexture = value; else _textures[name] = value; }
		public Texture GetTexture(string name) { return name == "_MainTex" ? mainTexture : _textures.TryGetValue(name, out Texture t) ? t : null; }
	}

	public static class RenderSettings
	{
		public static bool fog;
	}

	public static class GeometryUtility
	{
		/// <summary>The six planes (left, right, bottom, top, near, far) around the camera's view, their normals inward.</summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Vector3 c = camera.transform.position, fwd = camera.transform.rotation * Vector3.forward;
			Vector3 bl = camera.ViewportToWorldPoint(new Vector3(0f, 0f, 1f)), br = camera.ViewportToWorldPoint(new Vector3(1f, 0f, 1f));
			Vector3 tl = camera.ViewportToWorldPoint(new Vector3(0f, 1f, 1f)), tr = camera.ViewportToWorldPoint(new Vector3(1f, 1f, 1f));
			return new[]
			{
				new Plane(c, tl, bl), new Plane(c, br, tr), new Plane(c, bl, br), new Plane(c, tr, tl),
				new Plane(fwd, c + fwd * camera.nearClipPlane), new Plane(-fwd, c + fwd * camera.farClipPlane)
			};
		}
		/// <summary>True unless the box lies wholly behind one of the planes.</summary>
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane p in planes)
			{
				Vector3 n = p.normal, e = bounds.extents;
				if (p.GetDistanceToPoint(bounds.center) + e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z) < 0f) return false;
			}
			return true;
		}
	}
}
