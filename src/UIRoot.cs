/*
 * Scene-wide singleton that drives UI components and widgets each frame and holds lookup tables
 * for named data and collider listeners. Update runs their update hooks. LateUpdate runs the late
 * hooks and then refreshes changed objects, components before widgets in each pass.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("")]
public class UIRoot : MonoBehaviour {

	static UIRoot mInstance;

	Dictionary<string, object> mDatas = new Dictionary<string, object>();
	Dictionary<Collider, UIEventListener> mListeners = new Dictionary<Collider, UIEventListener>();
	List<UIComponent>	mComponents = new List<UIComponent>();
	List<UIWidget>		mWidgets = new List<UIWidget>();

	public static UIRoot Instance {
		get {
			if(mInstance == null) {
				// The created object is hidden and not saved. mInstance is assigned by the new
				// component's OnEnable, which runs during AddComponent.
				mInstance = FindObjectOfType(typeof(UIRoot)) as UIRoot;
				if(mInstance == null) {
					GameObject go = new GameObject("UIRoot");
					go.hideFlags = HideFlags.HideAndDontSave;
					go.AddComponent<UIRoot>();
				}
			}
			return mInstance;
		}
	}

	public void Register(UIComponent c)
	{
		mComponents.Add(c);
	}

	public void Unregister(UIComponent c)
	{
		mComponents.Remove(c);
	}

	public void Register(UIWidget w)
	{
		mWidgets.Add(w);
	}

	public void Unregister(UIWidget w)
	{
		mWidgets.Remove(w);
	}

	/// <summary>
	/// Dictionary.Add throws if the collider is already registered; removal goes by collider alone.
	/// </summary>
	public void RegisterListener(Collider collider, UIEventListener listener)
	{
		mListeners.Add(collider, listener);
	}

	public void UnregisterListener(Collider collider, UIEventListener listener)
	{
		mListeners.Remove(collider);
	}

	public UIEventListener FindListener(Collider collider)
	{
		UIEventListener listener;
		if(mListeners.TryGetValue(collider, out listener)) {
			return listener;
		}
		return null;
	}

	/// <summary>
	/// Duplicate names throw, and GetData returns null for unknown names.
	/// </summary>
	public void RegisterData(string name, object data)
	{
		mDatas.Add(name, data);
	}

	public void UnregisterData(string name)
	{
		mDatas.Remove(name);
	}

	public object GetData(string name)
	{
		object r;
		if(mDatas.TryGetValue(name, out r)) {
			return r;
		}
		return null;
	}

	/// <summary>
	/// The first enabled root becomes the instance and survives scene loads; any later one destroys
	/// its own GameObject.
	/// </summary>
	void OnEnable()
	{
		if(mInstance == null) {
			mInstance = this;
		}
		if(mInstance == this) {
			DontDestroyOnLoad(gameObject);
		}
		if(mInstance != this) {
			Pixel2D.UITools.Destroy(gameObject);
		}
	}

	void Update()
	{
		// The ToArray copies let hooks register or unregister objects while the loop runs.
		foreach(UIComponent c in mComponents.ToArray()) {
			if(!c.actived) {
				continue;
			}
			if(c.hasUpdate) {
				c.UIUpdate();
			}
		}
		foreach(UIWidget c in mWidgets.ToArray()) {
			if(!c.actived) {
				continue;
			}
			if(c.hasUpdate) {
				c.UIUpdate();
			}
		}
	}

	void LateUpdate()
	{
		foreach(UIComponent c in mComponents) {
			if(!c.actived) {
				continue;
			}
			if(c.hasLateUpdate) {
				c.UILateUpdate();
			}
		}
		foreach(UIWidget c in mWidgets) {
			if(!c.actived) {
				continue;
			}
			if(c.hasLateUpdate) {
				c.UILateUpdate();
			}
		}

		// Refreshing only after all late hooks have run means changes made in any hook are applied
		// in the same frame.
		foreach(UIComponent c in mComponents) {
			if(!c.actived) {
				continue;
			}
			if(c.changed) {
				c.UIRefreshChanges();
			}
		}
		foreach(UIWidget c in mWidgets) {
			if(!c.actived) {
				continue;
			}
			if(c.changed) {
				c.UIRefreshChanges();
			}
		}
	}
}
