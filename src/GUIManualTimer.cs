/*
 * Draws a box with a Start/Stop button and the scaled time elapsed since the last start. While
 * running, the label refreshes on every GUI pass. Stop freezes the value, and Start resets
 * startTime so the count begins again from zero.
 */
using UnityEngine;

/// <summary>
/// 手动计时器。
/// </summary>
public class GUIManualTimer : MonoBehaviour
{
	public bool startAtStart = true;
	public Vector2 position = new Vector2(10, 10);

	bool isStart;
	float startTime;
	float time;

	void Start() {
		if (startAtStart) {
			TimerStart();
		}
	}

	void TimerStart() {
		isStart = true;
		startTime = Time.time;
	}

	void TimerStop() {
		isStart = false;
		time = Time.time - startTime;
	}

	void OnGUI() {
		if (isStart) {
			time = Time.time - startTime;
		}

		GUILayout.BeginArea(new Rect(position.x, position.y, 150, 40));
		GUILayout.BeginHorizontal("box");
		if (isStart) {
			if (GUILayout.Button("Stop")) {
				TimerStop();
			}
		} else {
			if (GUILayout.Button("Start")) {
				TimerStart();
			}
		}
		GUILayout.Label(time.ToString(), GUILayout.Width(100));
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
}
