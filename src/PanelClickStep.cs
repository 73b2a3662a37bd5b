/*
 * A step that points at a button or clickable component resolved from a panel of type T and
 * completes when it is clicked. Each public constructor sets one resolver, and both share the
 * private constructor's anchor check. The first valid show attaches the click callback. A show
 * after a dismiss restarts the pointer and can reattach the callback, and a dismiss parks or hides
 * the pointer and completes an optional step.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PanelClickStep<T> : ClickStep where T : Panel
{
	protected Func<T, Button> _buttonResolver;
    protected Func<T, ClickableComponent> _clickableResolver;
    protected T _panel;

    private bool _wasDismissed;
	private bool _attached;

    public bool optional { get; set; }
    public bool attachClickOnEachShow { get; set; }

	public PanelClickStep(GameEvent.Type action, Func<T, Button> buttonResolver) : this(action)
	{
		_buttonResolver = buttonResolver;
	}
	
	public PanelClickStep(GameEvent.Type action, Func<T, ClickableComponent> clickableResolver) : this(action)
	{
	    _clickableResolver = clickableResolver;
	}

    private PanelClickStep(GameEvent.Type action) : base(action)
    {
        this.anchorChecker = () =>
            _panel != null && _panel.IsShowing() && !_panel.IsHidden();
        this.checkCompletionBeforeRun = false;
    }

	protected override void Attach()
	{
        Panel.onPanelShow += OnPanelShow;
        Panel.onPanelDismiss += OnPanelDismiss;

        if (Panel.IsShowing<T>())
        {
            OnPanelShow(Panel.current);
        }
	}

	protected override Transform GetAnchor()
	{
        // Falls back to Panel.current, cast to T, when no panel has been captured yet.
        T panel = (_panel != null) ? _panel : Panel.current.Cast<T>();

		// The button resolver takes precedence; otherwise the clickable resolver is used.
		if(_buttonResolver != null)
		{
            Button submitButton = _buttonResolver(panel);
			return (submitButton == null) ? null : submitButton.transform;
		}

        ClickableComponent clickable = _clickableResolver(panel);
		return (clickable == null) ? null : clickable.transform;
	}

	protected virtual void OnClick()
    {
        OnCompleted();
    }

	protected override void Detach()
	{
        base.Detach();

		// _attached prevents removing a callback that was never added.
		if(_attached)
		{
			this.DetachClickCallback();
		}

        Panel.onPanelShow -= OnPanelShow;
        Panel.onPanelDismiss -= OnPanelDismiss;
    }

    void OnPanelShow(Panel p)
    {
        if (p is T)
        {
            _panel = p.Cast<T>();

			// With the default checker, the panel must be showing and not hidden before any
			// callback wiring.
			if(anchorChecker == null || anchorChecker())
			{
				if(this.IsCompleted())
				{
					this.OnClick();
				}
				else if(_wasDismissed)
				{
					this.onAttach();
					this.HidePointer();
					GameController.instance.Invoke(ShowPointer, delay);

                    if (_attached && this.attachClickOnEachShow)
                    {
                        // The reattach runs 0.05 seconds later, removing and re-adding the
                        // callback on the element resolved for this show.
                        GameController.instance.Invoke(this.ReattachClickCallback, 0.05f);
                    }
				}
				else
				{
					AttachClickCallback();
					_attached = true;
				}
			}
		}
	}

    void ReattachClickCallback()
    {
        // Removing first keeps the button from holding two copies of the OnClick listener.
        this.DetachClickCallback();
        this.AttachClickCallback();
    }

	protected virtual void AttachClickCallback()
	{
		if(_buttonResolver != null)
		{
			Button button = _buttonResolver(_panel);

			if(button != null)
			{
				button.onClick.AddListener(OnClick);
			}
		}
		else
		{
			ClickableComponent clickable = _clickableResolver(_panel);

			if(clickable != null)
			{
				// A clickable holds one delegate, so this replaces any handler it already had.
				clickable.onClickDelegate = OnClick;
			}
		}
	}

	protected virtual void DetachClickCallback()
	{
		if(_buttonResolver != null)
		{
			// Button removal applies only when the resolver still returns a button.
			Button button = _buttonResolver(_panel);

			if(button != null)
			{
				button.onClick.RemoveListener(OnClick);
			}
		}
		else
		{
			ClickableComponent clickable = _clickableResolver(_panel);

			if(clickable != null)
			{
				clickable.onClickDelegate = null;
			}
		}
	}

    void OnPanelDismiss(Panel p)
    {
        if (_panel != p)
            return;

        _wasDismissed = true;

        if(this.invisibleAnchorResolver != null && !this.IsCompleted())
		{
			this.ShowPointer();

			if(_pointer != null)
			{
				_pointer.SetTargetResolver(null);
				_pointer.SetAnchorChecker(() => true);
			}
		}
		else
		{
			this.HidePointer();
		}

        // An optional step completes as soon as its panel is dismissed, whether or not the click
        // happened.
        if (optional)
        {
            OnCompleted();
        }
    }
}
