/*
 * Draws a float with number-atlas glyphs. The absolute value is split into an integer part and a
 * part rounded to decimalsBits digits, both stored as digits in the inherited bits list, with
 * decimalsIndexOfBits marking where the decimals begin. GetSize measures with the same flags
 * OnFill draws with (sign, leading zeros, dot, trailing zeros), so the pivot offset matches the
 * glyphs. Setters that affect the digits rebuild bits; the others only mark the label changed.
 */
using UnityEngine;
using Pixel2D;

/// <summary>
/// 浮点数为obj的标签。
/// </summary>
[AddComponentMenu("Pixel2D/Float Text")]
[ExecuteInEditMode]
public sealed class UIFloatLabel : UINumberLabel
{
    [SerializeField] private int mDecimalsBits;  // 小数的位数

    [SerializeField] private float mDotOffset; // 点号间距

    [SerializeField] private float mDecimalsOffset; // 小数的间距

    [SerializeField] private bool mHideTailZero;  // 隐藏小数尾部的零

    [SerializeField] private bool mHideEmptyDecimals;  // 隐藏不确定的小数

    [SerializeField] private float mValue;  // 字串对应的浮点数值

    /// <summary>运行时计算出的10的指定位数的乘数</summary>
    private float decimalsMul;

    /// <summary>小数部分开始索引。</summary>
    private int     decimalsIndexOfBits;

    /// <summary>是不是空的小数？形如xxx.0，小数为0，但+0无意义</summary>
    private bool    isEmptyDecimals;


    
    public int decimalsBits
    {
        get { return mDecimalsBits; }
        set
        {
            if (mDecimalsBits != value)
            {
                mDecimalsBits = value;
                // The multiplier is refreshed before the rebuild so the new precision takes
                // effect.
                decimalsMul = Mathf.Pow(10, mDecimalsBits);
                UpdateVaildBits();
                changed = true;
            }
        }
    }

    public float dotOffset
    {
        get { return mDotOffset; }
        set
        {
            if (mDotOffset != value)
            {
                mDotOffset = value;
                changed = true;
            }
        }
    }

    public float decimalsOffset
    {
        get { return mDecimalsOffset; }
        set
        {
            if (mDecimalsOffset != value)
            {
                mDecimalsOffset = value;
                changed = true;
            }
        }
    }

    public bool hideTailZero
    {
        get { return mHideTailZero; }
        set
        {
            if (mHideTailZero != value)
            {
                mHideTailZero = value;
                changed = true;
            }
        }
    }

    public bool hideEmptyDecimals
    {
        get { return mHideEmptyDecimals; }
        set
        {
            if (mHideEmptyDecimals != value)
            {
                mHideEmptyDecimals = value;
                changed = true;
            }
        }
    }

    public float number
    {
        get { return mValue; }
        set
        {
            if (mValue != value)
            {
                mValue = value;
                UpdateVaildBits();
                changed = true;
            }
        }
    }



    private int digitValidBits
    {
        get { return decimalsIndexOfBits; }
    }

    /// <summary>
    /// Everything after the integer digits counts as decimals.
    /// </summary>
    private int decimalsValidBits
    {
        get { return bits.Count - decimalsIndexOfBits; }
    }



    protected override void UpdateVaildBits()
    {
        if (decimalsMul == 0f)
        {
            decimalsMul = Mathf.Pow(10, mDecimalsBits);
        }

        bits.Clear();

        float f = number;
        // The sign is dropped here; OnFill draws it separately from the number itself.
        if (f < 0f)
            f = -f;  // 取绝对值

        // 存储整数的部分
        int digit = Mathf.FloorToInt(f);
        // For 3.14159 with 2 decimals, digit is 3 and decimals rounds 14.159 to 14.
        int decimals = Mathf.RoundToInt((f - digit) * decimalsMul);
        // A fraction that rounds up to a whole unit (2.96 at one decimal) carries into the integer part.
        if (decimals >= decimalsMul)
        {
            digit++;
            decimals = 0;
        }
        // bits was cleared above, so the count returned for the integer digits is also the index
        // where decimal digits start.
        decimalsIndexOfBits = AppendValidBits(digit);

        // 存储小数部分
        // Empty means the decimals produced exactly one bit and that bit is zero, as in x.0.
        isEmptyDecimals = AppendValidBits(decimals, true) == 1 && bits[decimalsIndexOfBits] == 0;        
    }


    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();

        // These go through the setters, so a value that actually rounds marks the label changed.
        dotOffset = Mathf.Round(dotOffset);
        decimalsOffset = Mathf.Round(decimalsOffset);
    }


    private Vector2 GetSize()
    {
        float x = 0f;

        Vector2 s = digitSize;
        float i = digitInterval;

        int xdigit;
        if (hideHeadZero) {
            xdigit = digitValidBits;
        } else {
            // With digitBits 4 and the value 12.5, two digits are valid but four slots are
            // reserved.
            xdigit = Mathf.Max(digitBits, digitValidBits);
        }

        if (hasSign) {
            if (number < 0 || !hidePositiveSign) {
                xdigit++;
            }
        }

        // n glyphs with n-1 gaps: three glyphs 8 wide with interval 1 give 26.
        x += s.x * xdigit + i * (xdigit - 1);

        int ldecimals = CalcDecimalsLength();
        if (ldecimals != 0)
        {
            // The dot takes one glyph width plus both offsets and, like OnFill, no interval on
            // either side.
            x += dotOffset + s.x + decimalsOffset;
            x += s.x * ldecimals + i * (ldecimals - 1);
        }

        return new Vector2(x, s.y);
    }

    private int CalcDecimalsLength()
    {
        // The decimals vanish only when the value is x.0 and hideEmptyDecimals is set.
        if (isEmptyDecimals && hideEmptyDecimals)
            return 0;
        return (hideTailZero) ? decimalsValidBits : decimalsBits;
    }

    protected override Vector2 GetPivotOffset()
    {
        return CalcStandardPivotOffset(pivot, GetSize());
    }

    protected override void OnFill(Geometry g)
    {
        // Without a number atlas nothing is drawn.
        if (mNumbers == null) return;

        Drawer d = new Drawer(g, mNumbers, color);

        d.size = digitSize;
        d.interval = digitInterval;

        if (hasSign) {
            d.DrawSign(number >= 0f, hidePositiveSign);
        }

        // 高位填充的0
        if (!hideHeadZero) {
            d.DrawZeros(digitBits - digitValidBits);
        }

        // 整数部分
        d.DrawBits(bits, 0, digitValidBits);

        if (CalcDecimalsLength() == 0) {
            return;
        }

        // 小数点
        d.offset.x -= d.interval;
        // The interval after the last digit is taken back, so the dot sits just dotOffset past it,
        // matching GetSize.
        d.offset.x += dotOffset;
        d.DrawNumber(UINumberAtlas.DotSign);

        // 小数部分
        d.offset.x -= d.interval;
        d.offset.x += decimalsOffset;
        // Decimals start at decimalsIndexOfBits in the same bits list as the integer digits.
        d.DrawBits(bits, decimalsIndexOfBits, decimalsValidBits);

        // 尾部填充0
        if (!hideTailZero) {
            // Trailing zeros pad the decimals out to decimalsBits when they are not hidden.
            d.DrawZeros(decimalsBits - decimalsValidBits);
        }
    }
}
