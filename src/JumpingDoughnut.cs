/*
 * Obstacle that, once the player passes its trigger, rolls in a fixed direction and bounces on
 * platforms. Each frame, Update builds a velocity from the direction and speed plus a vertical
 * part that it integrates by hand, then moves the rigidbody by that velocity. A platform collision
 * flags a jump, which the next update turns into upward speed.
 */
using UnityEngine;

public class JumpingDoughnut : Obstacle
{
	private const float gravity  = 10.0f;

	public float jumpHeight = 1.5f;
	public Vector3 direction = Vector3.forward;
	public float speed = 2.0f;
	
	public bool moving;

	private Rigidbody rigid;
	private Vector3 velocity;
	bool inputJump;

	protected override void OnInit()
	{
		base.OnInit();
		
		rigid = rigidbody;
		
		NormalizeDirection();
	}

	void OnPlayerTriggerEnter(PlayerTrigger trigger)
	{
		moving = true;
		// The trigger object is destroyed so that it cannot start the movement again.
		Destroy(trigger.gameObject);
	}

	[ContextMenu("NormalizeDirection")]
	void NormalizeDirection()
	{
		direction = direction.normalized;
	}
	
	void OnCollisionEnter(Collision c)
	{
		if(c.collider.CompareTag("Platform"))
		{
			inputJump = true;
			velocity.y = 0.0f;
			// Each platform hit also changes the angular velocity by -1 rad/s about the world x
			// axis.
			rigid.AddTorque(-Vector3.right * 1.0f, ForceMode.VelocityChange);
		}
	}

	void Update()
	{
		if(moving)
		{
			velocity = ApplyDirectedVelocity(velocity);
			velocity = ApplyGravityAndJumping(velocity);
			rigid.MovePosition(rigid.position + velocity * Time.deltaTime);
		}
	}

	Vector3 ApplyDirectedVelocity(Vector3 vel)
	{
		// The horizontal velocity is rebuilt every frame; only the vertical part carries over from
		// the last frame.
		float y = vel.y;

		vel = direction * speed;
		vel.y = y;

		return vel;
	}
	
	Vector3 ApplyGravityAndJumping(Vector3 vel)
	{
		vel.y -= gravity * Time.deltaTime;

		if(inputJump)
		{
			inputJump = false;
			vel.y = 0.0f;
			vel += Vector3.up * CalculateJumpVerticalSpeed(jumpHeight);
		}

		return vel;
	}

	float CalculateJumpVerticalSpeed(float targetJumpHeight)
	{
		// Uses v² = 2gh: with the default height 1.5 and gravity 10, the speed is sqrt(30), about
		// 5.48.
		return Mathf.Sqrt(2.0f * targetJumpHeight * gravity);
	}
}
