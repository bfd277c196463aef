// Stand-in for Unity's Object (engine, not rebuilt): identity, destroyed state, lookup, destroy and instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }

	public class Object
	{
		static int nextId;

		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal bool isAsset;
		[NonSerialized] int instanceId;
		[NonSerialized] string objName = "";
		[NonSerialized] HideFlags flags;

		public Object()
		{
			// IDs count up from 1 here, while Unity gives objects made at run time negative IDs.
			instanceId = ++nextId;
			isAsset = Resources.loadingAssets;
			Engine.objects.Add(this);
		}

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return objName; }
		internal virtual void SetName(string value) { objName = value ?? ""; }

		public HideFlags hideFlags { get { return flags; } set { flags = value; } }
		public int GetInstanceID() { return instanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return instanceId; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		// Unity keeps a destroyed object usable until the end of the frame; the engine queues it.
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.QueueDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).gameObject;
			// This marks the root even when the target is a child; Unity accepts only roots and
			// warns otherwise.
			if ((object)go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }

		// Live scene objects only: no assets, components and GameObjects only when active in the hierarchy
		// (Behaviours are included when disabled, like Unity).
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (var o in Engine.objects) {
				if (o.destroyed || o.isAsset || !type.IsInstanceOfType(o)) continue;
				if (o is GameObject && !((GameObject)o).activeInHierarchy) continue;
				if (o is Component && !((Component)o).gameObject.activeInHierarchy) continue;
				list.Add(o);
			}
			return Engine.ToTypedArray(list, type);
		}
		public static Object FindObjectOfType(Type type)
		{
			var all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		internal Object ShallowCopy()
		{
			var copy = (Object)MemberwiseClone();
			copy.instanceId = ++nextId;
			copy.isAsset = false;
			copy.destroyed = false;
			Engine.objects.Add(copy);
			return copy;
		}
	}
}
