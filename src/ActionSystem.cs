using UnityEngine;
using System;

/// <summary>
/// Drives the role through its PlayerMotor: forward run scaled by speedMul and high speed, lane
/// changes to road x = (road - 1) * ROAD_INTERVAL, jumps, rolls and deaths, with the role's
/// animations. Input is ignored until Run and after any death.
/// </summary>
public class ActionSystem : MonoBehaviour
{
	private const float ROAD_INTERVAL = 2.0f;

	public float speedMul = 1f;

	public float highSpeedMul = 1.5f;
	public float highSpeedTime = 3f;
	public float highJumpHeight = 5f;
	public float rollTime = 0.8f;
	public float fadeTime = 0.1f;

	private Role role;
	private Transform roleTrans;
	private PlayerMotor motor;
	private HighSpeedCounter highSpeedCounter;

	// The motor's own speeds and jump height, taken at SetRole, are the base values.
	private float forwardSpeed;
	private float sidewaySpeed;
	private float jumpHeight;

	private bool running;
	private bool dead;
	private bool highSpeed;
	private bool highJumping;
	private bool skipLand;

	private bool changingRoad;
	private float targetX;

	private bool rolling;
	private float rollLeft;

	void Awake()
	{
		highSpeedCounter = gameObject.AddComponent<HighSpeedCounter>();
		highSpeedCounter.onComplete += OnHighSpeedComplete;
	}

	/// <summary>
	/// The role stands still until Run; its motor's sideways speed is used only during lane
	/// changes.
	/// </summary>
	public void SetRole(Role role)
	{
		this.role = role;
		roleTrans = role.transform;
		motor = role.motor;

		forwardSpeed = motor.forwardSpeed;
		sidewaySpeed = motor.sidewaySpeed;
		jumpHeight = motor.jumpHeight;

		motor.forwardSpeed = 0;
		motor.sidewaySpeed = 0;

		motor.onJump += OnJump;
		motor.onLand += OnLand;
	}

	/// <summary>
	/// The landing that ends the drop at the start gets no landing animation.
	/// </summary>
	public void SkipFirstLand()
	{
		skipLand = true;
	}

	public void Run()
	{
		running = true;
		motor.canControl = true;
		role.ani.Play("run");
	}

	public bool JumpLeft(int road)
	{
		return JumpToRoad(road, "left");
	}

	public bool JumpRight(int road)
	{
		return JumpToRoad(road, "right");
	}

	bool JumpToRoad(int road, string aniName)
	{
		if (!running) return false;

		changingRoad = true;
		targetX = (road - 1) * ROAD_INTERVAL;
		UpdateSideSpeed();

		if (motor.grounded && !rolling)
		{
			PlayThenRun(aniName);
		}
		return true;
	}

	public void RejectLeft()
	{
		if (running) PlayThenRun("reject_left");
	}

	public void RejectRight()
	{
		if (running) PlayThenRun("reject_right");
	}

	/// <summary>
	/// A jump cuts a roll short. The motor starts the jump on its next step only if grounded.
	/// </summary>
	public void Jump()
	{
		if (!running || !motor.grounded) return;

		EndRoll();
		motor.jumpHeight = jumpHeight;
		motor.Jump();
	}

	/// <summary>
	/// On the ground the role rolls with the smaller collider for rollTime; in the air it dives
	/// at full fall speed and rolls at once.
	/// </summary>
	public void Roll()
	{
		if (!running) return;

		if (!motor.grounded)
		{
			Vector3 v = motor.velocity;
			v.y = -motor.maxFallSpeed;
			motor.velocity = v;
		}

		rolling = true;
		rollLeft = rollTime;
		role.UseRollCollider();
		role.ani.CrossFade("roll", fadeTime);
	}

	void EndRoll()
	{
		if (!rolling) return;

		rolling = false;
		role.UseNormalCollider();
	}

	/// <summary>
	/// A second start while the speed is still high only adds time.
	/// </summary>
	public void StartHighSpeed()
	{
		if (!running) return;

		if (highSpeed)
		{
			highSpeedCounter.AddHighSpeedTime(highSpeedTime);
		}
		else
		{
			highSpeed = true;
			highSpeedCounter.StartHighSpeed(highSpeedTime);
		}
	}

	void OnHighSpeedComplete(object sender, EventArgs args)
	{
		highSpeed = false;
	}

	/// <summary>
	/// Starts only from the ground; the motor keeps the height taken when Jump is called, so the
	/// normal height is put back at once.
	/// </summary>
	public bool HighJump()
	{
		if (!running || !motor.grounded) return false;

		EndRoll();
		highJumping = true;
		motor.jumpHeight = highJumpHeight;
		motor.Jump();
		motor.jumpHeight = jumpHeight;
		return true;
	}

	public void CollideDead()
	{
		Die("dead_collide");
	}

	public void HeadDead()
	{
		Die("dead_head");
	}

	public void WaterDead()
	{
		Die("dead_water");
	}

	/// <summary>
	/// Control stops and the role keeps only its fall; later calls do nothing.
	/// </summary>
	void Die(string aniName)
	{
		if (dead) return;

		dead = true;
		running = false;
		changingRoad = false;

		if (highSpeed)
		{
			highSpeed = false;
			highSpeedCounter.StopHighSpeed();
		}

		motor.forwardSpeed = 0;
		motor.sidewaySpeed = 0;
		motor.canControl = false;
		Vector3 v = motor.velocity;
		motor.velocity = new Vector3(0, Mathf.Min(v.y, 0), 0);

		role.ani.CrossFade(aniName, fadeTime);
	}

	void OnJump(object sender, EventArgs args)
	{
		role.ani.CrossFade(highJumping ? "high_jump" : "jump", fadeTime);
		highJumping = false;
	}

	void OnLand(object sender, EventArgs args)
	{
		if (skipLand)
		{
			skipLand = false;
			return;
		}
		if (!running || rolling) return;

		PlayThenRun("land");
	}

	void PlayThenRun(string aniName)
	{
		role.ani.CrossFade(aniName, fadeTime);
		role.ani.CrossFadeQueued("run", fadeTime);
	}

	/// <summary>
	/// Moves toward the target road at the motor's sideways speed, never past it; on arrival the
	/// role is put exactly on the road and side motion stops.
	/// </summary>
	void UpdateSideSpeed()
	{
		float dx = targetX - roleTrans.position.x;
		if (Mathf.Abs(dx) < 0.001f)
		{
			Vector3 p = roleTrans.position;
			p.x = targetX;
			roleTrans.position = p;
			changingRoad = false;
			motor.sidewaySpeed = 0;
			return;
		}

		float dt = Time.deltaTime;
		float speed = dt > 0 ? Mathf.Min(sidewaySpeed, Mathf.Abs(dx) / dt) : sidewaySpeed;
		motor.sidewaySpeed = dx > 0 ? speed : -speed;
	}

	void FixedUpdate()
	{
		if (!running) return;

		motor.forwardSpeed = forwardSpeed * speedMul * (highSpeed ? highSpeedMul : 1f);

		if (changingRoad)
		{
			UpdateSideSpeed();
		}
	}

	void Update()
	{
		if (rolling)
		{
			rollLeft -= Time.deltaTime;
			if (rollLeft <= 0)
			{
				EndRoll();
				if (running && motor.grounded)
				{
					role.ani.CrossFade("run", fadeTime);
				}
			}
		}
	}
}
