/*
 * Draws a string with a UIFont as one quad per glyph. While text is non-empty and size is
 * non-zero, the label keeps its characters registered with the font at that size and holds the
 * regKey needed to undo it. It also listens for font texture rebuilds and marks itself changed
 * when one happens. OnFill lays the glyphs out line by line and records the overall size that the
 * pivot offset uses.
 */
using UnityEngine;
using Pixel2D;

[AddComponentMenu("Pixel2D/Text Label")]
[ExecuteInEditMode]
public class UITextLabel : UIStandardWidget
{
	/// <summary>
	/// Set by OnFill, so the pivot follows the last fill.
	/// </summary>
	Vector2 fullSize;
	UIFont.RegKey regKey;

    [SerializeField]
	UIFont font_;
    public UIFont font
    {
        get
        {
            return font_;
        }
        set
        {
            if (font_ != value)
            {
                // The old font loses both its registration and its callback before the swap.
                if (font_ != null && regKey != null)
                {
                    font_.textureRebuildCallback -= OnTextureRebuild;
                    font_.UnregisterCharacters(regKey);
                    regKey = null;
                }
                font_ = value;
                if (font_ != null && !string.IsNullOrEmpty(text) && size != 0)
                {
                    regKey = font_.RegisterCharacters(text, size, FontStyle.Normal);
                    font_.textureRebuildCallback += OnTextureRebuild;
                }
                OnFontChanged();
                changed = true;
            }
        }
    }

    [SerializeField]
	string text_;
    public string text
    {
        get
        {
            return text_;
        }
        set
        {
            if (text_ != value)
            {
                text_ = value;
                UpdateRegKey();
                changed = true;
            }
        }
    }

    [SerializeField]
	int size_;
    public int size
    {
        get
        {
            return size_;
        }
        set
        {
            if (size_ != value)
            {
                size_ = value;
                UpdateRegKey();
                changed = true;
            }
        }
    }

    // 字体缩放
    [SerializeField]
	float scale_ = 1f;
    /// <summary>
    /// Scale multiplies only vertex positions and fullSize; registration and glyph lookup use size.
    /// </summary>
    public float scale
    {
        get
        {
            return scale_;
        }
        set
        {
            if (scale_ != value)
            {
                scale_ = value;
                changed = true;
            }
        }
    }

	// rebuild reg key of UIFont
    void UpdateRegKey()
	{
		// Without a font nothing is registered; the font setter registers once a font is assigned.
		if (font == null)
		{
			return;
        }
		if (regKey != null)
		{
			font.textureRebuildCallback -= OnTextureRebuild;
			font.UnregisterCharacters(regKey);
			regKey = null;
		}
		// Empty text or zero size leaves no registration behind.
		if (!string.IsNullOrEmpty(text) && size != 0)
		{
			regKey = font.RegisterCharacters(text, size, FontStyle.Normal);
			font.textureRebuildCallback += OnTextureRebuild;
		}
    }
        
	public override Material GetMaterial()
	{
		if (font == null)
		{
			return null;
		}
		return font.GetMaterial();
    }

	public override Texture GetTexture()
	{
		if (font == null)
		{
			return null;
		}
		return font.GetTexture();
    }	

	protected override Vector2 GetPivotOffset()
    {
        return CalcStandardPivotOffset(pivot, fullSize);
    }
    protected override void OnInit()
	{
        base.OnInit();
		if (regKey == null && font_ != null && !string.IsNullOrEmpty(text) && size != 0)
		{
			regKey = font_.RegisterCharacters(text, size, FontStyle.Normal);
            // The rebuild callback is attached with each registration and detached with each
            // unregistration, so it stays on the font while a regKey exists, one made before init too.
            font_.textureRebuildCallback += OnTextureRebuild;
		}
    }

	protected override void OnDelete()
	{
		if (font_ != null && regKey != null)
		{
			font_.textureRebuildCallback -= OnTextureRebuild;
			font_.UnregisterCharacters(regKey);
			regKey = null;
		}
        base.OnDelete();
    }

