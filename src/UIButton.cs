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

	public override void OnUIMouseUpAsButton(UIEventGenerator gen, int button)
	{
		OnClick();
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
