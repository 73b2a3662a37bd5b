/*
 * A UI Text whose colour follows a checked flag: setting isChecked stores the flag and repaints
 * the text with checkedColor or normalColor.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckableText : Text
{
    [SerializeField]
    bool _isChecked;
    [SerializeField]
    Color _normalColor = Color.black;
    [SerializeField]
    Color _checkedColor = Color.black;

    public Color normalColor
    {
        get
        {
            return _normalColor;
        }
        set
        {
            _normalColor = value;
        }
    }

    public Color checkedColor
    {
        get
        {
            return _checkedColor;
        }
        set
        {
            _checkedColor = value;
        }
    }

    public bool isChecked
    {
        get
        {
            return _isChecked;
        }

        set
        {
            _isChecked = value;
            // The colour is applied only here, so changing either colour property alone does not
            // repaint the text until isChecked is assigned again.
            color = value ? checkedColor : normalColor;
        }
    }
}
