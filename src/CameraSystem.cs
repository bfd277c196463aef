using UnityEngine;

/// <summary>
/// Keeps this object at offset from the role along x and z. Its height follows the role while
/// followY is set (jumps off edges, high jumps), otherwise the ground height; height changes are
/// eased. Shock shakes it sideways for a moment.
/// </summary>
public class CameraSystem : MonoBehaviour
{
	public Vector3 offset = new Vector3(0, 3f, -6f);
	public float heightSmooth = 5f;

	public float shockTime = 0.3f;
	public float shockAmount = 0.2f;
	public float shockFrequency = 50f;

	public bool followY;
	public float groundHeight;

	private Transform roleTrans;
	private float height;
	private float shockLeft;

	/// <summary>
	/// The camera jumps straight to its place behind the role, which also sets the ground height.
	/// </summary>
	public void SetRole(Role role)
	{
		roleTrans = role.transform;
		followY = false;
		groundHeight = roleTrans.position.y;
		height = groundHeight;
		Follow();
	}

	public void Shock()
	{
		shockLeft = shockTime;
	}

	void LateUpdate()
	{
		if (roleTrans == null) return;

		float target = followY ? roleTrans.position.y : groundHeight;
		height = Mathf.Lerp(height, target, Mathf.Min(1f, heightSmooth * Time.deltaTime));

		if (shockLeft > 0)
		{
			shockLeft = Mathf.Max(0, shockLeft - Time.deltaTime);
		}
		Follow();
	}

	void Follow()
	{
		Vector3 rolePos = roleTrans.position;
		Vector3 pos = new Vector3(rolePos.x, height, rolePos.z) + offset;

		// The shake swings sideways and dies out over shockTime.
		if (shockLeft > 0)
		{
			pos.x += shockAmount * (shockLeft / shockTime) * Mathf.Sin(shockLeft * shockFrequency);
		}
		transform.position = pos;
	}
}
