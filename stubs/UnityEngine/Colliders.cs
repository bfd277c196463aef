// Stand-in for Unity's colliders and character controller (engine, not rebuilt): axis-aligned boxes, rotation only moves box centres.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	// World-space axis-aligned box used by all physics queries.
	internal struct Box
	{
		public Vector3 min, max;
		public Box(Vector3 min, Vector3 max) { this.min = min; this.max = max; }
		public Vector3 center { get { return (min + max) * 0.5f; } }
		public Box Shift(Vector3 d) { return new Box(min + d, max + d); }
		public bool Touches(Box o, float pad)
		{
			return min.x <= o.max.x + pad && o.min.x <= max.x + pad && min.y <= o.max.y + pad && o.min.y <= max.y + pad
				&& min.z <= o.max.z + pad && o.min.z <= max.z + pad;
		}
		// Axis of least overlap with o (the first on a tie), its depth (0 or less when apart) and the
		// way out along it: +1 when o's far side is the nearer one.
		public int Shallowest(Box o, out float depth, out float sign)
		{
			int axis = 0;
			depth = float.MaxValue;
			sign = 0f;
			for (int i = 0; i < 3; i++) {
				float up = o.max[i] - min[i], down = max[i] - o.min[i], d = Mathf.Min(up, down);
				if (d < depth) { depth = d; axis = i; sign = up < down ? 1f : -1f; }
			}
			return axis;
		}
		public static Vector3 Along(int axis, float d) { return new Vector3(axis == 0 ? d : 0f, axis == 1 ? d : 0f, axis == 2 ? d : 0f); }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// Rigidbody on this object or the nearest parent that has one.
		public Rigidbody attachedRigidbody
		{
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					var rb = (Rigidbody)t.gameObject.GetComponent(typeof(Rigidbody));
					if (rb != null) return rb;
				}
				return null;
			}
		}

		internal virtual Box GetBox() { Vector3 p = transform.position; return new Box(p, p); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1f, 1f, 1f);

		// The eight transformed corners give the box: exact without rotation or with quarter turns.
		internal override Box GetBox()
		{
			Transform t = transform;
			Vector3 h = size * 0.5f;
			Vector3 first = t.TransformPoint(center - h);
			Box b = new Box(first, first);
			for (int i = 1; i < 8; i++) {
				Vector3 p = t.TransformPoint(center + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z));
				b.min = Vector3.Min(b.min, p);
				b.max = Vector3.Max(b.max, p);
			}
			return b;
		}
	}

	public class ControllerColliderHit
	{
		public CharacterController controller { get; internal set; }
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Vector3 moveDirection { get; internal set; }
		public float moveLength { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	// An upright capsule treated as its bounding box. Move sweeps one axis at a time (up first when
	// rising, then x, z, then down) and stops at contact; a grounded sideways move meeting a ledge
	// no higher than stepOffset climbs onto it and reports no side hit for it.
	public class CharacterController : Collider
	{
		const float Eps = 0.005f;

		public Vector3 center;
		public float height = 2f;
		public float radius = 0.5f;
		public float stepOffset = 0.3f;

		[NonSerialized] CollisionFlags flags;

		public CollisionFlags collisionFlags { get { return flags; } }
		public bool isGrounded { get { return (flags & CollisionFlags.Below) != 0; } }

		internal override Box GetBox()
		{
			Vector3 s = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
			float hh = Mathf.Max(height * Mathf.Abs(s.y) * 0.5f, r);
			Vector3 c = transform.TransformPoint(center), e = new Vector3(r, hh, r);
			return new Box(c - e, c + e);
		}

		struct Contact { public int index; public int axis; public float dir; }

		public CollisionFlags Move(Vector3 motion)
		{
			bool wasGrounded = isGrounded;
			flags = CollisionFlags.None;
			if (!enabled || !gameObject.activeInHierarchy) return flags;

			var solids = new List<Collider>();
			var boxes = new List<Box>();
			foreach (Collider c in Physics.LiveColliders())
				if (!c.isTrigger && !ReferenceEquals(c, this)) { solids.Add(c); boxes.Add(c.GetBox()); }

			Box me = GetBox();
			Vector3 moved = Vector3.zero;
			var contacts = new List<Contact>();
			var boxesAtContact = new List<Box>();
			var found = new List<int>();
			int[] order = motion.y > 0f ? new[] { 1, 0, 2 } : new[] { 0, 2, 1 };
			foreach (int axis in order) {
				float d = motion[axis];
				if (d == 0f) continue;
				float got = Sweep(me, axis, d, boxes, found);
				if (axis != 1 && found.Count > 0 && wasGrounded && stepOffset > 0f) {
					float top = float.MinValue;
					foreach (int k in found) top = Mathf.Max(top, boxes[k].max.y);
					float rise = top - me.min.y;
					if (rise > 0f && rise <= stepOffset + Eps) {
						var upHits = new List<int>();
						if (Mathf.Abs(got) >= Mathf.Abs(d) - Eps) found.Clear(); // only reached: stepped over next move, never hit
						else if (Sweep(me, 1, rise, boxes, upHits) >= rise - Eps * 0.1f) {
							var stepHits = new List<int>();
							Box raised = me.Shift(Box.Along(1, rise));
							float got2 = Sweep(raised, axis, d, boxes, stepHits);
							if (Mathf.Abs(got2) > Mathf.Abs(got) + Eps) {
								me = raised;
								moved += Box.Along(1, rise);
								got = got2;
								found = stepHits;
							}
						}
					}
				}
				me = me.Shift(Box.Along(axis, got));
				moved += Box.Along(axis, got);
				foreach (int k in found) {
					contacts.Add(new Contact { index = k, axis = axis, dir = Mathf.Sign(d) });
					boxesAtContact.Add(me);
					flags |= axis != 1 ? CollisionFlags.Sides : d < 0f ? CollisionFlags.Below : CollisionFlags.Above;
				}
			}

			transform.position = transform.position + moved;

			Vector3 direction = motion.normalized;
			for (int i = 0; i < contacts.Count; i++) {
				if (this == null || !gameObject.activeInHierarchy) break;
				Contact c = contacts[i];
				Box b = boxes[c.index], m = boxesAtContact[i];
				Vector3 mc = m.center;
				float face = c.dir > 0f ? b.min[c.axis] : b.max[c.axis];
				float px = c.axis == 0 ? face : Mathf.Clamp(mc.x, Mathf.Max(m.min.x, b.min.x), Mathf.Min(m.max.x, b.max.x));
				float py = c.axis == 1 ? face : Mathf.Clamp(mc.y, Mathf.Max(m.min.y, b.min.y), Mathf.Min(m.max.y, b.max.y));
				float pz = c.axis == 2 ? face : Mathf.Clamp(mc.z, Mathf.Max(m.min.z, b.min.z), Mathf.Min(m.max.z, b.max.z));
				var hit = new ControllerColliderHit {
					controller = this, collider = solids[c.index], point = new Vector3(px, py, pz),
					normal = Box.Along(c.axis, -c.dir), moveDirection = direction,
					moveLength = Mathf.Abs(moved[c.axis]),
				};
				gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
			}
			return flags;
		}

		// How far `me` can go along one axis (signed, up to d); `hits` gets the boxes met at that distance.
		// Boxes must overlap `me` by more than Eps across the other two axes, so resting on a floor or
		// brushing a wall does not block; boxes already passed or penetrated are ignored.
		static float Sweep(Box me, int axis, float d, List<Box> boxes, List<int> hits)
		{
			hits.Clear();
			int a1 = (axis + 1) % 3, a2 = (axis + 2) % 3;
			float allowed = Mathf.Abs(d);
			for (int k = 0; k < boxes.Count; k++) {
				Box b = boxes[k];
				if (!Overlap(me, b, a1) || !Overlap(me, b, a2)) continue;
				float gap = d > 0f ? b.min[axis] - me.max[axis] : me.min[axis] - b.max[axis];
				if (gap < -Eps) continue;
				gap = Mathf.Max(gap, 0f);
				if (gap > allowed + Eps) continue;
				if (gap < allowed - Eps) hits.Clear();
				allowed = Mathf.Min(allowed, gap);
				hits.Add(k);
			}
			return hits.Count > 0 ? Mathf.Sign(d) * allowed : d;
		}

		static bool Overlap(Box a, Box b, int axis)
		{
			return a.max[axis] - b.min[axis] > Eps && b.max[axis] - a.min[axis] > Eps;
		}
	}
}
