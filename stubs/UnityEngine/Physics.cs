// Stand-in for the Unity engine: colliders and rigidbodies hold their values; overlapping bounds send OnTrigger/OnCollision messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		/// <summary>
		/// This box is the transform's position and lossy scale, with rotation and mesh shape
		/// ignored. Unity uses the world bounds of the real collider shape.
		/// </summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

		/// <summary>Hits the collider's bounds (slab test).</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			Bounds b = bounds;
			float tMin = 0f, tMax = distance;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
				if (Mathf.Abs(d) < 1e-8f) { if (o < lo || o > hi) return false; continue; }
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				tMin = Mathf.Max(tMin, t1);
				tMax = Mathf.Min(tMax, t2);
				if (tMin > tMax) return false;
			}
			hitInfo = new RaycastHit { distance = tMin, point = ray.GetPoint(tMin), collider = this };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		/// <summary>
		/// Rotation is ignored here. Unity's bounds for a rotated box is the larger box that
		/// encloses it.
		/// </summary>
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, size)); } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		/// <summary>
		/// Radius, height and direction are not kept: every capsule is a fixed 1 by 2 by 1 box
		/// scaled by the transform.
		/// </summary>
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(transform.lossyScale, new Vector3(1f, 2f, 1f))); } }
	}

	/// <summary>Keeps velocity; forces change it; it does not move the object.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public float mass { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: velocity += force * (Time.fixedDeltaTime / mass); break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
	}

	public struct LayerMask
	{
		private static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public int value { get; set; }
		/// <summary>
		/// Only these six built-in names are known. Any other layer, including those a project
		/// names itself, gives an empty string.
		/// </summary>
		public static string LayerToName(int layer) { return layer >= 0 && layer < s_names.Length ? s_names[layer] : ""; }
	}

	/// <summary>No solving: each fixed step, pairs of enabled colliders (one with a Rigidbody) whose bounds start or stop overlapping get OnTriggerEnter/Exit or OnCollisionEnter/Exit.</summary>
	public static class Physics
	{
		private static readonly HashSet<long> s_ignored = new HashSet<long>();
		private static HashSet<KeyValuePair<Collider, Collider>> s_touching = new HashSet<KeyValuePair<Collider, Collider>>();

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return s_ignored.Contains(Key(layer1, layer2)); }
		private static long Key(int a, int b) { return a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a; }

		internal static void Simulate()
		{
			Collider[] all = Object.FindObjectsOfType(typeof(Collider)).Cast<Collider>().Where(c => c.enabled && !c.gameObject._ePlaceholder).ToArray();
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			Collider[] moving = all.Where(c => c.attachedRigidbody != null).ToArray();
			if (moving.Length > 0)
			{
				Dictionary<Collider, Bounds> bounds = all.ToDictionary(c => c, c => c.bounds);
				foreach (Collider a in moving)
					foreach (Collider b in all)
					{
						if (a == b || a.transform.root == b.transform.root || (b.attachedRigidbody != null && b.GetInstanceID() < a.GetInstanceID())) continue;
						if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer) || !bounds[a].Intersects(bounds[b])) continue;
						KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(a, b);
						now.Add(pair);
						if (!s_touching.Contains(pair)) Notify(a, b, "Enter");
					}
			}
			foreach (KeyValuePair<Collider, Collider> gone in s_touching.Where(p => !now.Contains(p)).ToArray())
				if (!Object.IsNull(gone.Key) && !Object.IsNull(gone.Value)) Notify(gone.Key, gone.Value, "Exit");
			s_touching = now;
		}

		private static void Notify(Collider a, Collider b, string phase)
		{
			bool trigger = a.isTrigger || b.isTrigger;
			if (trigger)
			{
				Messages.SendTo(a.gameObject, "OnTrigger" + phase, b);
				Messages.SendTo(b.gameObject, "OnTrigger" + phase, a);
			}
			else
			{
				Messages.SendTo(a.gameObject, "OnCollision" + phase, new Collision { collider = b });
				Messages.SendTo(b.gameObject, "OnCollision" + phase, new Collision { collider = a });
			}
		}

		internal static void Reset() { s_ignored.Clear(); s_touching.Clear(); }
	}
}
