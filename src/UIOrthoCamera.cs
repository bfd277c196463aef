/*
 * Orthographic UI camera that fits its orthographic size and aspect to a reference resolution. The
 * reference is width × height, or the screen when either is zero. It also converts points between
 * that UI space and screen pixels.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("Pixel2D/Orthographic Camera")]
[ExecuteInEditMode]
public class UIOrthoCamera : UICamera {

	public int width;
	public int height;

	Transform mTrans;

	void Awake()
	{
		mTrans = transform;
		cam.orthographic = true;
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

	public override Vector2 UIToScreenPoint(Vector2 pt)
	{
		if(width == 0 || height == 0) {
			return pt;
		}
		// For example, width 320 on a 640-pixel-wide screen maps UI x 100 to screen x 200.
		return new Vector2(pt.x / width * Screen.width, pt.y / height * Screen.height);
	}

	public override Vector2 ScreenToUIPoint(Vector2 pt)
	{
		if(width == 0 || height == 0) {
			return pt;
		}
		return new Vector2(pt.x / Screen.width * width, pt.y / Screen.height * height);
	}

	protected bool CheckCamera()
	{
		bool dirty = false;
		Vector2 rs;
		if(width == 0 || height == 0) {
			rs = new Vector2(Screen.width, Screen.height);
		}
		else {
			rs = new Vector2(width, height);
		}
		float yMin = cam.rect.yMin * rs.y;
		float yMax = cam.rect.yMax * rs.y;
		// Half the viewport height in reference pixels, times the scale. Height 640 with a full
		// rect and scale 1 gives size 320, so one unit is one reference pixel.
		float s = (yMax - yMin) * 0.5f * mTrans.lossyScale.y;
		if(!Mathf.Approximately(cam.orthographicSize, s)) {
			cam.orthographicSize = s;
			dirty = true;
		}
		float aspect = rs.x / rs.y;
		if(!Mathf.Approximately(cam.aspect, aspect)) {
			cam.aspect = aspect;
			dirty = true;
		}
		return dirty;
	}
}
