/*
 * Draws a sprite repeated in a grid across the widget's size, clipping the last row and column to
 * fit. OnFill relies on UpdateUVs, which stores the padded cell size in pixels and the sprite's
 * corners as fractions of that cell. OnFill scales these corners, offsets them per tile and emits
 * a quad for each tile, going right from the top-left and then down.
 */
using UnityEngine;

/// <summary>
/// 平铺uiSprite
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("Pixel2D/Sprite (Tiled)")]
public class UITiledSprite : UISprite
{
    /// <summary>
    /// Sprite corners as fractions of one cell, with y negative downward; vert0 is top-left inside
    /// the padding, vert1 bottom-right.
    /// </summary>
    Vector2 vert0;
    Vector2 vert1;
    Vector2 cellSize;

    public override void MakePixelPerfect()
    {
        CorrectPositionPixelPerfect();

        Vector2 v = size;
        v.x = Mathf.RoundToInt(v.x);
        v.y = Mathf.RoundToInt(v.y);

        // Assigns only when rounding changed the size, e.g. 10.6 becomes 11.
        if (v != size) size = v;
    }

    protected override void UpdateUVs()
    {
        base.UpdateUVs();

        Rect uv = mOuter;
        if (atlas.coordinates == Pixel2D.Coordinates.TexCoords)
            uv = Pixel2D.UITools.ConvertToPixels(uv, atlas.width, atlas.height, true);

        // Padding is a fraction of the sprite's pixel size; for width 32 and left padding 0.25 the
        // cell gains 8 pixels on the left.
        var left = sprite.padding.left * uv.width;
        var right = sprite.padding.right * uv.width;
        var bottom = sprite.padding.bottom * uv.height;
        var top = sprite.padding.top * uv.height;
        var w = left + right + uv.width;
        var h = bottom + top + uv.height;

        vert0 = new Vector2(left / w, -top / h);
        vert1 = new Vector2(1 - right / w, bottom / h - 1);
        cellSize = new Vector2(w, h);
    }

    protected override Vector2 GetPivotOffset()
    {
        return UIWidget.CalcStandardPivotOffset(pivot, size);
    }

    protected override void OnFill(Pixel2D.Geometry g)
    {
        if (sprite == null) return;

        float stepX = cellSize.x;
        float stepY = cellSize.y;

        Vector2 s = size;
        float fx = s.x / stepX;
        float fy = s.y / stepY;

        // Above 10000 tiles both counts shrink by one factor so their product is 10000, e.g. 200
        // by 100 becomes about 141 by 71, and the steps widen to keep spanning the size.
        if (fx * fy > 10000)
        {
            Debug.LogWarning("The tiled sprite (" + Pixel2D.UITools.GetHierarchy(gameObject) + ") is too small. Consider using a bigger one.");
            float k = Mathf.Sqrt(10000 / (fx * fy));
            fx *= k;
            fy *= k;

            stepX = s.x / fx;
            stepY = s.y / fy;
        }

        Vector2 dc = Vector2.zero;
        Vector2 p0, p1, uv0, uv1;

        for (float i = fy; i > 0; --i)
        {
            for (float v = fx; v > 0; --v)
            {
                p0 = vert0;
                uv0 = new Vector2(mOuterUV.xMin, mOuterUV.yMax);

                // Only the last column or row can be fractional; a fraction below the left or top
                // padding shows no sprite, so it is skipped.
                if (v < 1f || i < 1f)
                {
                    if (v < vert0.x || i < -vert0.y) continue;

                    if (v < 1f)
                    {
                        p1.x = v;
                        // Texture x follows the visible part, e.g. with no padding and v = 0.5
                        // both quad and UV stop halfway.
                        uv1.x = mOuterUV.xMin + mOuterUV.width * (v - vert0.x) / (vert1.x - vert0.x);
                    }
                    else
                    {
                        p1.x = vert1.x;
                        uv1.x = mOuterUV.xMax;
                    }

                    if (i < 1f)
                    {
                        p1.y = -i;
                        uv1.y = mOuterUV.yMax + mOuterUV.height * (p1.y - vert0.y) / (vert0.y - vert1.y);
                    }
                    else
                    {
                        p1.y = vert1.y;
                        uv1.y = mOuterUV.yMin;
                    }
                }
                else
                {
                    p1 = vert1;
                    uv1 = new Vector2(mOuterUV.xMax, mOuterUV.yMin);
                }

                // Cell fractions become pixels, then the quad moves to this tile's position.
                p0.Scale(cellSize);
                p1.Scale(cellSize);
                p0 += dc;
                p1 += dc;

                UIWidget.AddRectGeometry(g, p0, p1, uv0, uv1, color);
                dc.x += stepX;
            }
            dc.x = 0;
            dc.y -= stepY;
        }
    }
}
