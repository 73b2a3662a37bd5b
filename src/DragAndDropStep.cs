/*
 * A tutorial step that points at an element of a panel of type T and completes once a game event
 * for an object type has occurred a set number of times, with that counting done by
 * EventTriggeredStep. It follows T panels through the global show and dismiss events. After a
 * dismiss, the next show calls onAttach and hides the pointer, then shows it again after the
 * delay.
 */
using System;
using UnityEngine;

public class DragAndDropStep<T> : EventTriggeredStep where T : Panel
{
    public Func<T,bool> panelAnchorChecker;

    private T _panel;
    private Func<T, Transform> _anchorResolver;
    private bool _wasDismissed;

	/// <summary>
	/// Passes null as the base anchor resolver because GetAnchor is overridden here to resolve from
	/// the captured panel.
	/// </summary>
	public DragAndDropStep(GameEvent.Type action, Type objectType, Func<T, Transform> anchorResolver, GameEvent.Type eventType, int count) : base(action, null, eventType, objectType, count)
    {
        _anchorResolver = anchorResolver;
        this.delay = 1.0f;

        this.anchorChecker = CheckAnchor;
    }

    private bool CheckAnchor()
    {
        return _panel != null && _panel.IsShowing() && !_panel.IsHidden() && (panelAnchorChecker == null || panelAnchorChecker(_panel));
    }

    protected override void Attach()
    {
        base.Attach();

        Panel.onPanelShow += OnPanelShow;
        Panel.onPanelDismiss += OnPanelDismiss;

        // Covers a T panel that was already open before attaching, since onPanelShow only reports
        // later shows.
        if (Panel.current is T)
        {
            this.OnPanelShow(Panel.current);
        }
    }

    protected override Transform GetAnchor()
    {
        return _anchorResolver(_panel);
    }

    /// <summary>
    /// Called by the base HandleEvent just before completion, so the panel subscriptions are
    /// dropped once the count is reached.
    /// </summary>
    protected override void OnEventHandled()
    {
        Panel.onPanelShow -= OnPanelShow;
        Panel.onPanelDismiss -= OnPanelDismiss;
    }

    void OnPanelShow(Panel p)
    {
        if(p is T)
        {
            _panel = p.Cast<T>();

            // Only a show that follows a dismiss restarts the pointer; the first show just records
            // the panel.
            if(_wasDismissed)
            {
                this.onAttach();
                this.HidePointer();
                GameController.instance.Invoke(this.ShowPointer, this.delay);
            }
        }
    }

    void OnPanelDismiss(Panel p)
    {
        if (p != _panel)
            return;

        _wasDismissed = true;

        // With an invisible anchor resolver and the step unfinished, the pointer stays shown with
        // no target and an always-true anchor check; otherwise it is hidden.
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
    }
}
