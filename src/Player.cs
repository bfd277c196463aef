/*
 * Singleton that turns input into lane changes, jumps and rolls, and keeps run statistics in
 * SceneData. Init must run before the first Update, because it wires the role, ActionSystem and
 * CameraSystem and subscribes to the motor's fall and land events. Each frame Update handles
 * input, converts forward progress into score, distance and water loss, and kills the player once
 * water runs out. Scene objects report pickups, hits and deaths through Instance.
 */
using UnityEngine;

public class Player : MonoBehaviour
{

    private const float ROAD_INTERVAL = 2.0f;

	private static Player instance;

	/// <summary>
	/// The first access creates a "_Player" object kept across scene loads. Release destroys it and
	/// clears the reference, so the next access builds a fresh one.
	/// </summary>
	public static Player Instance{
		get{
			if (instance != null)
				return instance;

			GameObject obj = new GameObject("_Player");
			DontDestroyOnLoad(obj);
			instance = obj.AddComponent<Player>();

			return instance;
		}
	}

	private bool isDead_ = false;

	public bool isDead{
		get{ return isDead_; }
		private set{ isDead_ = value; }
	}

    private SceneData sceneData;
    private Role role;
	private Transform roleTrans;
	private ActionSystem action;
	private CameraSystem cameraSystem;

    //1: middle, 0: left, 2: right
    private int curRoad = 1;
    private float lastRoleZ;
    private float distance = 0;
	private bool isGoUp = false;

    public void Init(SceneData sceneData, Role role, ActionSystem actionSystem, CameraSystem cameraSystem)
    {
        this.sceneData = sceneData;
        this.role = role;
		this.action = actionSystem;
		this.cameraSystem = cameraSystem;

        roleTrans = role.transform;
        lastRoleZ = roleTrans.position.z;

        PlayerMotor motor = role.motor;
        motor.onFall += OnFall;
        motor.onLand += OnLand;

		action.Run();
    }

	public void Release()
	{
		Destroy(instance.gameObject);
		instance = null;
	}

	public bool IsPlayerCollider(Collider c){
		return role.HasCollider(c);
	}

	private void OnFall(object sender, object args)
	{
		PlayerMotor motor = sender as PlayerMotor;
		// Falls that start from a jump are ignored, so the camera follows height only when the
		// role drops off an edge.
		if (motor.jumping) return;

		cameraSystem.followY = true;
	}

	private void OnLand(object sender, object args)
	{
		PlayerMotor motor = sender as PlayerMotor;
		// Only landing on an object tagged Platform stops vertical following and fixes the
		// camera's ground height at that platform.
		if (!motor.activePlatform.CompareTag("Platform")) return;

		cameraSystem.followY = false;
		cameraSystem.groundHeight = motor.activePlatform.position.y;
	}

	public void AddCoins(int count)
	{
		sceneData.coins += count;
		sceneData.score += GameConfig.CoinScore * count;
	}

	public void AddWhistles(int count)
	{
		sceneData.whistles += count;
	}

    public void AddWater(float water)
    {
        sceneData.water += water;
    }

	public void InstantiateEffect(string bone, GameObject prefab)
	{
		Transform trans = Utility.FindRecursive(roleTrans, bone);
		Utility.Instantiate (prefab, trans);
	}

	public void StartHighSpeed()
	{
		action.StartHighSpeed ();
	}

	public void HighJump()
	{
		if (action.HighJump ()) {
			cameraSystem.followY = true;
		}
	}

    public void BeginGoUp()
    {
        isGoUp = true;
    }

	public void EndGoUp()
	{
        isGoUp = false;
	}

	private void CollideDead()
	{
		isDead = true;
		action.CollideDead ();
	}

	private void HeadDead()
	{
		isDead = true;
		action.HeadDead ();
	}

	private void WaterDead()
	{
		isDead = true;
		action.WaterDead ();
	}

    void Update()
    {
        if(Time.timeScale == 0) return;

        InputSystem.Code input = InputSystem.CheckInput();
        switch (input)
        {
            case InputSystem.Code.Left:
                // A move off the outer lane, or into a RejectBox within ROAD_INTERVAL, shakes the
                // camera and plays a reject. Otherwise the lane index changes only if the jump is
                // accepted: from lane 1, a successful JumpLeft(0) sets curRoad to 0.
                if (curRoad == 0 || IsReject(Vector3.left))
                {
                    cameraSystem.Shock();
                    action.RejectLeft();
                }
                else if(action.JumpLeft(curRoad-1)){
                    curRoad--;
                }
                break;

            case InputSystem.Code.Right:
                if (curRoad == 2 || IsReject(Vector3.right))
                {
                    cameraSystem.Shock();
                    action.RejectRight();
                }
                else if (action.JumpRight(curRoad + 1))
                {
                    curRoad++;
                }

                break;

			case InputSystem.Code.Up:
				action.Jump();
                break;

            case InputSystem.Code.Down:
                action.Roll();

                break;
        }

        if (isGoUp)
        {
            DetectGround();
        }

        CalcScore();

        // isDead keeps WaterDead from firing again on later frames. Water is clamped at zero, so
        // this triggers as soon as it is fully drained.
        if (!isDead && sceneData.water <= 0)
        {
			WaterDead();
        }
    }

    void DetectGround()
    {
        PlayerMotor motor = role.motor;
        // While going up, the camera's ground height follows the role on each frame it stands on a
        // Platform.
        if (motor.grounded && motor.activePlatform.CompareTag("Platform"))
        {
            cameraSystem.groundHeight = roleTrans.position.y;
        }
    }

    private bool IsReject(Vector3 dir)
    {
        RaycastHit hit;
        // Casts from the role in its local direction, so left and right are relative to its
        // facing. Only a RejectBox hit blocks the move.
        if (Physics.Raycast(roleTrans.position, roleTrans.TransformDirection(dir), out hit, ROAD_INTERVAL) 
            && hit.collider.CompareTag("RejectBox"))
        {
            return true;
        }

        return false;
    }

    private void CalcScore()
    {
        Vector3 currPos = roleTrans.position;

        distance += currPos.z - lastRoleZ;
        lastRoleZ = currPos.z;
        
        // At most one meter is counted per frame and the rest carries over. With 0.3 stored and a
        // 1.4 z step, distance becomes 1.7, one meter is scored and 0.7 remains.
        if (distance > 1)
        {
            sceneData.score += GameConfig.ScorePerMeter;
			sceneData.distance ++;
            sceneData.water -= GameConfig.WaterPerMeter;

			distance--;
        }

        // Speed grows linearly with the coins held; with no coins the multiplier is 1.
        action.speedMul = sceneData.coins * GameConfig.SpeedMulFactor + 1f;
    }

    public void OnCollide(PlayerHitArgs args)
    {
        // Only colliders registered by a SceneObject react to the hit; any other collider is
        // ignored.
        SceneObject obj = SceneObject.FindBy (args.hit.collider);
        if (obj != null) {
            obj.OnPlayerHit (this, args.hit);
        }
    }

    public void OnDead(Obstacle o){
        switch (o.deadType)
        {
            case Obstacle.DeadType.Collide:
                CollideDead();
                break;

            case Obstacle.DeadType.Head:
                HeadDead();
                break;
        }
    }
}
