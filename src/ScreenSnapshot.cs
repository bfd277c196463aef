/*
 * On a key press, renders a set of cameras into one offscreen texture and writes it as a PNG in
 * the folder above the data path. The set is the cams array; if that is empty, cam or the main
 * camera; if still empty, every scene camera not already drawing to a texture. Cameras render in
 * ascending depth, so later ones draw over earlier ones. A width or height of zero means the
 * current screen size.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScreenSnapshot : MonoBehaviour
{
	public Camera cam;				// Snapshot from.
	public Camera[] cams;				// Snapshot from.
	public int width;				// Snapshot width in pixels.
	public int height;				// Snapshot height in pixels.
	public string filename = "SavedScreen";
	public KeyCode key = KeyCode.F12;

	void Update() {
		if (Input.GetKeyDown(key)) {
			StartCoroutine(TakeSnapshot());
		}
	}

	IEnumerator TakeSnapshot()
	{
		int w = (width == 0) ? Screen.width : width;
		int h = (height == 0) ? Screen.height : height;
		cam = (cam == null) ? Camera.main : cam;
		// These lines write back into cam and cams, so the set chosen for the first snapshot is
		// reused by later ones.
		if (cams.Length == 0 && cam != null) {
			cams = new Camera[1];
			cams[0] = cam;
		}
		if (cams.Length == 0) {
			cams = FindAllActiveCameras();
		}
		if (cams.Length == 0) {
			Debug.LogError("Can not find camera!");
		}

		if (cams.Length > 0) {
			List<Camera> cameras = new List<Camera>(cams);
			cameras.Sort(CompareCameras);

			// Rendering and reading pixels are deferred until the end of the frame.
			yield return new WaitForEndOfFrame();
			RenderTexture rt = new RenderTexture(w, h, 16, RenderTextureFormat.ARGB32);
			RenderTexture currentRT = RenderTexture.active;
			// Making rt active lets ReadPixels below read from it; the previous active texture is
			// restored afterwards.
			RenderTexture.active = rt;

			foreach (var c in cameras) {
				c.targetTexture = rt;
				c.Render();
				// Reset so the camera draws to the screen again.
				c.targetTexture = null;
			}

			Texture2D tex = new Texture2D(w, h, TextureFormat.RGB24, false);
			tex.ReadPixels(new Rect(0, 0, w, h), 0, 0);
			tex.Apply();

			RenderTexture.active = currentRT;
			Destroy(rt);

			byte[] bytes = tex.EncodeToPNG();
			Destroy(tex);

			// The file name is fixed, so each snapshot overwrites the previous file.
			System.IO.File.WriteAllBytes(Application.dataPath + "/../" + filename + ".png", bytes);
		}
		yield return null;
	}

	private static Camera[] FindAllActiveCameras() {
		// find all game camera.
		var objs = FindObjectsOfType(typeof(Camera)) as Camera[];

		var cameras = new List<Camera>();
		foreach (var c in objs) {
			if (c != null && c.targetTexture == null) {
				cameras.Add(c);
			}
		}

		return cameras.ToArray();
	}

	static int CompareCameras(Camera x, Camera y) {
		return x.depth.CompareTo(y.depth);
	}
}
