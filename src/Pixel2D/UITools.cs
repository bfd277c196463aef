using UnityEngine;

namespace Pixel2D {
	public static class UITools {
		/// <summary>
		/// Destroys at the end of the frame while playing, at once in the editor. A GameObject is
		/// taken off its parent first so it no longer shows among the children.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if(obj == null) {
				return;
			}
			if(Application.isPlaying) {
				GameObject go = obj as GameObject;
				if(go != null) {
					go.transform.parent = null;
				}
				Object.Destroy(obj);
			}
			else {
				Object.DestroyImmediate(obj);
			}
		}

		/// <summary>
		/// Texture coordinates (y up) to pixels counted from the top-left corner. For a 256 by 128
		/// texture, (0.25, 0.5, 0.5, 0.5) gives (64, 0, 128, 64).
		/// </summary>
		public static Rect ConvertToPixels(Rect rect, int width, int height, bool round)
		{
			float xMin = rect.xMin * width;
			float xMax = rect.xMax * width;
			float yMin = (1f - rect.yMax) * height;
			float yMax = (1f - rect.yMin) * height;
			if(round) {
				xMin = Mathf.Round(xMin);
				xMax = Mathf.Round(xMax);
				yMin = Mathf.Round(yMin);
				yMax = Mathf.Round(yMax);
			}
			return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
		}

		/// <summary>
		/// The reverse of ConvertToPixels; a texture without size gives the rectangle unchanged.
		/// </summary>
		public static Rect ConvertToTexCoords(Rect rect, int width, int height)
		{
			if(width == 0 || height == 0) {
				return rect;
			}
			float xMin = rect.xMin / width;
			float xMax = rect.xMax / width;
			float yMin = 1f - rect.yMax / height;
			float yMax = 1f - rect.yMin / height;
			return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
		}

		/// <summary>
		/// The object's path from its root, e.g. "UI/Panel/Bar", for messages.
		/// </summary>
		public static string GetHierarchy(GameObject obj)
		{
			string path = obj.name;
			for(Transform t = obj.transform.parent; t != null; t = t.parent) {
				path = t.name + "/" + path;
			}
			return path;
		}
	}
}
