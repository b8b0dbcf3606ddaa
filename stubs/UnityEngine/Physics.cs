// Stand-in for the Unity engine's physics (Physics, RaycastHit, LayerMask, Rigidbody, the colliders,
// CharacterController, the joints, Collision): written from the game's calls, not from the engine's
// source. Inert: no simulation runs and the components hold the values set on them. Only what the
// host reports happens: during the tap of its `touch` line or the hold of its `hold` line, every ray
// that reaches a touched collider (and whose layer mask holds its layer) hits it where it passes it,
// and the mouse messages reach the first; its `contact` line sends the enter messages of a contact.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		/// <summary>The colliders under the finger during a tap or a hold that the host reports (none otherwise); the first gets the mouse messages.</summary>
		public static readonly List<Collider> touched = new List<Collider>();

		// There is no physics scene: a ray hits only the touched colliders, where it enters a collider's box, or
		// at the point of the ray nearest to it when it passes the box by; the nearest hit first.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) { return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			foreach (Collider c in touched)
			{
				if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (!Enter(c.bounds, origin, d, out float distance, out Vector3 normal)) distance = Vector3.Dot(c.bounds.center - origin, d);
				if (distance < 0f || distance > maxDistance) continue;
				hits.Add(new RaycastHit { collider = c, point = origin + d * distance, normal = normal, distance = distance });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		/// <summary>Where the ray from outside enters the box: its distance and the face's normal (-d when it passes the box by).</summary>
		internal static bool Enter(Bounds box, Vector3 origin, Vector3 d, out float distance, out Vector3 normal)
		{
			float exit = float.PositiveInfinity;
			distance = float.NegativeInfinity;
			normal = -d;
			for (int i = 0; i < 3; i++)
			{
				if (d[i] == 0f)
				{
					if (origin[i] < box.min[i] || origin[i] > box.max[i]) return false;
					continue;
				}
				float t1 = (box.min[i] - origin[i]) / d[i], t2 = (box.max[i] - origin[i]) / d[i];
				exit = Mathf.Min(exit, Mathf.Max(t1, t2));
				if (Mathf.Min(t1, t2) <= distance) continue;
				distance = Mathf.Min(t1, t2);
				Vector3 face = Vector3.zero;
				face[i] = d[i] > 0f ? -1f : 1f;
				normal = face;
			}
			if (distance >= 0f && distance <= exit) return true;
			normal = -d;
			return false;
		}
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { hitInfo = new RaycastHit(); return false; }

		/// <summary>The mouse messages of the frame: the button pressed on the touched collider, then let go.</summary>
		internal static void SendMouseEvents()
		{
			if (touched.Count == 0) return;
			if (Input.GetMouseButtonDown(0)) touched[0].SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			if (!Input.GetMouseButtonUp(0)) return;
			touched[0].SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
			touched[0].SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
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

	/// <summary>
	/// Moves its transform as asked. The project's collision matrix is not known: a layer is taken to
	/// collide with itself only, so a move that enters the box of an active solid collider on the
	/// controller's own layer stops on its face and slides along it (as the den's camera rests on the
	/// den's camera colliders); nothing else stops it.
	/// </summary>
	public class CharacterController : Collider
	{
		public CollisionFlags Move(Vector3 motion)
		{
			float length = motion.magnitude;
			foreach (Collider c in length > 0f ? Object.FindObjectsOfType<Collider>() : new Collider[0])
			{
				if (c == this || c.isTrigger || !c.enabled || c.gameObject.layer != gameObject.layer) continue;
				if (!Physics.Enter(c.bounds, transform.position, motion / length, out float distance, out Vector3 normal) || distance > length) continue;
				transform.position += motion / length * distance;
				motion -= motion / length * distance;
				transform.position += motion - normal * Vector3.Dot(motion, normal);
				return CollisionFlags.None;
			}
			transform.position += motion;
			return CollisionFlags.None;
		}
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
