/*
 * Integer label that splits its value into decimal digits and sizes itself from the digit count,
 * padding and sign. It draws the sign, leading zeros and digits left to right with the number
 * atlas.
 */
using UnityEngine;

[AddComponentMenu("Pixel2D/Int Text"), ExecuteInEditMode]
public sealed class UIIntLabel : UINumberLabel {

	[SerializeField] int	mValue;

	public int number {
		get {
			return mValue;
		}
		set {
			if(mValue != value) {
				mValue = value;
				UpdateVaildBits();
				changed = true;
			}
		}
	}

	protected override void UpdateVaildBits()
	{
		bits.Clear();
		AppendValidBits(number);
	}

	/// <summary>
	/// Example: digitSize 10×20, interval 2, digitBits 5 and number -42 give 2 digits padded to 5
	/// plus a sign. That makes 6 glyphs and a width of 10·6 + 2·5 = 70.
	/// </summary>
	Vector2 GetSize()
	{
		Vector2 size = digitSize;
		int bit;
		if(hideHeadZero) {
			bit = bits.Count;
		}
		else {
			bit = Mathf.Max(digitBits, bits.Count);
		}
		if(hasSign) {
			if(number < 0 || !hidePositiveSign) {
				bit ++;
			}
		}
		return new Vector2(
			size.x * bit + digitInterval * (bit - 1),
			size.y
		);
	}

	protected override Vector2 GetPivotOffset()
	{
		return UIWidget.CalcStandardPivotOffset(pivot, GetSize());
	}

	protected override void OnFill(Pixel2D.Geometry g)
	{
		if(mNumbers == null) {
			return;
		}
		Drawer d = new Drawer(g, mNumbers, color);
		d.size = digitSize;
		d.interval = digitInterval;
		if(hasSign) {
			d.DrawSign(number >= 0, hidePositiveSign);
		}
		if(!hideHeadZero) {
			d.DrawZeros(digitBits - bits.Count);
		}
		d.DrawBits(bits, 0, bits.Count);
	}
}
