// Stand-in for Unity's Component, Behaviour and MonoBehaviour (engine, not rebuilt): attachment, lookup shortcuts, enable state, coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		[NonSerialized] internal bool awoken, ending;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		internal override string GetName() { return (object)go != null ? go.name : base.GetName(); }
		internal override void SetName(string value) { if ((object)go != null) go.name = value; else base.SetName(value); }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		/// <summary>
		/// Unity reports an error when the tag is not defined in the tag manager, but this stub
		/// only compares strings, so an undefined tag just gives false.
		/// </summary>
		public bool CompareTag(string tag) { return go.tag == tag; }

		// Lifecycle hooks for engine components: awake once the object is first active in a scene; destroy when removed.
		internal virtual void OnEngineAwake() { }
		internal virtual void OnEngineDestroy() { }

		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public Component[] GetComponents(Type type) { return go.GetComponents(type); }
		public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return go.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return go.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, null, options); }

		public Collider collider { get { return go.collider; } }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Renderer renderer { get { return go.renderer; } }
		public Camera camera { get { return go.camera; } }
		public Animation animation { get { return go.animation; } }
		public AudioSource audio { get { return go.audio; } }
	}

	public class Behaviour : Component
	{
		[NonSerialized] internal bool enabledFlag = true;
		// True between OnEnable and OnDisable: awake, enabled and active in the hierarchy.
		[NonSerialized] internal bool live;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if ((object)go != null) Engine.RefreshComponent(this);
			}
		}
	}

	/// <summary>
	/// Unity's MonoBehaviour also has Invoke, InvokeRepeating, CancelInvoke and print, which this
	/// stub leaves out.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool started;
		[NonSerialized] internal Messages.Info msgs;

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Messages.Find(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var routine = (IEnumerator)Messages.Invoke(this, m, value, true);
			return routine == null ? null : Coroutines.Start(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName, null); }
		public void StopAllCoroutines() { Coroutines.Stop(this, null, null); }
	}
}
