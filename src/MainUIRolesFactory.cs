/*
 * Returns the texture in the factory asset whose name matches exactly, or null.
 */
using UnityEngine;

public class MainUIRolesFactory : UnityFactory<MainUIRolesFactory> {
	public Texture[] textures;

	public static Texture Find (string name) {
		EnsureLoad ();

		foreach (Texture t in instance.textures) {
			if (name == t.name) {
				return t;
			}
		}

		return null;
	}
}
