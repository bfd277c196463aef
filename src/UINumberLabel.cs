/*
 * Base for atlas-drawn number labels. It stores the layout settings (digit count, size, spacing,
 * leading zeros, sign), resolves the named UINumberAtlas extension from the widget's atlas, and
 * keeps the value's decimal digits in bits. Subclasses rebuild bits in UpdateVaildBits and draw
 * with Drawer. Every setter marks the widget changed only when the value actually differs.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class UINumberLabel : UIStandardWidget {

	[SerializeField] string		mNumbersAtlasName;
	[SerializeField] int		mDigitBits;
	[SerializeField] Vector2	mDigitSize;
	[SerializeField] float		mDigitInterval;
	[SerializeField] bool		mHideHeadZero;
	[SerializeField] bool		mHasSign;
	[SerializeField] bool		mHidePositiveSign;
	protected UINumberAtlas		mNumbers;

	protected UINumberLabel() {}

	protected abstract void UpdateVaildBits();
	/// <summary>
	/// Decimal digits of the current value, most significant first. AppendValidBits adds to the
	/// list without clearing it.
	/// </summary>
	protected List<int> bits = new List<int>();

	public string numbersAtlasName {
		get {
			return mNumbersAtlasName;
		}
		set {
			if(mNumbersAtlasName != value) {
				if(string.IsNullOrEmpty(value)) {
					mNumbersAtlasName = string.Empty;
					mNumbers = null;
				}
				else {
					mNumbersAtlasName = value;
					// The extension is looked up only when an atlas is set. Otherwise mNumbers
					// stays null until OnAtlasChanged resolves the name against a new atlas.
					mNumbers = atlas == null ? null : atlas.GetExtension(value) as UINumberAtlas;
				}
				changed = true;
			}
		}
	}
	public int digitBits {
		get {
			return mDigitBits;
		}
		set {
			if(mDigitBits != value) {
				mDigitBits = value;
				changed = true;
			}
		}
	}
	public int vaildBits {
		get {
			return bits.Count;
		}
	}
	public Vector2 digitSize {
		get {
			return mDigitSize;
		}
		set {
			if(mDigitSize != value) {
				mDigitSize = value;
				changed = true;
			}
		}
	}
	public float digitInterval {
		get {
			return mDigitInterval;
		}
		set {
			if(mDigitInterval != value) {
				mDigitInterval = value;
				changed = true;
			}
		}
	}
	public bool hideHeadZero {
		get {
			return mHideHeadZero;
		}
		set {
			if(mHideHeadZero != value) {
				mHideHeadZero = value;
				changed = true;
			}
		}
	}
	public bool hasSign {
		get {
			return mHasSign;
		}
		set {
			if(mHasSign != value) {
				mHasSign = value;
				changed = true;
			}
		}
	}
	public bool hidePositiveSign {
		get {
			return mHidePositiveSign;
		}
		set {
			if(mHidePositiveSign != value) {
				mHidePositiveSign = value;
				changed = true;
			}
		}
	}

	public override bool IsExtensionUsed(UIExtension ext)
	{
		if(mNumbersAtlasName == ext.name) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Rounds the spacing and glyph size to whole pixels. digitSize is reassigned only if rounding
	/// changed it, so a size that is already whole leaves changed untouched.
	/// </summary>
	public override void MakePixelPerfect()
	{
		CorrectPositionPixelPerfect();

		digitInterval = Mathf.Round(digitInterval);
		Vector2 ds = digitSize;
		ds.x = Mathf.Round(ds.x);
		ds.y = Mathf.Round(ds.y);
		if(ds != digitSize) {
			digitSize = ds;
		}
	}

	protected override void OnInit()
	{
		base.OnInit();
		// Bits are rebuilt here because the protected list is not serialized and starts empty
		// after loading.
		UpdateVaildBits();
		if(atlas != null && mNumbers == null) {
			mNumbers = string.IsNullOrEmpty(mNumbersAtlasName) ? null : atlas.GetExtension(mNumbersAtlasName) as UINumberAtlas;
		}
	}

	protected override void OnAtlasChanged()
	{
		base.OnAtlasChanged();
		if(atlas == null || string.IsNullOrEmpty(mNumbersAtlasName)) {
			mNumbers = null;
		}
		else {
			mNumbers = atlas.GetExtension(mNumbersAtlasName) as UINumberAtlas;
		}
	}

	/// <summary>
	/// Digits are collected lowest first and then appended in reverse, so 305 yields tmp 5,0,3 and
	/// adds 3,0,5. Zero yields a single 0, and negative values use their absolute value. Returns
	/// the number of digits added.
	/// </summary>
	protected int AppendValidBits(int value, bool hideTailZero)
	{
		List<int> tmp = new List<int>();
		if(value == 0) {
			tmp.Add(0);
		}
		else {
			if(value < 0) {
				value = -value;
			}
			while(value > 0) {
				int c = value % 10;
				if(c != 0 || !hideTailZero) {
					tmp.Add(c);
				}
				value /= 10;
			}
		}
		for(int i = tmp.Count - 1; i >= 0; i --) {
			bits.Add(tmp[i]);
		}
		return tmp.Count;
	}

	protected int AppendValidBits(int value)
	{
		return AppendValidBits(value, false);
	}

	/// <summary>
	/// Lays glyphs out left to right from offset, stepping size.x plus interval after each one.
	/// DrawZeros with a count of zero or less draws nothing.
	/// </summary>
	protected class Drawer {
		Pixel2D.Geometry	g;
		UINumberAtlas		atlas;
		public Color color;
		public Vector2 offset;
		public Vector2 size;
		public float interval;
		public Drawer(Pixel2D.Geometry g, UINumberAtlas atlas, Color color)
		{
			this.g = g;
			this.atlas = atlas;
			this.color = color;
		}
		public void DrawNumber(int code)
		{
			atlas.AddNumber(code, offset, size, color, g);
			offset.x += size.x;
			offset.x += interval;
		}
		public void DrawZeros(int count)
		{
			for(int i = 0; i < count; i ++) {
				DrawNumber(0);
			}
		}
		public void DrawBits(List<int> bits, int idx, int count)
		{
			for(int i = 0; i < count; i ++) {
				DrawNumber(bits[idx + i]);
			}
		}
		/// <summary>
		/// Minus is always drawn; plus is drawn only when it is not hidden.
		/// </summary>
		public void DrawSign(bool isPositive, bool hidePositiveSign)
		{
			if(isPositive) {
				if(!hidePositiveSign) {
					DrawNumber(UINumberAtlas.PositiveSign);
				}
			}
			else {
				DrawNumber(UINumberAtlas.NegativeSign);
			}
		}
	}
}
