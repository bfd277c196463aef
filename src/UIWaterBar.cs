/*
 * Shows water as a sprite fill fraction of SceneData.DEFAULT_WATER, so half the default fills half
 * the sprite; the sprite updates only when the value changes.
 */
using UnityEngine;

public class UIWaterBar : MonoBehaviour
{
	public UIFilledSprite valueSprite;
	private float water_;
	public float water
	{
		get {
			return this.water_;
		}
		set {
			if (water_ != value) {
				SetWater(value);
			}
		}
	}

	private void SetWater(float value)
	{
		this.water_ = value;
		valueSprite.fillAmount = value / SceneData.DEFAULT_WATER;
	}
}
