/*
 * Three tutorial steps built on ClickStep: one finishes when a given game event fires, one after a
 * fixed time, and one when a world object is clicked. The first two cancel the ShowPointer invoke
 * right after base.Run and return no anchor.
 */
using System;
using UnityEngine;

public class WaitForEventStep : ClickStep {

	private GameEvent.Type _triggerEvent;

	public WaitForEventStep(GameEvent.Type action, GameEvent.Type triggerEvent) : base(action) {
		_triggerEvent = triggerEvent;
	}

	public override void Run() {
		base.Run();
		GameController.instance.CancelInvoke(ShowPointer);
	}

	protected override void Attach() {
		Events.Register(HandleEvent, _triggerEvent);
	}

	protected override Transform GetAnchor() {
		return null;
	}

	private void HandleEvent(GameEvent ev) {
		// Unregistering right after completing makes the step react to the event only once.
		OnCompleted();
		Events.Unregister(HandleEvent, _triggerEvent);
	}
}

public class WaitForSecondsStep : ClickStep {

	private float _time;

	public WaitForSecondsStep(GameEvent.Type action, float time) : base(action) {
		_time = time;
	}

	public override void Run() {
		base.Run();
		GameController.instance.CancelInvoke(ShowPointer);
		// Completion is driven only by this timer, so Attach has nothing to register.
		GameController.instance.Invoke(OnCompleted, _time);
	}

	protected override void Attach() {

	}

	protected override Transform GetAnchor() {
		return null;
	}
}

public class WorldObjectClickStep : ClickStep {

	/// <summary>
	/// Called again on each use, so whichever component it returns at that moment is the one used.
	/// </summary>
	protected Func<ClickableComponent> _anchorDelegate;

	public WorldObjectClickStep(GameEvent.Type action, Func<ClickableComponent> anchorDelegate) : base(action) {
		_anchorDelegate = anchorDelegate;
	}

	protected override void Attach() {
		_anchorDelegate().onClickDelegate = OnClick;
	}

	protected override Transform GetAnchor() {
		return _anchorDelegate().transform;
	}

	private void OnClick() {
		ClickableComponent clickable = _anchorDelegate();
		if (clickable != null) {
			// The click hook is cleared before completing so later clicks on the object do not
			// complete the step again.
			clickable.onClickDelegate = null;
		}
		OnCompleted();
	}
}
