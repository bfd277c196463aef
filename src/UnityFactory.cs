/*
 * Base class for MonoBehaviour factories registered in FactoryManager under the subclass's type
 * name. Init and Release are implemented explicitly and forward to the overridable OnInit and
 * OnRelease. EnsureLoad stores the manager's factory for that name in a static field of the
 * subclass.
 */
using UnityEngine;

public abstract class UnityFactory<T> : MonoBehaviour, FactoryManager.Factory where T : UnityFactory<T>
{
	void FactoryManager.Factory.Init() {
		OnInit();
	}

	void FactoryManager.Factory.Release() {
		OnRelease();
	}

	/// <summary>
	/// Registers a prefab path; if the path changes, any current factory is released.
	/// </summary>
	public static void SetResPath(string path) {
		FactoryManager.Instance.RegisterFactory(typeof(T).Name, path);
	}

	protected static T instance;

	protected UnityFactory() {}

	protected static void EnsureLoad() {
		instance = FactoryManager.Get<T>();	
	}

	protected virtual void OnInit() {}
	protected virtual void OnRelease() {}
}
