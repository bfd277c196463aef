/*
 * Times a high-speed period with a coroutine that can be extended while running. Raises
 * `onComplete` when the time runs out. `isComplete` is true whenever no period is active.
 */
using UnityEngine;
using System;
using System.Collections;

[AddComponentMenu("")]
public class HighSpeedCounter : MonoBehaviour
{
	public event EventHandler onComplete;

	class HighSpeedArgs
	{
		public float time;

		public HighSpeedArgs(float time)
		{
			this.time = time;
		}
	}

	HighSpeedArgs args;
	public bool isComplete
	{
		get { return args == null; }
	}

	public void StartHighSpeed(float time)
	{
		args = new HighSpeedArgs(time);
		StartCoroutine(DoHighSpeed());
	}

	/// <summary>
	/// Valid only while a period is running; after completion `args` is null and this throws.
	/// </summary>
	public void AddHighSpeedTime(float time)
	{
		args.time += time;
	}
	
	public void StopHighSpeed()
	{
		StopAllCoroutines();
	}

	IEnumerator DoHighSpeed()
	{
		// Waits out the time banked so far, then loops if more was added during the wait. Starting
		// with 3 s and adding 2 s after 1 s gives waits of 3 s then 2 s.
		while (true) {
			float t = args.time;
			args.time -= t;
			yield return new WaitForSeconds(t);
			if (args.time <= 0) {
				break;
			}
		}
		args = null;
		if (onComplete != null) {
			onComplete(this, null);
		}
	}
}
