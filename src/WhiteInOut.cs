/*
 * Fades a white cover in front of this object's camera, or in front of a fixed-size plane if there
 * is no camera. WhiteOut raises alpha from 0 to 1 and WhiteIn lowers it from 1 to 0, over time
 * seconds. Each builds a fresh cube sized to the view, drives its material's _TintColor every
 * frame, runs the optional action, waits one more frame and destroys the cube. Starting either
 * fade stops all running coroutines first, so a new fade replaces one in progress; disabling the
 * component clears isPlaying and removes the cover.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WhiteInOut : MonoBehaviour {
	public float	time = 4.0f;
	private	bool 	isPlaying_ = false;
	public	bool 	isPlaying { get { return isPlaying_; } private set { isPlaying_ = value; } }
	
	public	bool 	ignoreTimeScale;
	public	Material		coverMaterial;
	private	GameObject	planeObject;
	
	void OnDisable() {
		isPlaying = false;
		DestroyCoverPlane();
	}
	
	/// <summary>
	/// Any earlier plane is destroyed first, so at most one cover exists at a time.
	/// </summary>
	GameObject CreateCoverPlane() {
		DestroyCoverPlane();
		planeObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
		planeObject.renderer.sharedMaterial = coverMaterial;
		
		SetupTransform(planeObject.transform);
		return planeObject;
	}
	
	void SetupTransform(Transform t) {
		t.parent = transform;
		t.localRotation = Quaternion.identity;
		
		var camera = this.camera;
		if (camera == null) {
			// Without a camera, a fixed placement and size are used.
			t.localPosition = new Vector3(0, 0, 1.55f);
			t.localScale = new Vector3(16, 16, 0.1f);
		}
		else {
			t.localPosition = new Vector3(0, 0, camera.nearClipPlane);
			// Full view height at the near plane. For example, an orthographic size of 5 gives 10;
			// a 60° field of view with near 0.3 gives tan(30°)·0.3·2 ≈ 0.35. Width is that height
			// times aspect.
			var size = camera.orthographic
				? camera.orthographicSize * 2
				: Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) * camera.nearClipPlane * 2;
			t.localScale = new Vector3(size * camera.aspect, size, 0.1f);
		}
	}
	
	void DestroyCoverPlane() {
		if (planeObject) {
			Destroy(planeObject);
		}
		planeObject = null;
	}
	
	public void WhiteIn() {
		WhiteIn(ignoreTimeScale, null);
	}
	public void WhiteIn(bool ignoreTimeScale) {
		WhiteIn(ignoreTimeScale, null);
	}
	public void WhiteIn(bool ignoreTimeScale, System.Action action) {
		StopAllCoroutines();
		StartCoroutine(DoWhiteIn(ignoreTimeScale, action));
	}
	
	IEnumerator DoWhiteIn(bool ignoreTimeScale, System.Action action) {
		isPlaying = true;
		
		CreateCoverPlane();
		// renderer.material returns a per-renderer material instance, so tint changes leave the
		// shared coverMaterial untouched.
		var mat = planeObject.renderer.material;
		
		var c = Color.white;
		SetTintColor(mat, c);
		var timer = new UnityTimer(ignoreTimeScale);
		yield return null;
		while (c.a > 0) {
			// With time 4 at 60 fps, each frame removes about 0.004 alpha; the loop stops once
			// alpha is at or below 0, so the last value may be slightly negative.
			c.a -= timer.deltaTime / time;
			SetTintColor(mat, c);
			yield return null;
		}
		isPlaying = false;
		
		if (action != null) {
			action();
		}
		
		yield return null;
		
		DestroyCoverPlane();
	}
	
	void SetTintColor(Material mat, Color c) {
		mat.SetColor("_TintColor", c);
	}
	
	public void WhiteOut() {
		WhiteOut(ignoreTimeScale, null);
	}
	public void WhiteOut(bool ignoreTimeScale) {
		WhiteOut(ignoreTimeScale, null);
	}
	public void WhiteOut(bool ignoreTimeScale, System.Action action) {
		StopAllCoroutines();
		StartCoroutine(DoWhiteOut(ignoreTimeScale, action));
	}
	
	IEnumerator DoWhiteOut(bool ignoreTimeScale, System.Action action) {
		isPlaying = true;
		
		CreateCoverPlane();
		var mat = planeObject.renderer.material;
		
		var c = new Color(1, 1, 1, 0);
		SetTintColor(mat, c);
		var timer = new UnityTimer(ignoreTimeScale);
		yield return null;
		while (c.a < 1) {
			// Mirrors the fade-in step; alpha may overshoot 1 slightly on the final frame before
			// the loop exits.
			c.a += timer.deltaTime / time;
			SetTintColor(mat, c);
			yield return null;
		}
		isPlaying = false;
		
		if (action != null) {
			action();
		}
		
		yield return null;
		
		DestroyCoverPlane();
	}
}
