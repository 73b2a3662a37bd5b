// Stand-in for Prime31 TouchKit: the gesture recognizers the game uses (tap, swipe, pan). Each follows
// one touch that starts inside its boundaryFrame; distances are in centimetres of screen.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class TKAbstractGestureRecognizer
{
	public const int AnyPointer = int.MinValue;

	public TKRect? boundaryFrame;
	// Only this finger (EventSystem pointer id; -1 = mouse) is followed; AnyPointer follows the first touch.
	public int pointerIdToTrack = AnyPointer;
	public event Action<TKAbstractGestureRecognizer> touchEndedEvent;

	protected TKTouch _touch;
	protected Vector2 _startPoint;
	protected float _startTime;
	private bool _justAdded;

	internal void Reset()
	{
		_touch = null;
		_justAdded = true;
	}

	// A touch that began before the recognizer was added (it is added from a pointer-down handler) is
	// picked up too, from where it started.
	internal void Process(TouchKit kit, List<TKTouch> touches)
	{
		foreach (TKTouch t in touches)
		{
			bool ended = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
			if (_touch == null)
			{
				if (ended || (t.phase != TouchPhase.Began && !_justAdded && pointerIdToTrack != t.fingerId))
					continue;
				if (pointerIdToTrack != AnyPointer && pointerIdToTrack != t.fingerId)
					continue;
				if (boundaryFrame.HasValue && !boundaryFrame.Value.contains(kit.ToTouchKitPoint(t.position)))
					continue;
				_touch = t;
				_startPoint = t.startPosition;
				_startTime = t.startTime;
				TouchBegan(t);
				if (t.phase == TouchPhase.Moved)
					TouchMoved(t);
			}
			else if (t == _touch)
			{
				if (ended)
				{
					_touch = null;
					TouchEnded(t);
					if (touchEndedEvent != null)
						touchEndedEvent(this);
				}
				else
					TouchMoved(t);
			}
		}
		_justAdded = false;
	}

	protected float CmFromStart(Vector2 position)
	{
		return (position - _startPoint).magnitude / TouchKit.screenPixelsPerCm;
	}

	protected virtual void TouchBegan(TKTouch touch) { }
	protected virtual void TouchMoved(TKTouch touch) { }
	protected virtual void TouchEnded(TKTouch touch) { }
}

// A touch released quickly, close to where it started.
public class TKTapRecognizer : TKAbstractGestureRecognizer
{
	public float maxDeltaMovementForTapConsideration;
	public float maxDurationForTapConsideration = 0.5f;
	public event Action<TKTapRecognizer> gestureRecognizedEvent;

	public TKTapRecognizer(float maxDeltaMovementForTapConsideration)
	{
		this.maxDeltaMovementForTapConsideration = maxDeltaMovementForTapConsideration;
	}

	protected override void TouchEnded(TKTouch touch)
	{
		if (Time.time - _startTime <= maxDurationForTapConsideration
			&& CmFromStart(touch.position) <= maxDeltaMovementForTapConsideration
			&& gestureRecognizedEvent != null)
			gestureRecognizedEvent(this);
	}
}

// One swipe per touch: the touch must travel minimumDistance cm in an allowed direction, staying within
// allowedVariance cm of the axis, within timeToSwipe seconds (0 = no limit). Moving against a direction
// rules it out for the rest of the touch.
public class TKSwipeRecognizer : TKAbstractGestureRecognizer
{
	public float timeToSwipe = 0.5f;
	public float swipeVelocity;
	public TKSwipeDirection completedSwipeDirection;
	public event Action<TKSwipeRecognizer> gestureRecognizedEvent;

	private readonly TKSwipeDirection _swipesToDetect;
	private readonly float _minimumDistance;
	private readonly float _allowedVariance;
	private TKSwipeDirection _candidates;
	private bool _done;

	public TKSwipeRecognizer(TKSwipeDirection swipesToDetect, float minimumDistanceCm, float allowedVariance)
	{
		_swipesToDetect = swipesToDetect;
		_minimumDistance = minimumDistanceCm;
		_allowedVariance = allowedVariance;
	}

	protected override void TouchBegan(TKTouch touch)
	{
		_candidates = _swipesToDetect;
		_done = false;
	}

	protected override void TouchMoved(TKTouch touch)
	{
		if (_done || touch.phase != TouchPhase.Moved)
			return;
		if (timeToSwipe > 0f && Time.time - _startTime > timeToSwipe)
			return;
		if (touch.deltaPosition.x > 0f) _candidates &= ~TKSwipeDirection.Left;
		if (touch.deltaPosition.x < 0f) _candidates &= ~TKSwipeDirection.Right;
		if (touch.deltaPosition.y < 0f) _candidates &= ~TKSwipeDirection.Up;
		if (touch.deltaPosition.y > 0f) _candidates &= ~TKSwipeDirection.Down;

		float distX = Mathf.Abs(touch.position.x - _startPoint.x) / TouchKit.screenPixelsPerCm;
		float distY = Mathf.Abs(touch.position.y - _startPoint.y) / TouchKit.screenPixelsPerCm;
		if (Check(TKSwipeDirection.Left, distX, distY) || Check(TKSwipeDirection.Right, distX, distY)
			|| Check(TKSwipeDirection.Up, distY, distX) || Check(TKSwipeDirection.Down, distY, distX))
		{
			_done = true;
			float elapsed = Time.time - _startTime;
			swipeVelocity = elapsed > 0f ? Mathf.Max(distX, distY) / elapsed : 0f;
			if (gestureRecognizedEvent != null)
				gestureRecognizedEvent(this);
		}
	}

	private bool Check(TKSwipeDirection direction, float along, float across)
	{
		if ((_candidates & direction) == 0 || along <= _minimumDistance)
			return false;
		if (across < _allowedVariance)
		{
			completedSwipeDirection = direction;
			return true;
		}
		_candidates &= ~direction;
		return false;
	}
}

// Once the touch has moved minPanDistance cm, reports every movement (deltaTranslation, screen pixels)
// until the touch ends, then reports completion.
public class TKPanRecognizer : TKAbstractGestureRecognizer
{
	public float minPanDistanceCm;
	public Vector2 deltaTranslation;
	public event Action<TKPanRecognizer> gestureRecognizedEvent;
	public event Action<TKPanRecognizer> gestureCompleteEvent;

	private bool _panning;
	private Vector2 _last;

	public TKPanRecognizer(float minPanDistanceCm)
	{
		this.minPanDistanceCm = minPanDistanceCm;
	}

	protected override void TouchBegan(TKTouch touch)
	{
		_panning = false;
		_last = _startPoint;
		deltaTranslation = Vector2.zero;
	}

	protected override void TouchMoved(TKTouch touch)
	{
		if (!_panning && CmFromStart(touch.position) < minPanDistanceCm)
			return;
		if (_panning && touch.position == _last)
			return;
		_panning = true;
		deltaTranslation = touch.position - _last;
		_last = touch.position;
		if (gestureRecognizedEvent != null)
			gestureRecognizedEvent(this);
	}

	protected override void TouchEnded(TKTouch touch)
	{
		if (_panning)
		{
			_panning = false;
			if (gestureCompleteEvent != null)
				gestureCompleteEvent(this);
		}
	}
}
