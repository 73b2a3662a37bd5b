using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pooled thought cloud with an icon that floats above a map object; clicking it runs the
/// callback given to Show and, when dismissOnClick is set, dismisses the cloud.
/// </summary>
public class CloudMessage : MonoBehaviour
{
    private const string PULSE = "Pulse";

    private MapObject _target;
    private Action _onClick;
    private Image _icon;
    private Button _button;
    private Animator _animator;
    private bool _interactable = true;

    public bool dismissOnClick { get; set; }

    public bool interactable {
        set {
            _interactable = value;
            if (_button != null) _button.interactable = value;
        }
    }

    public Sprite icon {
        set { if (_icon != null) _icon.sprite = value; }
    }

    public Color iconColor {
        set { if (_icon != null) _icon.color = value; }
    }

    public bool iconShadow {
        set {
            Shadow shadow = _icon != null ? _icon.GetComponent<Shadow>() : null;
            if (shadow != null) shadow.enabled = value;
        }
    }

    /// <summary>
    /// Loads a cloud from the pool and hands it to the callback, unless the condition no longer
    /// holds once it is loaded.
    /// </summary>
    public static void Create(Action<CloudMessage> callback, Func<GameObject, bool> condition)
    {
        ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_CLOUD_MESSAGE, obj => {
            callback(obj.GetOrAddComponent<CloudMessage>());
        }, condition);
    }

    void Awake()
    {
        Transform icon = transform.Find("Icon");
        _icon = icon != null ? icon.GetComponent<Image>() : GetComponentInChildren<Image>();
        _button = GetComponentInChildren<Button>();
        _animator = GetComponentInChildren<Animator>();
        if (_button != null) _button.onClick.SetListener(OnClick);
    }

    public void Show(MapObject target, Sprite sprite, Action onClick)
    {
        _target = target;
        _onClick = onClick;
        icon = sprite;
        if (UIController.instance != null) {
            transform.SetParent(UIController.canvas.transform, false);
        }
        gameObject.SetActive(true);
        StickToTarget();
    }

    public void SetPulseEnabled(bool enabled)
    {
        if (_animator != null && _animator.HasParameter(PULSE)) {
            _animator.SetBool(PULSE, enabled);
        }
    }

    public void OnClick()
    {
        if (!_interactable) return;
        Action onClick = _onClick;
        if (dismissOnClick) Dismiss();
        if (onClick != null) onClick();
    }

    public void Dismiss()
    {
        Dispose();
    }

    public void Dispose()
    {
        _target = null;
        _onClick = null;
        _interactable = true;
        dismissOnClick = false;
        SetPulseEnabled(false);
        ObjectPool.Dispose(gameObject);
    }

    void LateUpdate()
    {
        StickToTarget();
    }

    // Above the top of the target, on the canvas.
    private void StickToTarget()
    {
        if (_target == null || UIController.instance == null) return;
        Vector3 top = _target.transform.position;
        top.y = _target.GetHeight();
        transform.position = UIController.WorldToCanvasPoint(top);
    }
}
