/*
 * After an optional delay in scaled seconds, plays the named clips of the attached Animation one
 * after another. Each clip starts only after the previous one has stopped playing.
 */
using UnityEngine;
using System.Collections;

public class SimpleUnityAnimation : MonoBehaviour
{
	public string[] names;
	public float delay;

	Animation ani;

	void Start() {
		StartCoroutine(DoPlay());
	}

	IEnumerator DoPlay() {
		if (delay > 0) {
			yield return new WaitForSeconds(delay);
		}

		ani = animation;

		foreach (var name in names) {
			ani.Play(name);
			while (ani.isPlaying) {
				yield return null;
			}
		}
	}
}
