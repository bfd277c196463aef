/*
 * Draws one rectangle textured by a material, always through its own UIMesh, with a size in units
 * set by hand or by MakePixelPerfect.
 */
using UnityEngine;
using Pixel2D;

[AddComponentMenu("Pixel2D/Texture")]
[ExecuteInEditMode]
public sealed class UITexture : UIWidget
{
    [SerializeField]
    Material mMaterial;
    public Material material
    {
        get { return mMaterial; }
        set
        {
            if (mMaterial != value)
            {
                mMaterial = value;
                // The mesh takes the new material at once; the geometry is refreshed later through
                // changed.
                mesh.UpdateMaterial(mMaterial);
                changed = true;
            }
        }
    }

    [SerializeField]
    bool mNeedNormals;
    public bool needNormals
    {
        get { return mNeedNormals; }
        set
        {
            if (mNeedNormals != value)
            {
                mNeedNormals = value;
                changed = true;
            }
        }
    }
    [SerializeField]
	Vector2 mSize = new Vector2(1, 1);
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

	UIMesh mMesh;
	UIMesh mesh
	{
		get
		{
			if (mMesh == null || mMesh.mesh == null)
			{
				mMesh = new UIMesh(this);
			}
			return mMesh;
		}
    }

	public override void MakePixelPerfect()
	{
        if (!material)
        {
            return;
        }
        base.MakePixelPerfect();
        var tex = material.mainTexture;
		if (tex != null)
		{
			// Sizes the rectangle to the texture's pixels: a 256 by 128 texture gives (256, 128).
			size = new Vector2(tex.width, tex.height);
		}
	}

	public override void UIRefreshChanges()
	{
		changed = false;
		// Each refresh rebuilds and rewrites the whole geometry.
		UpdateGeometry(true, needNormals, true);
		mGeom.WriteToMesh(mesh.mesh);
    }

    protected override Vector2 GetPivotOffset()
    {
        return CalcStandardPivotOffset(pivot, size);
    }

	protected override void OnFill(Geometry g)
	{
        // Without a material the rectangle is left empty.
        if (!material)
        {
            return;
        }
        Vector2 size = this.size;
		// The rectangle runs from the origin right by size.x and down by size.y. Its corners pair,
		// by argument order, with UVs (0,1) and (1,0).
		AddRectGeometry(g, Vector2.zero, new Vector2(size.x, -size.y), new Vector2(0, 1), new Vector2(1, 0), color);
    }
}
