// Stand-in for Unity's Transform (engine, not rebuilt): hierarchy and poses only.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		[System.NonSerialized] internal Transform parentTransform;
		[System.NonSerialized] internal readonly List<Transform> children = new List<Transform>();
		[System.NonSerialized] Vector3 lPos = Vector3.zero;
		[System.NonSerialized] Quaternion lRot = Quaternion.identity;
		[System.NonSerialized] Vector3 lScale = Vector3.one;

		public Vector3 localPosition { get { return lPos; } set { lPos = value; } }
		public Quaternion localRotation { get { return lRot; } set { lRot = value; } }
		public Vector3 localScale { get { return lScale; } set { lScale = value; } }
		public Vector3 localEulerAngles { get { return lRot.eulerAngles; } set { lRot = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return (object)parentTransform == null ? lPos : parentTransform.TransformPoint(lPos); }
			set { lPos = (object)parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return (object)parentTransform == null ? lRot : parentTransform.rotation * lRot; }
			set { lRot = (object)parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return (object)parentTransform == null ? lScale : Mul(parentTransform.lossyScale, lScale); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		static float Inv(float f) { return f == 0f ? 0f : 1f / f; }
		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(a.x * Inv(b.x), a.y * Inv(b.y), a.z * Inv(b.z)); }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = lPos + lRot * Mul(lScale, p);
			return (object)parentTransform == null ? v : parentTransform.TransformPoint(v);
		}
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if ((object)parentTransform != null) p = parentTransform.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(lRot) * (p - lPos), lScale);
		}
		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 InverseTransformDirection(float x, float y, float z) { return InverseTransformDirection(new Vector3(x, y, z)); }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				var m = Matrix4x4.TRS(lPos, lRot, lScale);
				return (object)parentTransform == null ? m : parentTransform.localToWorldMatrix * m;
			}
		}
		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				var m = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Div(Vector3.one, lScale))
					* Matrix4x4.TRS(Vector3.zero, Quaternion.Inverse(lRot), Vector3.one)
					* Matrix4x4.TRS(-lPos, Quaternion.identity, Vector3.one);
				return (object)parentTransform == null ? m : m * parentTransform.worldToLocalMatrix;
			}
		}

		public void Rotate(Vector3 eulerAngles, Space relativeTo = Space.Self)
		{
			var q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) lRot = lRot * q;
			else rotation = q * rotation;
		}
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }

		// Setting the parent keeps the world pose, as Unity 4 does.
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if ((object)value != null && value.destroyed) value = null;
				if ((object)value == (object)parentTransform) return;
				if ((object)value != null && value.IsChildOf(this)) return;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				bool wasActive = gameObject.activeInHierarchy;
				SetParentRaw(value);
				position = p;
				rotation = r;
				lScale = (object)value == null ? s : Div(s, value.lossyScale);
				if (wasActive != gameObject.activeInHierarchy) Engine.Refresh(gameObject);
			}
		}
		internal void SetParentRaw(Transform value)
		{
			if ((object)parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = value;
			if ((object)value != null) value.children.Add(this);
		}

		public Transform root
		{
			get
			{
				var t = this;
				while ((object)t.parentTransform != null) t = t.parentTransform;
				return t;
			}
		}
		public int childCount { get { return children.Count; } }
		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
		/// throws a UnityException.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }
		public bool IsChildOf(Transform parent)
		{
			for (var t = this; (object)t != null; t = t.parentTransform)
				if ((object)t == (object)parent) return true;
			return false;
		}

		// Path of child names separated by '/', searched among direct children at each step.
		public Transform Find(string name)
		{
			Transform cur = this;
			foreach (var part in name.Split('/')) {
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (var c in cur.children)
					if (!c.destroyed && c.name == part) { next = c; break; }
				if ((object)next == null) return null;
				cur = next;
			}
			return cur;
		}

		/// <summary>
		/// Iterates a copy of the child list, so reparenting children inside a foreach neither
		/// skips nor repeats any. Unity's enumerator instead reads children by index from the live
		/// transform.
		/// </summary>
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
