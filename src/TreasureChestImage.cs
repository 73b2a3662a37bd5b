/*
 * UI picture of a chest whose state tints its images: interactable shows them white or in the
 * disabled color, and animating also toggles the animator and glow objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreasureChestImage : MonoBehaviour
{
    private Animator _animator;
    [SerializeField]
    private GameObject[] _glow;
    [SerializeField]
    private Image _image;
    private Image _background;
    [SerializeField]
    private Color _disabledColor = new Color(1f, 1f, 1f, 0.3f);

    private bool _interactable;
    public bool interactable
    {
        get { return _interactable; }
        set
        {
            _interactable = value;
            SetImageActive(_image, value);
            SetImageActive(_background, value);
        }
    }

    public bool animating
    {
        // Needs Awake to have cached the animator.
        get { return interactable && _animator.enabled; }
        set
        {
            interactable = value;
            _animator.enabled = value;
            Utils.ForEach(_glow, go => go.SetActive(value));
        }
    }

    public Color disabledColor
    {
        get { return _disabledColor; }
        set
        {
            _disabledColor = value;
            // Self-assignment reapplies the tint with the new color.
            interactable = interactable;
        }
    }

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        // The Image on this object serves as background; either image may be missing, which
        // SetImageActive tolerates.
        _background = GetComponent<Image>();
        if (_image != null)
        {
            _image.raycastTarget = true;
        }
    }

    private void SetImageActive(Image image, bool active)
    {
        if (image != null)
        {
            image.color = active ? Color.white : _disabledColor;
        }
    }
}
