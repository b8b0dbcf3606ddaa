// Stand-in for the Unity engine's Camera and CameraClearFlags: written from the game's calls, not
// from the engine's source. Inert: it holds the values set on it and renders nothing. The point
// mappings are a plain perspective projection from the camera's transform, field of view and pixel
// rectangle (the screen, or the target texture when one is set).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public RenderTexture targetTexture;
		Rect _viewport = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject g in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = g.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		Vector2 TargetSize { get { return targetTexture != null ? new Vector2(targetTexture.width, targetTexture.height) : new Vector2(Screen.width, Screen.height); } }
		public Rect pixelRect
		{
			get { Vector2 s = TargetSize; return new Rect(_viewport.x * s.x, _viewport.y * s.y, _viewport.width * s.x, _viewport.height * s.y); }
			set { Vector2 s = TargetSize; _viewport = new Rect(value.x / s.x, value.y / s.y, value.width / s.x, value.height / s.y); }
		}
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		// Half the view's height and width at the given distance in front of the camera.
		float HalfHeight(float distance) { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance; }
		float Aspect { get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; } }

		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector3(r.width == 0f ? 0f : (p.x - r.x) / r.width, r.height == 0f ? 0f : (p.y - r.y) / r.height, p.z);
		}
		public Vector3 ViewportToScreenPoint(Vector3 v)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}
		/// <summary>The world point at viewport (x, y), v.z in front of the camera.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float hh = HalfHeight(v.z), hw = hh * Aspect;
			return transform.position + transform.rotation * new Vector3((v.x * 2f - 1f) * hw, (v.y * 2f - 1f) * hh, v.z);
		}
		/// <summary>The viewport point of p; z is its distance in front of the camera.</summary>
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float hh = HalfHeight(local.z), hw = hh * Aspect;
			return new Vector3(hw == 0f ? 0.5f : (local.x / hw + 1f) * 0.5f, hh == 0f ? 0.5f : (local.y / hh + 1f) * 0.5f, local.z);
		}
		/// <summary>The ray from the near plane through the screen point, away from the camera.</summary>
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 v = ScreenToViewportPoint(p);
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(near, near - transform.position);
		}
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, Depth = 3 }
}
