/*
 * Rotates the object about its z axis by delta degrees in steps, one step every interval seconds.
 * A new coroutine starts each time the component is enabled.
 */
using UnityEngine;
using System.Collections;

public class UISpin : MonoBehaviour
{
	public float interval;
	public float delta;
	Transform trans;

	void Awake()
	{
		trans = transform;
	}

	void OnEnable()
	{
		StartCoroutine(StartRotate());
	}

	IEnumerator StartRotate()
	{
		for(;;) {
			var euler = trans.rotation.eulerAngles;
			euler.z += delta;
			trans.rotation = Quaternion.Euler(euler);
			yield return new WaitForSeconds(interval);
		}
	}
}
