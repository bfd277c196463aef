/*
 * Shows one role at posTrans through its own camera. SetRole destroys any current role and parents
 * a new one from RoleFactory there, and SetDepth sets the camera's draw order.
 */
using UnityEngine;

public class RoleViewer : MonoBehaviour
{
	public Transform posTrans;
	public Camera camera;
	private Role role;

	public void SetDepth(int depth)
	{
		camera.depth = depth;
	}

	public void SetRole(string roleName)
	{
		if (role != null)
			Destroy(role.gameObject);

		role = RoleFactory.Create(roleName, posTrans.position, posTrans.rotation);
		role.transform.parent = posTrans;
	}

	public void Clear()
	{
		if (role != null) Destroy (role.gameObject);
	}

	public Role GetRole()
	{
		return role;
	}
}
