/*
 * Tells the player to start going up when a player collider enters the trigger, and to stop when
 * it leaves.
 */
using UnityEngine;

public class Slope : SceneObject
{
	void OnTriggerEnter(Collider c)
	{
		Player p = Player.Instance;
		
		if(p.IsPlayerCollider(c))
		{
			p.BeginGoUp();
		}
	}
	
	void OnTriggerExit(Collider c)
	{
		Player p = Player.Instance;
		
		if(p.IsPlayerCollider(c))
		{
			p.EndGoUp();
		}
	}
}
