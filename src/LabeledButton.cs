/*
 * A checkable button with "Label" text and "Icon" image children, found by name in Awake; it also
 * runs in edit mode. Setting a null or empty label hides the label object.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class LabeledButton : CheckableButton
{
    protected Text _label;
    protected Image _icon;

    protected override void Awake()
    {
        base.Awake();
        _label = transform.Find("Label").GetComponent<Text>();
        _icon = transform.Find("Icon").GetComponent<Image>();
    }

    public virtual string label
    {
        get
        {
            return _label.text;
        }

        set
        {
            _label.gameObject.SetActive(!string.IsNullOrEmpty(value));
            _label.text = value;
        }
    }

    public virtual Image icon
    {
        get
        {
            return _icon;
        }
    }
}
