/*
 * Builds role preview objects from a single prefab. Each static entry calls `EnsureLoad` before
 * reading `instance`.
 */
using UnityEngine;
using System;
using System.Collections;

public class RolePreviewFactory : UnityFactory<RolePreviewFactory>
{
    public RolePreview prefab;

    public static GameObject Create(string name, Transform parent, RolePreviewTransformCalculater calculater)
    {
    	EnsureLoad();
        return instance.DoCreate(name, parent, calculater);
    }

    GameObject DoCreate(string name, Transform parent, RolePreviewTransformCalculater calculater)
    {
    	RolePreview role = Utility.Instantiate(prefab, parent);
    	// The same name is passed for both name arguments.
    	role.Init(name, name, calculater);
    	return role.gameObject;
    }

    /// <summary>
    /// Coroutine that creates and destroys one preview copy, then yields a frame.
    /// </summary>
    public static IEnumerator Prewarm()
    {
    	EnsureLoad();
    	RolePreview r = Utility.Instantiate(instance.prefab);
    	UnityEngine.Object.Destroy(r.gameObject);
    	yield return null;
    }
}
