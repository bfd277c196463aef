// Stand-in for Unity's Physics, Rigidbody and contact reports (engine, not rebuilt): box raycasts, trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	// Moves only when told (position, MovePosition take effect at once); no forces are integrated.
	// Torque is recorded as the angular velocity it would add.
	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1f;
		[NonSerialized] Vector3 m_AngularVelocity;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public void MovePosition(Vector3 position) { transform.position = position; }
		public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }

		/// <summary>
		/// Unity turns torque into angular velocity through the body's inertia tensor, but this
		/// stub divides by mass instead, counting a mass of 0 or less as 1. For example, torque (0,
		/// 10, 0) with mass 2 and fixedDeltaTime 0.02 adds (0, 0.1, 0) as Force and (0, 5, 0) as
		/// Impulse. Any other mode adds the torque unchanged.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			float m = mass > 0f ? mass : 1f;
			switch (mode) {
			case ForceMode.Force: m_AngularVelocity += torque * (Time.fixedDeltaTime / m); break;
			case ForceMode.Acceleration: m_AngularVelocity += torque * Time.fixedDeltaTime; break;
			case ForceMode.Impulse: m_AngularVelocity += torque / m; break;
			default: m_AngularVelocity += torque; break;
			}
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		/// <summary>
		/// Unity returns the transform of the hit collider's rigidbody when there is one, and the
		/// collider's own transform otherwise. This stub always returns the collider's transform,
		/// so a hit on a child collider of a body reports the child.
		/// </summary>
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	// Each fixed step (Step): a trigger collider overlapping a mover (a character controller or a
	// collider with a rigidbody on it or a parent) sends OnTriggerEnter/Exit(other) to both objects;
	// Exit also goes out when a side is destroyed, disabled or deactivated. A non-kinematic
	// rigidbody's solid collider is pushed out of solid boxes it sinks into, and when it newly
	// touches another solid collider both get OnCollisionEnter(Collision). Nothing is checked
	// inside CharacterController.Move; its triggers show up at the next step.
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		const float ContactPad = 0.005f;

		struct Pair
		{
			public Collider a, b;
			public Pair(Collider a, Collider b) { this.a = a; this.b = b; }
		}

		sealed class PairComparer : IEqualityComparer<Pair>
		{
			public bool Equals(Pair x, Pair y) { return ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b); }
			public int GetHashCode(Pair p) { return RuntimeHelpers.GetHashCode(p.a) * 31 + RuntimeHelpers.GetHashCode(p.b); }
		}

		static List<Pair> triggers = new List<Pair>();
		static List<Pair> collisions = new List<Pair>();

		internal static List<Collider> LiveColliders()
		{
			var list = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
				if (c.enabled) list.Add(c);
			return list;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction.normalized, out hitInfo, maxDistance, layerMask);
		}

		// Nearest box the ray enters within maxDistance, triggers included; boxes holding the origin are skipped.
		static bool Cast(Vector3 origin, Vector3 dir, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			if (dir == Vector3.zero) return false;
			float best = maxDistance;
			bool found = false;
			foreach (Collider c in LiveColliders()) {
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Box b = c.GetBox();
				float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
				int enterAxis = -1;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++) {
					float o = origin[i], d = dir[i], lo = b.min[i], hi = b.max[i];
					if (Mathf.Abs(d) < 1e-9f) { miss = o < lo || o > hi; continue; }
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
					if (t1 > tEnter) { tEnter = t1; enterAxis = i; }
					if (t2 < tExit) tExit = t2;
					miss = tEnter > tExit;
				}
				if (miss || enterAxis < 0 || tEnter < 0f || tEnter > best) continue;
				if (found && tEnter == best) continue;
				best = tEnter;
				found = true;
				hitInfo = new RaycastHit {
					collider = c, distance = tEnter, point = origin + dir * tEnter,
					normal = Box.Along(enterAxis, dir[enterAxis] > 0f ? -1f : 1f),
				};
			}
			return found;
		}

		static bool IsMover(Collider c) { return c is CharacterController || c.attachedRigidbody != null; }

		static bool SameBody(Collider a, Collider b)
		{
			Rigidbody ra = a.attachedRigidbody;
			return ra != null && ReferenceEquals(ra, b.attachedRigidbody);
		}

		/// <summary>
		/// Unity also sends OnTriggerStay, OnCollisionStay and OnCollisionExit, but this step sends
		/// only OnTriggerEnter, OnTriggerExit and OnCollisionEnter. It also treats each collider as
		/// the min/max box from GetBox rather than its real shape.
		/// </summary>
		internal static void Step(float dt)
		{
			List<Collider> live = LiveColliders();
			ResolveBodies(live);

			var boxes = new Dictionary<Collider, Box>();
			foreach (Collider c in live) boxes[c] = c.GetBox();

			var cmp = new PairComparer();
			var nowTriggers = new List<Pair>();
			var nowCollisions = new List<Pair>();
			var seen = new HashSet<Pair>(cmp);
			foreach (Collider m in live) {
				if (!IsMover(m)) continue;
				Rigidbody rb = m.attachedRigidbody;
				bool bodySolid = rb != null && !rb.isKinematic && !m.isTrigger;
				foreach (Collider c in live) {
					if (ReferenceEquals(c, m) || SameBody(m, c)) continue;
					if (seen.Contains(new Pair(c, m))) continue;
					if (m.isTrigger || c.isTrigger) {
						if (boxes[m].Touches(boxes[c], 0f) && seen.Add(new Pair(m, c))) nowTriggers.Add(new Pair(m, c));
					} else if (bodySolid && !(c is CharacterController)) {
						if (boxes[m].Touches(boxes[c], ContactPad) && seen.Add(new Pair(m, c))) nowCollisions.Add(new Pair(m, c));
					}
				}
			}

			var exits = Missing(triggers, nowTriggers, cmp);
			var enters = Missing(nowTriggers, triggers, cmp);
			var hits = Missing(nowCollisions, collisions, cmp);
			triggers = nowTriggers;
			collisions = nowCollisions;

			foreach (Pair p in exits) { Send(p.a, "OnTriggerExit", p.b); Send(p.b, "OnTriggerExit", p.a); }
			foreach (Pair p in enters) {
				if (p.a == null || p.b == null) continue;
				Send(p.a, "OnTriggerEnter", p.b);
				Send(p.b, "OnTriggerEnter", p.a);
			}
			foreach (Pair p in hits) {
				if (p.a == null || p.b == null) continue;
				SendCollision(p.a, p.b, boxes[p.a], boxes[p.b]);
				SendCollision(p.b, p.a, boxes[p.b], boxes[p.a]);
			}
		}

		// A non-kinematic body sunk into a solid box is moved out along the shallowest axis.
		static void ResolveBodies(List<Collider> live)
		{
			foreach (Collider m in live) {
				Rigidbody rb = m.attachedRigidbody;
				if (m.isTrigger || rb == null || rb.isKinematic) continue;
				Box a = m.GetBox();
				foreach (Collider c in live) {
					if (ReferenceEquals(c, m) || c.isTrigger || SameBody(m, c) || c is CharacterController) continue;
					float depth, sign;
					int axis = a.Shallowest(c.GetBox(), out depth, out sign);
					if (depth <= 0f) continue;
					rb.transform.position = rb.transform.position + Box.Along(axis, sign * depth);
					a = m.GetBox();
				}
			}
		}

		static void SendCollision(Collider self, Collider other, Box a, Box b)
		{
			Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max);
			Vector3 ac = a.center, bc = b.center;
			float depth, sign;
			int axis = a.Shallowest(b, out depth, out sign);
			var contact = new ContactPoint {
				point = (lo + hi) * 0.5f, thisCollider = self, otherCollider = other,
				normal = Box.Along(axis, ac[axis] >= bc[axis] ? 1f : -1f),
			};
			var collision = new Collision { collider = other, contacts = new[] { contact } };
			Rigidbody rb = self.attachedRigidbody;
			GameObject target = rb != null ? rb.gameObject : self.gameObject;
			if (target != null) target.SendMessage("OnCollisionEnter", collision, SendMessageOptions.DontRequireReceiver);
		}

		static void Send(Collider target, string message, Collider other)
		{
			if (target == null) return;
			target.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
		}

		static List<Pair> Missing(List<Pair> from, List<Pair> other, PairComparer cmp)
		{
			var set = new HashSet<Pair>(other, cmp);
			var result = new List<Pair>();
			foreach (Pair p in from) if (!set.Contains(p)) result.Add(p);
			return result;
		}

		internal static void ResetAll()
		{
			triggers.Clear();
			collisions.Clear();
		}
	}
}
