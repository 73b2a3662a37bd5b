/*
 * A step that points at a resolved component and completes when a panel of type T is dismissed,
 * optionally only if its context object has exactly objectType. isCompleted applies the same test
 * to Panel.current, so it is true only while the current panel is a T that is not showing.
 */
using System;
using UnityEngine;

public class PanelDismissStep<T> : ClickStep
{
	public Func<Panel, bool> panelVerifier;

	private Type _objectType;
	private Func<Component> _anchorDelegate;

    public PanelDismissStep(GameEvent.Type action, Func<Component> anchorDelegate, Type objectType = null) : base(action)
    {
		_anchorDelegate = anchorDelegate;
		_objectType = objectType;

		panelVerifier = (p) => VerifyPanel(p, _objectType);
		this.checkCompletionBeforeRun = false;
		this.isCompleted = () => panelVerifier(Panel.current);
    }

    protected override void Attach()
    {
        Panel.onPanelDismiss += OnPanelDismiss;
    }

    protected override Transform GetAnchor()
    {
		Component c = _anchorDelegate();
        return (c == null) ? null : c.transform;
    }

    void OnCancellationEvent(GameEvent ev)
    {
        Complete();
    }

    void OnPanelDismiss(Panel p)
    {
		if (panelVerifier(p))
        {
			Complete();
        }
    }

    private void Complete()
    {
        Panel.onPanelDismiss -= OnPanelDismiss;
        OnCompleted();
    }

	public static bool VerifyPanel(Panel p, Type objectType)
	{
		Type type = typeof(T);

		// A null objectType accepts any context; otherwise the runtime type must be equal, not
		// derived.
		return (p is T) && !p.IsShowing() && (objectType == null || objectType.Equals(p.contextObject.GetType()));
	}
}
