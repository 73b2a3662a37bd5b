/*
 * A step that points at an input field on a diary panel of type T and completes when that panel
 * reports the end of an edit or is dismissed. The first T panel shown is captured, and the show
 * subscription is then removed. If the step is already complete at capture, it finishes at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InputFieldEditStep<T> : ClickStep where T : FarmersDiaryPanel
{
	public Func<T, bool> panelAnchorChecker;

    protected Func<T, InputField> _anchorResolver;
    protected T _panel;

    public InputFieldEditStep(GameEvent.Type action, Func<T, InputField> inputResolver) : base(action)
    {
        _anchorResolver = inputResolver;
        this.anchorChecker = CheckAnchor;
        this.checkCompletionBeforeRun = false;
        this.pointerShowCheck = () => true;
    }

    bool CheckAnchor()
    {
        return _panel != null && _panel.IsShowing() && !_panel.IsHidden() && (panelAnchorChecker == null || panelAnchorChecker(_panel));
    }

	protected override void Attach()
	{
        Panel.onPanelShow += OnPanelShow;
        Panel.onPanelDismiss += OnPanelDismiss;

        if (Panel.current is T)
        {
            OnPanelShow(Panel.current);
        }
	}

	protected override void Detach()
	{
        base.Detach();

		Panel.onPanelShow -= OnPanelShow;
        Panel.onPanelDismiss -= OnPanelDismiss;
	}

	protected override Transform GetAnchor()
	{
        return _anchorResolver(_panel).transform;
	}

	protected virtual void OnEdit(string content)
	{
		_panel.onEditEnd -= OnEdit;
		OnCompleted();
	}

	void OnPanelShow(Panel p)
	{
		// The null check limits capture to the first matching panel; later T panels are ignored.
		if(_panel == null && p is T)
		{
			_panel = p.Cast<T>();
			
			if(IsCompleted())
			{
				OnEdit(null);
			}
			else
			{
				_panel.onEditEnd += OnEdit;
			}
			
			// Only the show handler goes here; the dismiss handler stays until Detach so closing
			// the panel still completes the step.
			Panel.onPanelShow -= OnPanelShow;
		}
	}

    void OnPanelDismiss(Panel p)
    {
		// A dismiss of the captured panel counts as completion, passing null content because no
		// edited text is at hand.
		if(p == _panel)
		{
			OnEdit(null);
		}
    }
}
