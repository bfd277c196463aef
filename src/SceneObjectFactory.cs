/*
 * Creates scene objects by name. An exact name match in `sceneObjects` is tried first; if none is
 * found, `aliases` are searched ignoring case. `Create` returns null when neither source has the
 * name, so callers must check the result.
 */
using UnityEngine;
using System;

public class SceneObjectFactory : UnityFactory<SceneObjectFactory>
{
    [Serializable]
    public class Alias
    {
    	public string name;
    	public GameObject sceneObject;
    }

    public GameObject[] sceneObjects;
    public Alias[] aliases;

    public static GameObject Create(string name, Vector3 position, Quaternion rotation)
    {
    	EnsureLoad();
        return instance.DoCreate(name, position, rotation);
    }

    GameObject DoCreate(string name, Vector3 position, Quaternion rotation)
    {
    	// find preset scene object
    	int id = FindIDBy(name);
    	GameObject prefab;
    	if (id != -1) {
    		prefab = sceneObjects[id];
    	} else {
    		prefab = FindFromAliases(name);
    	}

    	// fail to find scene object, end up here
    	if (prefab == null) {
    		return null;
    	}

    	// found scene object, instantiate it
    	GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
    	// Gives the instance the prefab's name instead of the name Unity assigns on instantiation.
    	go.name = prefab.name;
    	return go;
    }

    /// <summary>
    /// Skips empty slots and returns the first index with an exact name match, or -1.
    /// </summary>
    int FindIDBy(string name)
    {
    	for (int i = 0; i < sceneObjects.Length; i++) {
    		if (sceneObjects[i] != null && sceneObjects[i].name == name) {
    			return i;
    		}
    	}
    	return -1;
    }

    GameObject FindFromAliases(string name)
    {
    	foreach (Alias alias in aliases) {
    		// Case-insensitive comparison. An alias whose `sceneObject` is unset also makes
    		// `Create` return null.
    		if (string.Compare(alias.name, name, true) == 0) {
    			return alias.sceneObject;
    		}
    	}
    	return null;
    }
}
