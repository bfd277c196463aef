/*
 * Destroys its GameObject in Start at once when delay is zero. When delay is positive, it destroys
 * it after waiting that many scaled seconds.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 延迟销毁。
/// </summary>
public class DelayDestroy : MonoBehaviour
{
	public float delay;

	public IEnumerator Start() {
		if (delay == 0) {
			Destroy(gameObject);
		}

		yield return new WaitForSeconds(delay);
		if (delay > 0) {
			Destroy(gameObject);
		}
	}
}
