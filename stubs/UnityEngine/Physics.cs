// Stand-in for the Unity engine's physics (Physics, RaycastHit, LayerMask, Rigidbody, the colliders,
// CharacterController, the joints, Collision): written from the game's calls, not from the engine's
// source. Inert: no simulation runs and the components hold the values set on them. Only what the
// host reports happens: during the tap of its `touch` line, every ray that reaches the touched
// collider (and whose layer mask holds its layer) hits it, and the mouse messages reach it; its
// `contact` line sends the enter messages of a contact.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		/// <summary>The collider under the finger during a tap that the host reports (null otherwise).</summary>
		public static Collider touched;

		// There is no physics scene: a ray hits only the touched collider, at the point of the ray nearest to it.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			if (touched == null || !touched.enabled || !touched.gameObject.activeInHierarchy || (layerMask & (1 << touched.gameObject.layer)) == 0) return false;
			Vector3 d = direction.normalized;
			float distance = Vector3.Dot(touched.bounds.center - origin, d);
			if (distance < 0f || distance > maxDistance) return false;
			hitInfo = new RaycastHit { collider = touched, point = origin + d * distance, normal = -d, distance = distance };
			return true;
		}
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) { return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			return Raycast(origin, direction, out RaycastHit hit, maxDistance, layerMask) ? new[] { hit } : new RaycastHit[0];
		}
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { hitInfo = new RaycastHit(); return false; }

		/// <summary>The mouse messages of the frame: the button pressed on the touched collider, then let go.</summary>
		internal static void SendMouseEvents()
		{
			if (touched == null) return;
			if (Input.GetMouseButtonDown(0)) touched.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			if (!Input.GetMouseButtonUp(0)) return;
			touched.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
			touched.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// A contact between two colliders, reported from outside: each gets the enter message with
		/// the other's collider, OnTriggerEnter when either is a trigger, else OnCollisionEnter.
		/// </summary>
		public static void Contact(Collider a, Collider b)
		{
			bool trigger = a.isTrigger || b.isTrigger;
			a.SendMessage(trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? (object)b : new Collision { collider = b }, SendMessageOptions.DontRequireReceiver);
			b.SendMessage(trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? (object)a : new Collision { collider = a }, SendMessageOptions.DontRequireReceiver);
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
	}

	/// <summary>A layer mask. The project's layer table is not known: a name not yet seen takes the next free layer.</summary>
	public struct LayerMask
	{
		static readonly List<string> _names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int i = _names.IndexOf(layerName);
			if (i >= 0) return i;
			if (_names.Count >= 32) return -1;
			_names.Add(layerName);
			return _names.Count - 1;
		}
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
			return mask;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
		public bool useGravity = true;
		public float drag;
		public float maxAngularVelocity = 7f;
		public RigidbodyConstraints constraints;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public void MovePosition(Vector3 p) { transform.position = p; }
		/// <summary>No simulation runs: the force moves nothing.</summary>
		public void AddForce(Vector3 force) { }
		public void Sleep() { }
	}

	[Flags] public enum RigidbodyConstraints { None = 0, FreezePositionZ = 8 }

	public class Collider : Behaviour
	{
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		/// <summary>The world box of the collider: its local box moved and scaled by the transform (rotation left out).</summary>
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds();
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(local.center), new Vector3(Mathf.Abs(s.x * local.size.x), Mathf.Abs(s.y * local.size.y), Mathf.Abs(s.z * local.size.z)));
			}
		}
		internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBounds() { return new Bounds(center, size); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Bounds LocalBounds() { return new Bounds(center, Vector3.one * radius * 2f); }
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
	}

	/// <summary>Moves its transform as asked: with nothing to collide with, nothing stops it.</summary>
	public class CharacterController : Collider
	{
		public CollisionFlags Move(Vector3 motion) { transform.position += motion; return CollisionFlags.None; }
		/// <summary>Moves at speed for this frame along the ground; the ground is everywhere, so gravity adds nothing.</summary>
		public bool SimpleMove(Vector3 speed) { Move(new Vector3(speed.x, 0f, speed.z) * Time.deltaTime); return true; }
	}

	[Flags] public enum CollisionFlags { None = 0 }

	public class Joint : Component
	{
		public Rigidbody connectedBody;
	}

	/// <summary>No simulation pulls the bodies together.</summary>
	public class SpringJoint : Joint { }

	/// <summary>The argument of the OnCollisionEnter message.</summary>
	public class Collision
	{
		public Collider collider { get; set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}
}
