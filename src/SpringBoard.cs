/*
 * Makes the player high-jump and plays the spring sound when a player collider enters its trigger.
 */
using UnityEngine;

public class SpringBoard : SceneObject
{
	public AudioClip soundClip;
	
	void OnTriggerEnter(Collider c)
	{
		Player p = Player.Instance;
		
		if(p.IsPlayerCollider(c))
		{
			p.HighJump();
			AudioManager.Play(AudioType.Effect, soundClip);
		}
	}
}
