using UnityEngine;
using Pixel2D;

/// <summary>
/// A sprite drawn from its left edge to fillAmount of its width, for bars: 0.25 shows the left
/// quarter of the picture with the matching quarter of its texture.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("Pixel2D/Sprite (Filled)")]
public class UIFilledSprite : UISprite
{
	[SerializeField] float mFillAmount = 1f;

	/// <summary>
	/// Clamped to 0..1.
	/// </summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mFillAmount != v)
			{
				mFillAmount = v;
				changed = true;
			}
		}
	}

	protected override void OnFill(Geometry g)
	{
		Pixel2D.Sprite s = sprite;
		if (s == null || mFillAmount <= 0f)
		{
			return;
		}
		Vector2 v0, v1;
		CalcDrawRect(s, out v0, out v1);
		Vector2 uv0 = new Vector2(mOuterUV.xMin, mOuterUV.yMax);
		Vector2 uv1 = new Vector2(mOuterUV.xMax, mOuterUV.yMin);
		v1.x = Mathf.Lerp(v0.x, v1.x, mFillAmount);
		uv1.x = Mathf.Lerp(uv0.x, uv1.x, mFillAmount);
		AddRectGeometry(g, v0, v1, uv0, uv1, color);
	}
}
