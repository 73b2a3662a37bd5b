/*
 * Shows an integer as text with spaces as thousands separators, and reads the shown value back as
 * the animation's starting point.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class TextIndicator : ClampedLerpIndicator
{
    [SerializeField] protected Text _text;
    private NumberFormatInfo _numberFormatInfo;

    protected override void Awake()
    {
        base.Awake();

        if (_text == null)
        {
            _text = GetComponentInChildren<Text>(true);
        }

        // Cloned because the invariant format is read-only; with a space separator, 1234567 shows
        // as "1 234 567".
        _numberFormatInfo = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
        _numberFormatInfo.NumberGroupSeparator = " ";
    }

    protected override int GetInitialValue()
    {
        // Spaces are removed before parsing, so the formatted text parses back to the same number.
        return int.Parse(_text.text.Replace(_numberFormatInfo.NumberGroupSeparator, string.Empty));
    }

    protected override int GetMaxValue()
    {
        return int.MaxValue;
    }

    protected override void SetValue(int value)
    {
        _text.text = value.ToString("N0", _numberFormatInfo);
    }

    public void Clear()
    {
        Reset();
        SetValue(0);
    }
}
