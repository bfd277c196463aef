using UnityEngine;

/// <summary>
/// Turns the element's pointer events into hover, press and click. onClick is raised with the
/// button as sender when the primary button (or a touch) is released over the button it was
/// pressed on.
/// </summary>
[AddComponentMenu("Pixel2D/Button")]
public class UIButton : UIElement
{
	public event System.Action<object, object> onClick;

	bool mHover;
	bool mPress;

	public override void OnUIMouseEnter(UIEventGenerator gen)
	{
		if (!mHover)
		{
			OnHover(true);
		}
	}

	public override void OnUIMouseExit(UIEventGenerator gen)
	{
		if (mHover)
		{
			OnHover(false);
		}
	}

	public override void OnUIMouseDown(UIEventGenerator gen, int button)
	{
		if (button == 0 && !mPress)
		{
			OnPress(true);
		}
	}

	public override void OnUIMouseUp(UIEventGenerator gen, int button)
	{
		if (button == 0 && mPress)
		{
			OnPress(false);
		}
	}

	/// <summary>
	/// The generator's hover may lag a touch by one move, so the release point is checked against
	/// this button's collider before it counts as a click.
	/// </summary>
	public override void OnUIMouseUpAsButton(UIEventGenerator gen, int button)
	{
		if (IsUnderPointer(gen))
		{
			OnClick();
		}
	}

	bool IsUnderPointer(UIEventGenerator gen)
	{
		UICamera uiCam = gen.uiCamera;
		Camera cam = uiCam != null ? uiCam.cam : null;
		if (cam == null || collider == null)
		{
			return true;
		}
		Ray ray = cam.ScreenPointToRay(uiCam.UIToScreenPoint(gen.mousePosition));
		RaycastHit hit;
		return Physics.Raycast(ray, out hit, float.PositiveInfinity, cam.cullingMask) && hit.collider == collider;
	}

	protected virtual void OnHover(bool isHover)
	{
		mHover = isHover;
	}

	protected virtual void OnPress(bool isPress)
	{
		mPress = isPress;
	}

	protected virtual void OnClick()
	{
		if (onClick != null)
		{
			onClick(this, null);
		}
	}
}
