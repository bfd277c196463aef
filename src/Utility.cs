/*
 * Static helpers for scene and screen work. The app path, one folder above the data path, is
 * resolved once in the static constructor. The dp helpers scale by Screen.dpi over 160. The
 * parented Instantiate overloads reparent the copy, then give it the prefab's local position,
 * rotation and scale.
 */
using System.IO;
using UnityEngine;

public static class Utility
{
	static string mAppPath;

	static Utility()
	{
		mAppPath = Path.GetFullPath(Path.Combine(Application.dataPath, ".."));
	}

	public static string appPath { get { return mAppPath; } }

	public static float DpToPx(float dp) {
		float dpi = Screen.dpi;
		if (dpi == 0)
			return dp;
		// Example: at 320 dpi, 10 dp becomes 10 × 2 = 20 px. When Screen.dpi reports 0, values
		// pass through unchanged.
		return dp * (dpi / 160);
	}

	public static Vector2 DpToPx(Vector2 p) {
		return new Vector2(DpToPx(p.x), DpToPx(p.y));
	}

	public static Rect DpToPx(Rect rect) {
		return new Rect(DpToPx(rect.x), DpToPx(rect.y), DpToPx(rect.width), DpToPx(rect.height));
	}

	public static Transform FindRecursive(Transform trans, string name) {
		// Depth-first search: each child is checked, then its whole subtree, before the next
		// sibling. The first match is returned, and trans itself is never compared.
		foreach (Transform t in trans) {
			if (t.name == name)
				return t;
			var res = FindRecursive(t, name);
			if (res != null)
				return res;
		}
		return null;
	}

	public static T FindComponentWithTag<T>(string name) where T : Component {
		// Returns null when no active object has the tag. Otherwise it returns the object's first
		// T component, or null if it has none.
		var tag = GameObject.FindWithTag(name);
		if (tag == null)
			return null;
		return tag.GetComponent<T>();
	}

	public static void CopyLocalTransform(Transform dst, Transform src) {
		dst.localPosition = src.localPosition;
		dst.localRotation = src.localRotation;
		dst.localScale = src.localScale;
	}

	public static T Instantiate<T>(T prefab, Transform parent) where T : Component {
		var obj = Instantiate<T>(prefab);
		if (parent == null)
			return obj;
		var from = prefab.transform;
		var dst = obj.transform;
		// Assigning parent keeps the world transform, so the local values are overwritten from the
		// prefab afterwards to match its authored placement.
		dst.parent = parent;
		CopyLocalTransform(dst, from);
		return obj;
	}

	public static GameObject Instantiate(GameObject prefab, Transform parent) {
		var obj = Instantiate<GameObject>(prefab);
		if (parent == null)
			return obj;
		var from = prefab.transform;
		var dst = obj.transform;
		dst.parent = parent;
		CopyLocalTransform(dst, from);
		return obj;
	}

	public static T Instantiate<T>(T prefab) where T : Object {
		// The result is cast with as, so a mismatched type yields null rather than an exception.
		return Object.Instantiate(prefab) as T;
	}
}
