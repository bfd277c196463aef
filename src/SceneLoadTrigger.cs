/*
 * When the player enters, loads the next segment and destroys itself so it fires only once.
 */
using UnityEngine;

public class SceneLoadTrigger : MonoBehaviour
{
	void OnTriggerEnter(Collider c)
	{
		if(Player.Instance.IsPlayerCollider(c))
		{
			SceneManager.Instance.LoadNext();
			Destroy(this.gameObject);
		}
	}
}
