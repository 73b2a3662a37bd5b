/*
 * A panel that hosts an optional content view inside "Wrapper/Content". The view is set fluently
 * and is shown with the dialog's object when the dialog applies it. It is returned to the pool
 * when the dialog is disabled.
 */
using UnityEngine;

public class Dialog : Panel
{
    protected Transform _container;
    View _contentView;

    protected override void Awake()
    {
        base.Awake();
        _container = transform.Find("Wrapper/Content");
        SetTitle(Utils.GetLocalized("UI.PleaseConfirm"));
    }

    public virtual Dialog SetContentView(View view)
    {
        _contentView = view;
        return this;
    }

    public Dialog SetTitle(string title)
    {
        base.SetTitle(title);
        return this;
    }

    protected override void ApplyObject(object obj)
    {
        if (_contentView)
        {
            _contentView.Show(obj, _container);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Clearing the reference after disposal stops a later ApplyObject or OnDisable from
        // showing or disposing the pooled view again.
        if (_contentView != null)
        {
            ObjectPool.Dispose(_contentView.gameObject);
            _contentView = null;
        }
    }

    public View contentView
    {
        get
        {
            return _contentView;
        }
    }
}
