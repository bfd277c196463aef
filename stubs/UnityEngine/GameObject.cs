// Stand-in for Unity's GameObject (engine, not rebuilt): components, activity, tag, layer, messages and lookup.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad, dying;
		bool activeFlag = true;
		Transform trans;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			trans = (Transform)AttachRaw(typeof(Transform));
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform { get { return trans; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is kept as the layer here. Unity accepts only 0 to 31 and logs an error for
		/// other values.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is kept as the tag here, and CompareTag just compares strings. Unity reports
		/// an error for a tag that is not defined in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool CompareTag(string tag) { return this.tag == tag; }

		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy
		{
			get
			{
				return !isAsset && ActiveChain;
			}
		}
		// Active self and all parents (also for prefab assets, whose children searches use it).
		bool ActiveChain
		{
			get
			{
				for (var t = trans; (object)t != null; t = t.parentTransform)
					if (!t.gameObject.activeFlag) return false;
				return true;
			}
		}
		public void SetActive(bool value)
		{
			if (activeFlag == value) return;
			activeFlag = value;
			Engine.Refresh(this);
		}
		internal void SetActiveRaw(bool value) { activeFlag = value; }

		// Creates and attaches a component without any lifecycle call (the engine refreshes afterwards).
		internal Component AttachRaw(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			c.isAsset = isAsset;
			components.Add(c);
			return c;
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			var c = AttachRaw(type);
			Engine.Refresh(this);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (var c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (var c in components)
				if (!c.destroyed && c.GetType().Name == type) return c;
			return null;
		}
		public Component[] GetComponents(Type type)
		{
			var list = new List<Object>();
			foreach (var c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			return (Component[])Engine.ToTypedArray(list, type);
		}
		public T[] GetComponents<T>() where T : Component { return (T[])GetComponents(typeof(T)); }

		public Component GetComponentInChildren(Type type)
		{
			if (!ActiveChain) return null;
			var c = GetComponent(type);
			if (c != null) return c;
			foreach (var child in trans.children) {
				c = child.gameObject.GetComponentInChildren(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Object>();
			CollectInChildren(type, includeInactive, list);
			return (Component[])Engine.ToTypedArray(list, type);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return (T[])GetComponentsInChildren(typeof(T), includeInactive); }
		void CollectInChildren(Type type, bool includeInactive, List<Object> list)
		{
			if (!includeInactive && !ActiveChain) return;
			foreach (var c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			foreach (var child in trans.children) child.gameObject.CollectInChildren(type, includeInactive, list);
		}

		// Calls the named method on every MonoBehaviour of this object, private ones and disabled ones too.
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (var c in components.ToArray()) {
				var mb = c as MonoBehaviour;
				if ((object)mb == null || mb.destroyed) continue;
				if (Messages.Send(mb, methodName, value)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws for it.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			foreach (var o in Engine.objects) {
				var go = o as GameObject;
				if ((object)go != null && !go.destroyed && !go.isAsset && go.tag == tag && go.activeInHierarchy) return go;
			}
			return null;
		}

		// A plain name finds an active object anywhere; a path "A/B" starts at a root named A.
		public static GameObject Find(string name)
		{
			string first = name.TrimStart('/'), rest = null;
			int slash = first.IndexOf('/');
			if (slash >= 0) { rest = first.Substring(slash + 1); first = first.Substring(0, slash); }
			foreach (var o in Engine.objects) {
				var go = o as GameObject;
				if ((object)go == null || go.destroyed || go.isAsset || !go.activeInHierarchy || go.name != first) continue;
				if (rest == null) return go;
				if ((object)go.trans.parentTransform != null) continue;
				var t = go.trans.Find(rest);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		/// <summary>
		/// Every primitive here gets the same eight-corner box mesh, sized per shape, and a
		/// BoxCollider. Unity builds each real shape and gives Sphere a SphereCollider, Capsule and
		/// Cylinder a CapsuleCollider, and Plane and Quad a MeshCollider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			var mesh = new Mesh();
			mesh.name = type.ToString();
			Vector3 size = type == PrimitiveType.Plane ? new Vector3(10f, 0f, 10f)
				: type == PrimitiveType.Quad ? new Vector3(1f, 1f, 0f)
				: type == PrimitiveType.Capsule ? new Vector3(1f, 2f, 1f) : Vector3.one;
			Vector3 h = size * 0.5f;
			mesh.vertices = new Vector3[] {
				new Vector3(-h.x, -h.y, -h.z), new Vector3(h.x, -h.y, -h.z), new Vector3(h.x, h.y, -h.z), new Vector3(-h.x, h.y, -h.z),
				new Vector3(-h.x, -h.y, h.z), new Vector3(h.x, -h.y, h.z), new Vector3(h.x, h.y, h.z), new Vector3(-h.x, h.y, h.z) };
			mesh.triangles = new int[] { 0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4, 3, 7, 6, 3, 6, 2, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5 };
			go.AddComponent<MeshFilter>().sharedMesh = mesh;
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse"));
			go.AddComponent<BoxCollider>().size = size;
			return go;
		}
	}
}
