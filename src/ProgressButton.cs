using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Progress bar shown as a button with an icon (pet status buttons, the fishing catch bar).
/// </summary>
public class ProgressButton : ProgressBar
{
    [SerializeField]
    Image _image;

    protected override void Init()
    {
        base.Init();
        if (_image == null)
        {
            Transform icon = transform.Find("Icon");
            _image = icon != null ? icon.GetComponent<Image>() : GetComponent<Image>();
        }
    }

    public Image image
    {
        get
        {
            Init();
            return _image;
        }
    }
}
