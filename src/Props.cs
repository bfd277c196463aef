/*
 * Base for pickups: registers its collider and calls OnGet when a collider of the player enters
 * its trigger.
 */
using UnityEngine;

public abstract class Props : SceneObject
{
	protected override void OnInit()
	{
		RegisterCollider(collider);
	}
	
	protected override void OnDelete()
	{
		UnregisterCollider(collider);
	}
	
	protected void OnTriggerEnter(Collider c)
	{
		Player p = Player.Instance;
		
		if(p.IsPlayerCollider(c))
		{
			OnGet(p);
		}
	}

	protected abstract void OnGet(Player p);
}
