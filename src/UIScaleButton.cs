/*
 * Changes the transform's local scale: hovered while hovered, pressed while pressed, and the scale
 * captured at init otherwise. A zero vector leaves the scale unchanged for that state.
 */
using UnityEngine;

public class UIScaleButton : UIButton
{
	[SerializeField]
	public Vector3 hovered;
	[SerializeField]
	public Vector3 pressed;
	Transform trans;
	Vector3 normal;
	protected override void OnInitElement()
	{
		trans = transform;
		normal = trans.localScale;
	}

	protected override void OnHover(bool isHover)
	{
		// Events that arrive before OnInitElement are ignored, since normal has not been captured
		// yet.
		if (trans == null) return;

		base.OnHover(isHover);
		if (isHover) {
			if (hovered != Vector3.zero) {
				trans.localScale = hovered;
			}
		} else {
			trans.localScale = normal;
		}
	}

	protected override void OnPress(bool isPress)
	{
		if (trans == null) return;

		base.OnPress(isPress);
		if (isPress) {
			if (pressed != Vector3.zero) {
				trans.localScale = pressed;
			}
		} else {
			trans.localScale = normal;
		}
	}
}
