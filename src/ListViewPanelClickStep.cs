/*
 * A step that points at the list item chosen by a predicate in a list panel of type T and
 * completes when that item is clicked. It follows T panels through show and dismiss events and
 * moves the item click handler to a newly shown panel. It completes on show if IsCompleted is
 * true, and after a dismiss the next show restarts the pointer with a delay.
 */
using UnityEngine;
using System;

public class ListViewPanelClickStep<T> : ClickStep where T : ListViewPanel
{
	public Func<T, bool> panelAnchorChecker;

    protected Predicate<ListItem> _itemResolver;
    protected T _panel;
    private bool _wasDismissed;

    public ListViewPanelClickStep(GameEvent.Type action, Predicate<ListItem> itemResolver) : base(action)
    {
        _itemResolver = itemResolver;
		this.anchorChecker = CheckAnchor;
		this.checkCompletionBeforeRun = false;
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

	protected override Transform GetAnchor()
	{
		Transform t = _panel.layout.GetElement(_itemResolver);
		// Points at the first child of the matched element, or at nothing when no element matches.
		return (t == null) ? null : t.GetChild(0);
	}

    protected virtual void OnItemClick(ListItem item)
    {
		// Clicks on other items are ignored and the handler stays attached.
		if (_itemResolver(item))
		{
			OnCompleted();
		}
    }

	protected override void Detach()
	{
        base.Detach();

        // Only a captured panel has a click handler to clear.
        if (_panel != null)
            _panel.onItemClick = null;
		Panel.onPanelShow -= OnPanelShow;
		Panel.onPanelDismiss -= OnPanelDismiss;
	}

	void OnPanelShow(Panel p)
	{
		if(p is T)
		{
            T tmp = p.Cast<T>();

            // When a different T panel appears, the handler moves to it so the old panel no longer
            // reports clicks.
            if(_panel != null && tmp != _panel)
            {
                _panel.onItemClick = null;
                tmp.onItemClick = OnItemClick;
            }

			_panel = tmp;

			if(this.IsCompleted())
			{
				OnCompleted();
			}
			else if(_wasDismissed)
			{
				this.onAttach();
				this.HidePointer();
				GameController.instance.Invoke(ShowPointer, delay);
			}
			else
			{
				_panel.onItemClick = OnItemClick;
			}
		}
	}

    void OnPanelDismiss(Panel p)
    {
        if (p != _panel)
            return;

        _wasDismissed = true;

        // With an invisible anchor resolver and the step unfinished, the pointer stays shown with
        // no target; otherwise it is hidden.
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
