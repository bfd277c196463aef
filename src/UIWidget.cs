using UnityEngine;
using Pixel2D;

/// <summary>
/// Base of everything drawn. A widget fills mGeom in its own space, the top-left corner of its
/// area at the origin with y growing upward (so the area lies at negative y); UpdateGeometry then
/// moves the result by the pivot offset and, when merged into a batch or a static draw, into the
/// parent's space. Widgets register with UIRoot apart from plain components.
/// </summary>
public abstract class UIWidget : UIComponent
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] UIAtlas mAtlas;
	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;

	protected Geometry mGeom = new Geometry();
	bool mFilled;	// mGeom holds a fill of the current state

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			if (mAtlas != value)
			{
				mAtlas = value;
				changed = true;
				OnAtlasChanged();
			}
		}
	}

	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor != value)
			{
				mColor = value;
				changed = true;
			}
		}
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot != value)
			{
				mPivot = value;
				changed = true;
			}
		}
	}

	// for Internal: the batch and static draw calls read the moved geometry.
	internal Geometry geometry
	{
		get { return mGeom; }
	}

	/// <summary>
	/// Registers as a widget (not as a plain component). An atlas that came with the prefab or
	/// scene is taken up here, before OnInit, as if it had just been assigned.
	/// </summary>
	protected override void OnRegisterSelf()
	{
		root.Register(this);
		if (mAtlas != null)
		{
			OnAtlasChanged();
		}
	}

	protected override void OnUnregisterSelf()
	{
		root.Unregister(this);
	}

	public virtual Material GetMaterial()
	{
		return mAtlas != null ? mAtlas.material : null;
	}

	public virtual Texture GetTexture()
	{
		return mAtlas != null ? mAtlas.texture : null;
	}

	protected bool GetAtlasNeedNormals()
	{
		return mAtlas != null && mAtlas.needNormals;
	}

	/// <summary>
	/// Whether the widget draws with the given atlas extension (such as a number atlas).
	/// </summary>
	public virtual bool IsExtensionUsed(UIExtension ext)
	{
		// A plain widget draws only the atlas's own sprites, never an extension.
		return false;
	}

	/// <summary>
	/// Called when the atlas is replaced or its content changed: the geometry must be refilled.
	/// </summary>
	protected virtual void OnAtlasChanged()
	{
		MarkAsChanged();
	}

	/// <summary>
	/// Offset from the pivot point to the top-left corner of the widget's area.
	/// </summary>
	protected abstract Vector2 GetPivotOffset();

	/// <summary>
	/// Adds the widget's quads to g, in the widget's own space before the pivot offset.
	/// Widgets that keep their geometry themselves (UIDynamicBoard) fill nothing here.
	/// </summary>
	protected virtual void OnFill(Geometry g)
	{
		g.Clear();
	}

	/// <summary>
	/// Geometry in the widget's own space, for its own mesh.
	/// </summary>
	protected void UpdateGeometry(bool changed, bool needNormals, bool local)
	{
		Matrix4x4 m = Matrix4x4.identity;
		UpdateGeometry(changed, ref m, false, needNormals, local);
	}

	/// <summary>
	/// Refills when changed (or never filled, or the normals need changed) and moves the vertices
	/// when refilled or moved. local keeps the widget's own space; otherwise the vertices go
	/// through worldToParent * localToWorld, the space of the batch or static draw.
	/// </summary>
	protected void UpdateGeometry(bool changed, ref Matrix4x4 worldToParent, bool moved, bool needNormals, bool local)
	{
		bool refill = changed || !mFilled || mGeom.needNormals != needNormals;
		if (refill)
		{
			mGeom.Clear();
			OnFill(mGeom);
			mFilled = true;
		}
		Matrix4x4 m = local ? Matrix4x4.identity : worldToParent * cachedTransform.localToWorldMatrix;
		if (refill || moved || m != mGeom.matrix)
		{
			mGeom.needNormals = needNormals;
			mGeom.matrix = m;
			// The offset is asked after the fill, since some sizes are measured while filling.
			mGeom.SetOffset(GetPivotOffset());
			mGeom.Apply(refill);
		}
	}

	/// <summary>
	/// Fraction of the area's width and height from its top-left corner to the pivot point.
	/// </summary>
	static Vector2 PivotPoint(Pivot pivot)
	{
		int i = (int)pivot;
		return new Vector2((i % 3) * 0.5f, (i / 3) * 0.5f);
	}

	/// <summary>
	/// Offset for an area of the given size: TopLeft is (0, 0), Center of 100 by 40 is (-50, 20),
	/// BottomRight is (-100, 40).
	/// </summary>
	protected static Vector2 CalcStandardPivotOffset(Pivot pivot, Vector2 size)
	{
		Vector2 p = PivotPoint(pivot);
		return new Vector2(-p.x * size.x, p.y * size.y);
	}

	/// <summary>
	/// Offset from the pivot of a sprite's padded cell to the top-left corner of its picture, in
	/// fractions of the picture's size. TopLeft with padding left 0.1 and top 0.2 gives
	/// (0.1, -0.2).
	/// </summary>
	protected static Vector2 CalcSpriteOffset(Pivot pivot, Pixel2D.Sprite s)
	{
		Padding pad = s.padding;
		float w = 1f + pad.left + pad.right;
		float h = 1f + pad.top + pad.bottom;
		Vector2 p = PivotPoint(pivot);
		return new Vector2(pad.left - p.x * w, -pad.top + p.y * h);
	}

	/// <summary>
	/// Adds a quad from the top-left corner v0 to the bottom-right corner v1, uv0 and uv1 being the
	/// texture coordinates of those corners. Corners run clockwise from the top right.
	/// </summary>
	protected static void AddRectGeometry(Geometry g, Vector2 v0, Vector2 v1, Vector2 uv0, Vector2 uv1, Color color)
	{
		g.BeginGeometry();
		g.AddVertice(new Vector3(v1.x, v0.y), new Vector2(uv1.x, uv0.y), color);
		g.AddVertice(new Vector3(v1.x, v1.y), uv1, color);
		g.AddVertice(new Vector3(v0.x, v1.y), new Vector2(uv0.x, uv1.y), color);
		g.AddVertice(new Vector3(v0.x, v0.y), uv0, color);
		g.AddTriangle(0, 1, 2);
		g.AddTriangle(0, 2, 3);
		g.EndGeometry();
	}

	public virtual void MakePixelPerfect()
	{
		CorrectPositionPixelPerfect();
	}

	/// <summary>
	/// Moves the widget so that its area's top-left corner sits on a whole pixel: a centred
	/// widget 31 pixels wide ends up at x.5.
	/// </summary>
	protected void CorrectPositionPixelPerfect()
	{
		Vector2 offset = GetPivotOffset();
		Vector3 pos = cachedTransform.localPosition;
		Vector3 p = pos;
		p.x = Mathf.Round(p.x + offset.x) - offset.x;
		p.y = Mathf.Round(p.y + offset.y) - offset.y;
		if (p != pos)
		{
			cachedTransform.localPosition = p;
		}
	}
}
