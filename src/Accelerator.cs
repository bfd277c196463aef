/*
 * Trigger zone that starts high-speed mode when the player's own collider enters it.
 */
using UnityEngine;

public class Accelerator : SceneObject
{
	void OnTriggerEnter(Collider c)
	{
		Player player = Player.Instance;
		if(player.IsPlayerCollider(c))
		{
			player.StartHighSpeed();
		}
	}
}
