using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Creates roles from the configured role prefabs, found by Role.roleName.
/// </summary>
public class RoleFactory : UnityFactory<RoleFactory>
{
	public Role[] roles;

	/// <summary>
	/// Throws for a name no prefab carries.
	/// </summary>
	public static Role Create(string name, Vector3 position, Quaternion rotation)
	{
		EnsureLoad();
		Role prefab = instance.Find(name);
		if (prefab == null) {
			throw new ArgumentException(string.Format("Unknown role: {0}!", name));
		}

		Role role = (Role)UnityEngine.Object.Instantiate(prefab, position, rotation);
		role.name = prefab.name;
		return role;
	}

	Role Find(string name)
	{
		foreach (Role r in roles) {
			if (r != null && r.roleName == name) {
				return r;
			}
		}
		return null;
	}

	/// <summary>
	/// Instantiates and destroys each role in turn, waiting interval seconds between them to
	/// spread the load over frames.
	/// </summary>
	public static IEnumerator Prewarm(float interval)
	{
		EnsureLoad();
		for (int i = 0; i < instance.roles.Length; i++) {
			Role role = Create(instance.roles[i].roleName, Vector3.zero, Quaternion.identity);
			UnityEngine.Object.Destroy(role.gameObject);
			yield return new WaitForSeconds(interval);
		}
	}
}
