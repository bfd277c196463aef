/*
 * Base for obstacles: registers its colliders on init, unregisters them on delete, and kills the
 * player when a hit lands too high to step over.
 */
using UnityEngine;

public class Obstacle : SceneObject
{
	public enum DeadType
	{
		Collide,
		Head,
	}
	
	public DeadType deadType;
	public Collider[] colliders;

	protected override void OnInit()
	{
		foreach(var collider in colliders)
		{
			RegisterCollider(collider);
		}
	}
	
	protected override void OnDelete()
	{
		foreach(var collider in colliders)
		{
			UnregisterCollider(collider);
		}
	}

	public override void OnPlayerHit(Player p, ControllerColliderHit hit)
	{
		if(CanNotAcross(hit.controller, hit.point))
		{
			p.OnDead(this);
		}
	}

	bool CanNotAcross(CharacterController c, Vector3 p)
	{
		Vector3 playerPos = c.transform.position + c.center;
		playerPos.y -= c.height / 2.0f;
		
		// A hit more than 0.2 units above the bottom of the capsule kills: with the bottom at y
		// 1.0, a hit at 1.3 is fatal and a hit at 1.1 is not.
		if(p.y - playerPos.y > 0.2f)
		{
			return true;
		}

		return false;
	}
}
