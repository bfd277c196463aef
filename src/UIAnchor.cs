using UnityEngine;

/// <summary>
/// Keeps its object at a side or corner of a UI camera's visible area, at its current depth, so
/// the panels under it follow the screen shape. It is placed on its first frame and again whenever
/// the camera reports a changed area.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("Pixel2D/Anchor")]
public class UIAnchor : UIComponent
{
	/// <summary>The side or corner kept, named like a widget pivot.</summary>
	public UIWidget.Pivot side = UIWidget.Pivot.Center;
	/// <summary>The camera followed; when empty, the UICamera above this object, else the first one found.</summary>
	public UICamera uiCamera;

	protected override void OnInit()
	{
		if (uiCamera == null)
		{
			uiCamera = FindCamera();
		}
		if (uiCamera != null)
		{
			uiCamera.AddAnchor(this);
		}
		hasLateUpdate = true;
	}

	protected override void OnDelete()
	{
		if (uiCamera != null)
		{
			uiCamera.RemoveAnchor(this);
		}
	}

	UICamera FindCamera()
	{
		for (Transform t = cachedTransform.parent; t != null; t = t.parent)
		{
			UICamera c = t.GetComponent<UICamera>();
			if (c != null)
			{
				return c;
			}
		}
		return FindObjectOfType(typeof(UICamera)) as UICamera;
	}

	/// <summary>
	/// The first placement waits for the late update, after the cameras have sized themselves.
	/// </summary>
	public override void UILateUpdate()
	{
		hasLateUpdate = false;
		Refresh();
	}

	/// <summary>
	/// Moves the object onto its side of the camera's area: half the orthographic size (or the
	/// frustum height at the object's depth) up and down, times the aspect across.
	/// </summary>
	public void Refresh()
	{
		if (uiCamera == null || uiCamera.cam == null)
		{
			return;
		}
		Camera cam = uiCamera.cam;
		Transform ct = cam.transform;
		Vector3 forward = ct.rotation * Vector3.forward;
		Vector3 right = ct.rotation * Vector3.right;
		Vector3 up = ct.rotation * Vector3.up;
		Vector3 pos = cachedTransform.position;
		float depth = Vector3.Dot(pos - ct.position, forward);

		float halfHeight = cam.orthographic
			? cam.orthographicSize
			: depth * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
		float halfWidth = halfHeight * cam.aspect;

		int i = (int)side;
		float x = (i % 3) - 1;	// -1 left, 0 centre, 1 right
		float y = 1 - (i / 3);	// 1 top, 0 centre, -1 bottom
		Vector3 p = ct.position + forward * depth + right * (x * halfWidth) + up * (y * halfHeight);
		if (p != pos)
		{
			cachedTransform.position = p;
		}
	}
}
