/*
 * A step that points at a resolved component and completes once a panel of type T is showing and
 * not hidden, optionally with a context object of exactly objectType. It also completes on any
 * listed cancellation event that passes cancellationEventVerifier. Complete removes both
 * subscriptions before calling OnCompleted.
 */
using System;
using UnityEngine;

public class PanelOpenStep<T> : ClickStep
{
    /// <summary>
    /// The default accepts every cancellation event.
    /// </summary>
    public Predicate<GameEvent> cancellationEventVerifier = (a) => true;

    private Type _objectType;
    private GameEvent.Type[] _cancellationEvents;
	private Func<Component> _anchorDelegate;

	public PanelOpenStep(GameEvent.Type action, Func<Component> anchorDelegate, Type objectType = null, GameEvent.Type[] cancellationEvents = null) : base(action)
    {
        _anchorDelegate = anchorDelegate;
        _objectType = objectType;
        _cancellationEvents = cancellationEvents;

		this.isCompleted = () => VerifyPanel(Panel.current, _objectType);
		this.checkCompletionBeforeRun = false;
    }

    protected override void Attach()
    {
        Panel.onPanelShow += OnPanelShow;

        // Registration is skipped for a null or empty list.
        if (_cancellationEvents != null && _cancellationEvents.Length > 0)
        {
            Events.Register(OnCancellationEvent, _cancellationEvents);
        }
    }

    protected override Transform GetAnchor()
    {
		Component c = _anchorDelegate();
        return (c == null) ? null : c.transform;
    }

    void OnCancellationEvent(GameEvent ev)
    {
        if (this.cancellationEventVerifier(ev))
        {
            Complete();
        }
    }

    void OnPanelShow(Panel p)
    {
		// The check reads Panel.current, not the panel passed in.
		if(this.isCompleted())
        {
			Complete();
        }
    }

    private void Complete()
    {
        Panel.onPanelShow -= OnPanelShow;

        if (_cancellationEvents != null)
        {
            Events.Unregister(OnCancellationEvent, _cancellationEvents);
        }

        OnCompleted();
    }

	public static bool VerifyPanel(Panel p, Type objectType)
	{
		Type type = typeof(T);
		
		return (p is T) && p.IsShowing() && !p.IsHidden() && (objectType == null || objectType.Equals(p.contextObject.GetType()));
	}
}