	/// <summary>
	/// Marks the label changed whenever the font's texture is rebuilt.
	/// </summary>
	void OnTextureRebuild()
	{
		changed = true;
    }

    void OnFontChanged()
	{
		// Only a widget that draws its own mesh takes the font's material.
		if (isBatch || (Application.isPlaying && isStatic))
		{
			return;
        }
		mesh.UpdateMaterial(GetMaterial());
    }

	protected override void OnFill(Geometry g)
	{
		// Nothing is drawn, and fullSize keeps its previous value.
		if (font == null || string.IsNullOrEmpty(text) || size == 0)
		{
			return;
		}

		float baseline = font.CalcBaseline(size, FontStyle.Normal);

		float maxOffset = 0;
		float offset = 0;
		float lineOffset = 0;
		int lineCount = 1;
		// offset advances by each glyph's width. A newline keeps the widest line so far, moves
		// down by size and counts a line. For example, "ab\nc" at size 20 and scale 1, with widths
		// 10, 12 and 8, gives lines of 22 and 8, so fullSize is (22, 40).
		for(int n = 0; n < text.Length; n ++)
		{
			char ch = text[n];
			if (ch == '\n')
			{
				if (maxOffset < offset)
				{
					maxOffset = offset;
				}
				lineCount ++;
				offset = 0;
				lineOffset -= size;
			}
			else
			{
				offset += AddChar(g, ch, baseline, offset, lineOffset);
			}
		}
		if (maxOffset < offset)
		{
			maxOffset = offset;
		}

		fullSize = new Vector2(maxOffset * scale, size * lineCount * scale);
    }

	float AddChar(Geometry g, char ch, float baseline, float offset, float lineOffset)
	{
		CharacterInfo info;
		// A glyph the font cannot supply adds no quad and no width.
		if (!font.GetCharacterInfo(ch, out info, size, FontStyle.Normal))
		{
			return 0;
		}
		Rect v = info.vert;
		Rect uv = info.uv;
		var color = this.color;

		g.BeginGeometry();

		Vector3[] v3 = new Vector3[4];
		// The corners go xMax-yMin, xMax-yMax, xMin-yMax, xMin-yMin. Each is shifted right by
		// offset and vertically by baseline and lineOffset, then scaled.
		v3[0] = new Vector3((v.xMax + offset) * scale, (v.yMin - baseline + lineOffset) * scale);
		v3[1] = new Vector3((v.xMax + offset) * scale, (v.yMax - baseline + lineOffset) * scale);
		v3[2] = new Vector3((v.xMin + offset) * scale, (v.yMax - baseline + lineOffset) * scale);
		v3[3] = new Vector3((v.xMin + offset) * scale, (v.yMin - baseline + lineOffset) * scale);

		if (info.flipped)
		{
			// For flipped glyphs the UV corners pair with the vertices in a different order.
			g.AddVertice(v3[0], new Vector2(uv.xMax, uv.yMax), color);
			g.AddVertice(v3[1], new Vector2(uv.xMin, uv.yMax), color);
			g.AddVertice(v3[2], new Vector2(uv.xMin, uv.yMin), color);
			g.AddVertice(v3[3], new Vector2(uv.xMax, uv.yMin), color);
		}
		else
		{
			g.AddVertice(v3[0], new Vector2(uv.xMax, uv.yMax), color);
			g.AddVertice(v3[1], new Vector2(uv.xMax, uv.yMin), color);
			g.AddVertice(v3[2], new Vector2(uv.xMin, uv.yMin), color);
			g.AddVertice(v3[3], new Vector2(uv.xMin, uv.yMax), color);
        }
		// Two triangles, over corners 0-1-2 and 0-2-3, cover the quad.
		g.AddTriangle(0, 1, 2);
		g.AddTriangle(0, 2, 3);

		g.EndGeometry();

		// The glyph's advance width is what moves offset along the line.
		return info.width;
	}
}
