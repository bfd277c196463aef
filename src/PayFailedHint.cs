/*
 * Shows the hint for the given seconds; calling Show again restarts the countdown instead of
 * adding a second one, and the hint hides itself when time runs out.
 */
using UnityEngine;
using System.Collections;

public class PayFailedHint : MonoBehaviour
{
	public void Show(float duration)
	{
		if(!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		
		StopAllCoroutines();
		StartCoroutine(StartCountTime(duration));
	}

	IEnumerator StartCountTime(float duration)
	{
		float endTime = Time.time + duration;

		while(Time.time < endTime)
		{
			yield return null;
		}
		
		gameObject.SetActive(false);
	}
}
