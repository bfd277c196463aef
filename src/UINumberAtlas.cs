/*
 * Maps 13 number glyphs (digits 0–9, then the dot, plus and minus index constants) to atlas
 * sprites found by a name prefix. It caches each sprite's quad layout and UVs and emits one
 * textured quad per glyph on request. The cache is rebuilt when the prefix, base or atlas changes,
 * and lazily on the first draw.
 */
using UnityEngine;

[AddComponentMenu("Pixel2D/Number Atlas")]
public class UINumberAtlas : UIExtension {

	public const int DotSign = 10;
	public const int PositiveSign = 11;
	public const int NegativeSign = 12;

	/// <summary>
	/// rect is the sprite's area inside its padded cell, as fractions of the cell measured from the
	/// top-left; uv is its texture rectangle.
	/// </summary>
	class NumberData
	{
		public Rect rect; // 顶点坐标
		public Rect uv;   // 贴图坐标
	}

	NumberData[]	numberDatas;
	[SerializeField]	string	mPrefix = string.Empty;
	[SerializeField]	bool	mZeroBased = true;

	public string spritePrefix {
		get {
			return mPrefix;
		}
		set {
			if(mPrefix != value) {
				mPrefix = value;
				if(string.IsNullOrEmpty(mPrefix)) {
					mPrefix = string.Empty;
				}
				Refresh();
			}
		}
	}
	public bool zeroBased {
		get {
			return mZeroBased;
		}
		set {
			if(mZeroBased != value) {
				mZeroBased = value;
				Refresh();
			}
		}
	}

	protected override void OnAtlasChanged()
	{
		Refresh();
	}

	void Refresh()
	{
		Pixel2D.Sprite[] ss = GetSprites();
		numberDatas = new NumberData[ss.Length];
		for(int i = 0; i < numberDatas.Length; i ++) {
			numberDatas[i] = CalcNumberData(ss[i]);
		}
	}

	public Pixel2D.Sprite[] GetSprites()
	{
		Pixel2D.Sprite[] ss = new Pixel2D.Sprite[13];
		for(int i = 0; i < ss.Length; i ++) {
			ss[i] = GetSpriteFor(i);
		}
		return ss;
	}

	/// <summary>
	/// With zeroBased off, glyph i uses sprite number i+1. The name is tried unpadded and then
	/// two-digit padded, so prefix "n", zero-based, glyph 3 tries "n3" and then "n03".
	/// </summary>
	Pixel2D.Sprite GetSpriteFor(int i)
	{
		if(atlas == null) {
			return null;
		}
		if(!zeroBased) {
			++ i;
		}
		Pixel2D.Sprite s = atlas.GetSprite(spritePrefix + i);
		if(s != null) {
			return s;
		}
		return atlas.GetSprite(string.Format("{0}{1:00}", spritePrefix, i));
	}

	NumberData CalcNumberData(Pixel2D.Sprite s)
	{
		if(s == null) {
			return null;
		}
		NumberData r = new NumberData();
		r.uv = s.outer;
		if(atlas.coordinates == Pixel2D.Coordinates.Pixels) {
			r.uv = Pixel2D.UITools.ConvertToTexCoords(r.uv, atlas.width, atlas.height);
		}

		Rect pix = s.outer;
		if(atlas.coordinates == Pixel2D.Coordinates.TexCoords) {
			pix = Pixel2D.UITools.ConvertToPixels(pix, atlas.width, atlas.height, true);
		}

		// Padding fractions are scaled by the sprite's pixel size. A 20×30 sprite with left and
		// right padding 0.1 gets 2 pixels on each side and a 24-pixel-wide cell, so rect x is 2/24
		// and its width is 20/24.
		Pixel2D.Padding pad = new Pixel2D.Padding();
		pad.left = Mathf.Round(s.padding.left * pix.width);
		pad.right = Mathf.Round(s.padding.right * pix.width);
		pad.bottom = Mathf.Round(s.padding.bottom * pix.height);
		pad.top = Mathf.Round(s.padding.top * pix.height);

		float w = pad.left + pix.width + pad.right;
		float h = pad.top + pix.height + pad.bottom;
		r.rect = new Rect(
			pad.left / w,
			pad.top / h,
			pix.width / w,
			pix.height / h
		);
		return r;
	}

	static Vector3 CalcVertice(float x, float y, Vector2 offset, Vector2 size)
	{
		return new Vector3(
			offset.x + x * size.x,
			offset.y + y * size.y,
			0
		);
	}

	/// <summary>
	/// idx must be 0 to 12, and a glyph without a sprite draws nothing. Y is negated because rect
	/// runs downward from the top, so the quad hangs below offset and spans size.
	/// </summary>
	public void AddNumber(int idx, Vector2 offset, Vector2 size, Color color, Pixel2D.Geometry g)
	{
		if(numberDatas == null) {
			Refresh();
		}

		NumberData nd = numberDatas[idx];
		if(nd == null) {
			return;
		}

		g.BeginGeometry();

		Vector2 UV00 = new Vector2(nd.uv.xMin, nd.uv.yMin);
		Vector2 UV11 = new Vector2(nd.uv.xMax, nd.uv.yMax);

		g.AddVertice(CalcVertice(nd.rect.xMax, -nd.rect.yMin, offset, size), UV11, color);
		g.AddVertice(CalcVertice(nd.rect.xMax, -nd.rect.yMax, offset, size), new Vector2(UV11.x, UV00.y), color);
		g.AddVertice(CalcVertice(nd.rect.xMin, -nd.rect.yMax, offset, size), UV00, color);
		g.AddVertice(CalcVertice(nd.rect.xMin, -nd.rect.yMin, offset, size), new Vector2(UV00.x, UV11.y), color);

		g.AddTriangle(0, 1, 2);
		g.AddTriangle(0, 2, 3);
		
		g.EndGeometry();
	}
}
