/*
 * CharacterController-driven motor stepped from FixedUpdate. Each step rebuilds velocity from
 * fixed forward and side speeds, re-adds external velocity, applies gravity and any pending jump,
 * carries the character along a moving platform, then moves it. During that Move,
 * OnControllerColliderHit fills groundNormal and hitPlatform, which DoUpdate then uses to set
 * grounded, the active platform and the fall and land events. Contacts that do not count as ground
 * go out through onHit, and Jump only sets a flag that the next step consumes.
 */
using System;
using UnityEngine;

/// <summary>
/// Carries the raw controller hit to onHit subscribers.
/// </summary>
public class PlayerHitArgs : EventArgs
{
    public readonly ControllerColliderHit hit;
    public PlayerHitArgs(ControllerColliderHit hit)
    {
        this.hit = hit;
    }
}

public class PlayerMotor : MonoBehaviour
{
    private Transform tr;
    private CharacterController controller;

    public bool canControl = true;
    public bool platformSupport = true;

    public float forwardSpeed = 10;
    public float sidewaySpeed = 10;
    public float gravity = 10;
    public float maxFallSpeed = 20;
    public float jumpHeight = 1.8f;
    
    /// <summary>
    /// External velocity added on the last step. It is subtracted first so it is not applied twice.
    /// </summary>
    private Vector3 lastExternalVelocity;
    private Vector3 hitPoint;
    private Vector3 lastHitPoint;

    private Vector3 groundNormal;
    private Vector3 lastGroundNormal;

    private Vector3 velocity_;
    public Vector3 velocity
    {
        get { return velocity_;  }
        set { velocity_ = value;  }
    }

    private Vector3 externalVelocity_;
    public Vector3 externalVelocity
    {
        get { return externalVelocity_;  }
        set { externalVelocity_ = value;  }
    }

    private bool grounded_ = false;
    public bool grounded
    {
        get { return grounded_; }
        private set{ grounded_ = value;}
    }

    private Transform hitPlatform;
    private Transform activePlatform_;
    public Transform activePlatform
    {
        get { return activePlatform_; }
        private set { activePlatform_ = value;  }   
    }

    private Vector3 activeLocalPoint;
    private Vector3 activeGlobalPoint;
    private Quaternion activeLocalRotation;
    private Quaternion activeGlobalRotation;
    private Vector3 platformVelocity;

    private bool inputJump;
    private bool jumping_ = false;

    public bool jumping {
        get { return jumping_; }
        private set{ jumping_ = value;}
    }

    private bool falling_ = false;

    public bool falling
    {
        get { return falling_; }
        private set { falling_ = value;  }
    }

    private float cachedJumpHeight;

    #region 事件
    public event EventHandler onJump;
    public event EventHandler onFall;
    public event EventHandler onLand;
    public event EventHandler<PlayerHitArgs> onHit;
    #endregion

    void Awake()
    {
        tr = transform;
        controller = GetComponent<CharacterController> ();
    }

    public void Jump()
    {
        inputJump = true;
        // The height is captured at request time, so changing jumpHeight afterwards does not
        // affect a pending jump.
        cachedJumpHeight = jumpHeight;
    }

	void FixedUpdate()
    {
		DoUpdate ();
	}

	void DoUpdate()
	{
		Vector3 tmpVelocity = velocity;

		//依赖外部速度变化
		tmpVelocity -= lastExternalVelocity;

		//输入速度变化
		tmpVelocity = ApplyInputVelocityChange(tmpVelocity);

		//添加外部速度
		tmpVelocity += externalVelocity;

		//重力速度变化及跳跃
		tmpVelocity = ApplyGravityAndJumping(tmpVelocity);

		//记录本次外部速度
		lastExternalVelocity = externalVelocity;

		//平台移动
		if(platformSupport && activePlatform != null)
		{
			ApplyPlatformMovement();
		}

        Vector3 startPos = tr.position;

		//设置角色在地面的移动，地面使用重力速度，空中采用合成速度
		Vector3 motion = tmpVelocity * Time.deltaTime;
        // Time.deltaTime here is the fixed step. Grounded motion is pushed down by the larger of
        // stepOffset and the horizontal travel to keep the character on slopes and steps: 10
        // forward over 0.02 s is 0.2, so with stepOffset 0.3 it drops 0.3.
        float stepHeight = Mathf.Max(controller.stepOffset, new Vector3(motion.x, 0 ,motion.z).magnitude);
		if(grounded)
		{
            //向下调整角色高度
            motion -= stepHeight * Vector3.up;
		}

        //清理碰撞地面
        groundNormal = Vector3.zero;
        // Cleared so that only contacts from the coming Move decide the ground and the platform.
        hitPlatform = null;

		//移动角色
		controller.Move(motion);

        //记录数据，比较角色碰撞地面的情况
        lastGroundNormal = groundNormal;
        lastHitPoint = hitPoint;

        //角色的平台依赖
        if(activePlatform != hitPlatform)
        {
            activePlatform = hitPlatform;
        }

		//实际动作产生速度
		Vector3 resultVelocity = (tr.position - startPos) / Time.deltaTime;

		//能量守恒
        if (resultVelocity.y < tmpVelocity.y - 0.001f && resultVelocity.y < 0)
            resultVelocity.y = tmpVelocity.y;

		//记录当前动作产生的速度
		velocity = resultVelocity;

        //设置角色是否在地面
        if (grounded)
        {
            if (!IsGroundedTest())
            {
                grounded = false;
                falling = true;
                // Undoes the downward push added before Move, so walking off an edge does not drop
                // the character by that extra amount.
                tr.position += stepHeight * Vector3.up;

                RaiseCallback(onFall);
            }
		}
		else
		{
			if(IsGroundedTest())
			{
				grounded = true;
                jumping = false;
				falling = false;
				
                RaiseCallback(onLand);
			}
		}

		//记录角色的平台当前位置
		if(platformSupport && activePlatform != null)
        {
            RecordPlatform();
        }
	}

