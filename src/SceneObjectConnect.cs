/*
 * On Awake, reparents every listed object under target so that they move with it.
 */
using UnityEngine;

public class SceneObjectConnect : MonoBehaviour
{
	public GameObject target;
	public GameObject[] objects;

	void Awake()
	{
		Transform parent = target.transform;
		foreach(GameObject o in objects)
		{
			o.transform.parent = parent;
		}
	}
}
