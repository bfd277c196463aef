using UnityEngine;
using Pixel2D;

/// <summary>
/// One atlas sprite stretched over size. The size covers the sprite's padded cell; the picture is
/// drawn inside it at the padding's proportions.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("Pixel2D/Sprite")]
public class UISprite : UIStandardWidget
{
	[SerializeField] string mSpriteName;
	[SerializeField] Vector2 mSize = new Vector2(1, 1);

	Pixel2D.Sprite mSprite;
	/// <summary>The sprite's rectangle as the atlas stores it (pixels or texture coordinates).</summary>
	protected Rect mOuter;
	/// <summary>The same rectangle in texture coordinates.</summary>
	protected Rect mOuterUV;

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (mSpriteName != value)
			{
				mSpriteName = value;
				mSprite = null;
				changed = true;
			}
		}
	}

	/// <summary>
	/// The atlas sprite named spriteName, looked up on first use; null when there is none.
	/// </summary>
	public Pixel2D.Sprite sprite
	{
		get
		{
			if (mSprite == null && atlas != null && !string.IsNullOrEmpty(mSpriteName))
			{
				mSprite = atlas.GetSprite(mSpriteName);
				if (mSprite != null)
				{
					UpdateUVs();
				}
			}
			return mSprite;
		}
	}

	public Vector2 size
	{
		get { return mSize; }
		set
		{
			if (mSize != value)
			{
				mSize = value;
				changed = true;
			}
		}
	}

	/// <summary>
	/// Reads the sprite's rectangles; called once the sprite is found.
	/// </summary>
	protected virtual void UpdateUVs()
	{
		mOuter = mSprite.outer;
		mOuterUV = atlas.coordinates == Coordinates.Pixels
			? UITools.ConvertToTexCoords(mOuter, atlas.width, atlas.height)
			: mOuter;
	}

	protected override void OnAtlasChanged()
	{
		base.OnAtlasChanged();
		mSprite = null;
		changed = true;
	}

	/// <summary>
	/// Sets size to the sprite's cell in pixels (picture plus padding), then puts the position on
	/// whole pixels.
	/// </summary>
	public override void MakePixelPerfect()
	{
		Pixel2D.Sprite s = sprite;
		if (s != null)
		{
			Rect pix = atlas.coordinates == Coordinates.TexCoords
				? UITools.ConvertToPixels(s.outer, atlas.width, atlas.height, true)
				: s.outer;
			size = new Vector2(
				Mathf.Round(pix.width * (1f + s.padding.left + s.padding.right)),
				Mathf.Round(pix.height * (1f + s.padding.top + s.padding.bottom)));
		}
		base.MakePixelPerfect();
	}

	protected override Vector2 GetPivotOffset()
	{
		return CalcStandardPivotOffset(pivot, size);
	}

	/// <summary>
	/// Corners of the picture inside the cell: top-left v0 and bottom-right v1 (y negative).
	/// </summary>
	protected void CalcDrawRect(Pixel2D.Sprite s, out Vector2 v0, out Vector2 v1)
	{
		Padding pad = s.padding;
		float w = 1f + pad.left + pad.right;
		float h = 1f + pad.top + pad.bottom;
		Vector2 sz = size;
		v0 = new Vector2(pad.left / w * sz.x, -pad.top / h * sz.y);
		v1 = new Vector2((1f - pad.right / w) * sz.x, (pad.bottom / h - 1f) * sz.y);
	}

	protected override void OnFill(Geometry g)
	{
		Pixel2D.Sprite s = sprite;
		if (s == null)
		{
			return;
		}
		Vector2 v0, v1;
		CalcDrawRect(s, out v0, out v1);
		AddRectGeometry(g, v0, v1, new Vector2(mOuterUV.xMin, mOuterUV.yMax), new Vector2(mOuterUV.xMax, mOuterUV.yMin), color);
	}
}
