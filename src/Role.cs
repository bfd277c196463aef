/*
 * Character body. On Awake it caches its CharacterController and PlayerMotor, routes the motor's
 * non-ground hits to the Player singleton, and remembers the capsule's original center and height
 * so the collider can switch between the roll shape and the normal shape.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class Role : MonoBehaviour
{
    private CharacterController collider;
	private PlayerMotor motor_;
	public PlayerMotor motor{
		get{ return motor_; }
		private set{ motor_ = value; }
	}

    public Animation ani;

    public Vector3 rollCenter;
    public float rollHeight;
    
    private Vector3 originCenter;
    private float originHeight;

    public string roleName = string.Empty;

	void Awake()
    {
        collider = GetComponent<CharacterController>();

        motor = GetComponent<PlayerMotor>();
        motor.onHit += OnHit;

        originCenter = collider.center;
        originHeight = collider.height;
    }

    public bool HasCollider(Collider c)
    {
        // Compares by reference, so only this role's own controller matches.
        return c == collider;
    }

    public void UseNormalCollider()
    {
        collider.center = originCenter;
        collider.height = originHeight;
    }

    public void UseRollCollider()
    {
        collider.center = rollCenter;
        collider.height = rollHeight;
    }

    void OnHit(object sender, PlayerHitArgs args)
    {
        Player.Instance.OnCollide(args);
    }
}
