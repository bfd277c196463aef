/*
 * Obstacle that stays still until the player enters its trigger, then slides in local space along
 * direction each frame. Direction is not normalized, so its length multiplies speed.
 */
using UnityEngine;

public class MovingTruck : Obstacle
{
	public Vector3 direction;
	public float speed;
	
	public bool moving;
	private Transform trans;

	protected override void OnInit()
	{
		base.OnInit();
		
		trans = transform;
	}
	
	void OnPlayerTriggerEnter(PlayerTrigger trigger)
	{
		moving = true;
		Destroy(trigger.gameObject);
	}
	
	void Update()
	{
		if(moving)
		{
			Vector3 localPos = trans.localPosition;
			localPos += direction * Time.deltaTime * speed;
			trans.localPosition = localPos;
		}
	}
}
