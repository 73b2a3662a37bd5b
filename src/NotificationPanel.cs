/*
 * A world-space notification panel that hosts a content View. ApplyObject shows the content inside
 * the "Wrapper" container, plays a sound and schedules Dismiss after 3, so the panel also closes
 * by itself. A click on the wrapper dismisses it too. Dismissing runs the optional callback,
 * returns the content to the pool and re-arms the sound.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NotificationPanel : WorldSpacePanel {

    private Action<NotificationPanel> _onDismissAction;

    private Transform _container;
    private Button _panelButton;

    private View _contentView;

    protected override void Awake() {
        base.Awake();
        this._container = transform.Find("Wrapper");
        _panelButton = _container.GetComponent<Button>();
        _panelButton.onClick.AddListener(Dismiss);
        // Defaults to on. Callers can turn it off before a showing, and OnDismiss turns it back
        // on.
        playSound = true;
    }

    protected override void ApplyObject(object obj) {
        if (_contentView) {
            _contentView.Show(obj, _container);
        }

        // Auto-dismiss timer. A click can dismiss the panel before it fires.
        Invoke(Dismiss, 3f);
        LockAppearance();

        if (playSound) {
            SoundManager.instance.Play("achievement");
        }
    }

    protected override void OnDismiss() {
        base.OnDismiss();

        if (_onDismissAction != null) {
            _onDismissAction(this);
            CancelInvoke(Dismiss);
        }

        ObjectPool.Dispose(_contentView.gameObject, 1f);
        // Resets the flag so that a false setting covers only the showing it was made for.
        playSound = true;
    }
    
    /// <summary>
    /// Returns this, so the setters can be chained.
    /// </summary>
    public NotificationPanel SetContentView(View view) {
        _contentView = view;
        return this;
    }

    public NotificationPanel SetOnDismissAction(Action<NotificationPanel> action) {
        _onDismissAction = action;
        return this;
    }

    public View contentView {
        get {
            return _contentView;
        }
    }

    public override bool IsInterruptingPanel() {
		return true;
	}

    public bool playSound { get; set; }

    public override bool IsPriorityPanel() {
        return true;
    }

    protected override bool DismissOnCameraMove() {
        return false;
    }
}