	private bool IsGroundedTest(){
		// Any contact that faces even slightly upward counts as ground.
		return (groundNormal.y > 0.01f);
	}

	private Vector3 ApplyInputVelocityChange(Vector3 vel)
	{
		if(!canControl)
		{
			return vel;
		}

		// Only y carries over; x and z are replaced by sidewaySpeed and forwardSpeed in local
		// space. On the ground, upward speed is dropped.
		float yVel = vel.y;
		if(grounded)
		{
			yVel = Mathf.Min(yVel, 0);
		}

		return tr.TransformDirection(new Vector3(sidewaySpeed, yVel, forwardSpeed));
	}

	private Vector3 ApplyGravityAndJumping(Vector3 vel)
	{
        if (grounded)
        {
            // Grounded vertical velocity never points up and gains one step of gravity, which
            // presses the character onto the ground.
            vel.y = Mathf.Min(0, vel.y) - gravity * Time.deltaTime;
        }
        else
        {
            if (platformSupport)
            {
                // In the air the character keeps the platform's last velocity.
                vel += platformVelocity;
            }

            vel.y -= gravity * Time.deltaTime;
            vel.y = Mathf.Max(vel.y, -maxFallSpeed);
            // onFall fires once, when vertical speed first turns downward.
            if (vel.y < 0 && !falling)
            {
                falling = true;
                RaiseCallback(onFall);
            }
        }

        if (canControl && inputJump)
        {
            // The request is consumed even when the character is airborne, so a jump pressed in
            // the air is dropped. While control is off, the request stays pending.
            inputJump = false;
            if (grounded)
            {
                grounded = false;
                jumping = true;

                vel.y = 0;
                // A takeoff speed of sqrt(2·h·g) reaches height h: with h 1.8 and gravity 10 it is
                // 6.
                vel += Vector3.up * CalculateJumpVerticalSpeed(cachedJumpHeight);

                RaiseCallback(onJump);
            }
        }

		return vel;
	}

	private void ApplyPlatformMovement()
	{
		//获取角色的平台依赖
        Vector3 activePoint = activePlatform.TransformPoint(activeLocalPoint);

		//根据角色的平台依赖，设置角色在平台上的的移动
        Vector3 motion = activePoint - activeGlobalPoint;
        if (motion != Vector3.zero)
        {
            controller.Move(motion);
            platformVelocity = motion / Time.deltaTime;
        }
        else
        {
            platformVelocity = Vector3.zero;
        }

        //根据角色的平台依赖，设置角色对平台运动方向的合成
        Quaternion newGlobalRotation = activePlatform.rotation * activeLocalRotation;
        Quaternion deltaRotation = newGlobalRotation * Quaternion.Inverse(activeGlobalRotation);
        
        // Only the yaw part of the platform's rotation is applied.
        float yDelta = deltaRotation.eulerAngles.y;
        if (yDelta != 0)
        {
            tr.Rotate(0, yDelta, 0);
        }
	}

	/// <summary>
	/// Stores the centre of the capsule's bottom sphere in world and platform-local space, along
	/// with the rotation, for the next ApplyPlatformMovement. With center.y 1, height 2 and radius
	/// 0.5, the point is 0.5 above the position.
	/// </summary>
	private void RecordPlatform()
	{
        //记录角色的静止位置
        activeGlobalPoint = tr.position + Vector3.up * (controller.center.y - controller.height * 0.5f + controller.radius);

        //获取角色的平台依赖
        activeLocalPoint = activePlatform.InverseTransformPoint(activeGlobalPoint);

        //记录角色的旋转
        activeGlobalRotation = tr.rotation;

        //记录角色的平台依赖
        activeLocalRotation = Quaternion.Inverse(activePlatform.rotation) * activeGlobalRotation;
	}

	private void RaiseCallback(EventHandler cb)
    {
        // Handlers receive this motor as the sender and null as the args.
        if(cb != null)
            cb(this, null);
    }

    private float CalculateJumpVerticalSpeed(float targetJumpHeight)
    {
        return Mathf.Sqrt(2 * targetJumpHeight * gravity);
    }

    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // A hit counts as ground when it faces up, is more upright than any other contact in this
        // Move, and the motion was downward.
        if (hit.normal.y > 0 && 
            hit.normal.y > groundNormal.y &&
            hit.moveDirection.y < 0)
        {
            // If the contact point barely moved since the last step, the previous normal is
            // reused, so a resting contact keeps a stable normal.
            if ((hit.point - lastHitPoint).sqrMagnitude > 0.001f || lastGroundNormal == Vector3.zero)
            {
                groundNormal = hit.normal;
            }
            else
            {
                groundNormal = lastGroundNormal;
            }

            hitPoint = hit.point;
            hitPlatform = hit.collider.transform;

            return;
        }
        else if (onHit != null)
        {
            // Ground contacts are never reported; only other hits reach onHit.
            onHit(this, new PlayerHitArgs(hit));
        }
    }
}
