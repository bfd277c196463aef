/*
 * Instantiates scene prefabs by index from a configured array. Each static entry calls
 * `EnsureLoad` before reading `instance`.
 */
using UnityEngine;
using System;
using System.Collections;

public class SceneFactory : UnityFactory<SceneFactory>
{
    public GameObject[] scenes;

    public static int Length
    {
    	get {
		   	EnsureLoad();
	    	return instance.scenes.Length;
    	}
    }

    /// <summary>
    /// Creates and destroys each scene in turn, waiting `interval` seconds after each: 4 scenes at
    /// 0.5 s take about 2 s.
    /// </summary>
    public static IEnumerator Prewarm(float interval)
    {
    	EnsureLoad();
    	for (int i = 0; i < instance.scenes.Length; i++) {
	    	GameObject go = Create(i, Vector3.zero, Quaternion.identity);
    		UnityEngine.Object.Destroy(go);
    		yield return new WaitForSeconds(interval);
    	}
    }

    public static GameObject Create(int idx, Vector3 position, Quaternion rotation)
    {
    	EnsureLoad();
    	// An index outside the array throws.
    	GameObject prefab = instance.scenes[idx];
        return (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
    }
}
