/*
 * Perspective UI camera that keeps its aspect at width/height, with each zero dimension replaced
 * by the screen's. It updates anchors when that aspect changes.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("Pixel2D/Perspective Camera")]
public class UIPerspectiveCamera : UICamera {

	public int width;
	public int height;

	void Awake()
	{
		cam.orthographic = false;
		changed = true;
	}

	void Update()
	{
		if(changed) {
			changed = false;
			if(CheckCamera()) {
				UpdateAnchors();
			}
		}
	}

	protected bool CheckCamera()
	{
		bool dirty = false;
		float w, h;
		// Each side falls back on its own: width 0 and height 480 give Screen.width / 480.
		w = width == 0 ? Screen.width : width;
		h = height == 0 ? Screen.height : height;
		float aspect = w / h;
		if(!Mathf.Approximately(cam.aspect, aspect)) {
			cam.aspect = aspect;
			dirty = true;
		}
		return dirty;
	}
}
