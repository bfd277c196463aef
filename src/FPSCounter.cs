/*
 * Shows a frame-rate label averaged over updateInterval seconds of real time. Update adds each
 * frame's rate, 1/dt, to accum. At each interval boundary it divides by the frame count and
 * rebuilds the cached text that OnGUI draws. If actived is false, the component disables itself
 * and destroys its GameObject.
 */
using UnityEngine;

[AddComponentMenu("BaseUtils/FPSCounter")]
public class FPSCounter : MonoBehaviour
{
    public bool actived = true;
    public string id = "FPS";
	public float updateInterval = 1.0f;
	public Vector2 pos = new Vector2(160, 10);
	public Vector2 size = new Vector2(150, 40);
	public GUIStyle style;

	Rect rect;
	float frames = 0;
	float fps = 15;
	string fpsStr = "15.00";
	float lastTime;
	float nextTime;
	float accum = 0;

	void Start() {
		if (actived) {
			lastTime = Time.realtimeSinceStartup;
			nextTime = lastTime + updateInterval;
			// Position and size are given in dp and converted to pixels once here.
			rect = Utility.DpToPx(new Rect(pos.x, pos.y, size.x, size.y));
		} else {
			this.enabled = false;
			GameObject.Destroy(this.gameObject);
		}
	}

	public float GetFPS() {
		return fps;
	}

	void Update() {
		++frames;

		float time = Time.realtimeSinceStartup;
		// Example: frames of 0.02 s and 0.025 s add 50 and 40, giving 45. The value is a mean of
		// per-frame rates, not frames divided by elapsed time.
		accum += 1.0f / (time - lastTime);
		lastTime = time;

		if (time >= nextTime) {
			fps = accum / frames;
			fpsStr = id + ":" + fps.ToString("f2");
			frames = 0.0f;
			accum = 0.0f;
			nextTime = time + updateInterval;
		}
	}

	void OnGUI() {
		GUI.Label(rect, fpsStr, style);
	}
}
