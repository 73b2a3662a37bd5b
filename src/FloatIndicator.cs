/*
 * Shows a decimal value with _precision digits while the animation works on ints, converting with
 * Utils.FloatToInt and Utils.IntToFloat at that precision.
 */
using UnityEngine;

public class FloatIndicator : TextIndicator
{
    [Range(1, 6), SerializeField] private int _precision = 2;

    public int precision
    {
        get { return _precision; }
    }

    protected override int GetInitialValue()
    {
        float f = float.Parse(_text.text);
        return FloatToInt(f);
    }

    protected override int GetMaxValue()
    {
        return int.MaxValue;
    }

    protected override void SetValue(int value)
    {
        // "N" plus the precision, for example N2, prints two decimals with group separators.
        _text.text = IntToFloat(value).ToString("N" + _precision);
    }

    public int FloatToInt(float value)
    {
        return Utils.FloatToInt(value, precision);
    }

    public float IntToFloat(int value)
    {
        return Utils.IntToFloat(value, precision);
    }
}
