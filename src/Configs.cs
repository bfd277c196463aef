/*
 * Lazily loads one T from Resources on the first Instance read and keeps it across scene loads.
 * The path comes from SetResPath, or else the type name. If no asset loads, a new GameObject with
 * an added T is used instead.
 */
using UnityEngine;

/// <summary>
/// Resources 下配置文件的读取、缓存。
/// </summary>
public abstract class Configs<T> : MonoBehaviour where T : MonoBehaviour
{
	static string resPath;
	static T instance;

	protected Configs() {}

	public static T Instance { get {
		if (instance == null)
			Load();
		return instance;
	} }

	/// <summary>
	/// Takes effect only while no instance is loaded, because Instance reads the path only when
	/// instance is null.
	/// </summary>
	public static void SetResPath(string path) {
		resPath = path;
	}

	static string GetResPath() {
		if (string.IsNullOrEmpty(resPath))
			return GetName();

		return resPath;
	}

	static void Load() {
		instance = Resources.Load(GetResPath(), typeof(T)) as T;
		if (instance == null)
			LoadEmptyConfigs();
		DontDestroyOnLoad(instance);
	}

	static void LoadEmptyConfigs() {
		var go = new GameObject(GetName());
		instance = go.AddComponent<T>();
	}

	static string GetName() {
		return typeof(T).Name;
	}
}
