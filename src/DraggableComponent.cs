/*
 * Lets a clickable object be picked up by a long click, dragged over the ground, and then dropped
 * or sent back. StartDrag lifts the object, has the camera follow the dragged ground point and
 * starts the UpdatePosition coroutine, which moves the object each frame while DRAGGING. On
 * release, BeginDrop either animates a permitted drop through DropTransformer (DROPPING, then
 * DROPPED when the animation ends) or snaps the object back and goes straight to DROPPED. In
 * DROPPED the coroutine calls FinishDrag, which notifies listeners and resets to NONE, and that
 * ends the loop.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public abstract class DraggableComponent : ClickableComponent {

	private enum State {
		NONE,
		DRAGGING,
		DROPPING,
		DROPPED,
	}
	public enum DropResult {
		DROPPED,
		CANT_DROP,
        NO_COINS,
        NO_GEMS
    }

    public System.Action<DraggableComponent> onDragStartEvent;
    public System.Action<DraggableComponent> onDragEvent;
    public System.Action<DraggableComponent> onDragEndEvent;
    public System.Action<DraggableComponent> onComponentUp;

	private State _dragState = State.NONE;

	private Vector3 _originalPosition;
	private Vector3 _dragGroundPoint;
	private DropTransformer _dropTransformer;
	private ValueInterpolator _liftTransformer;
	private GameObject _longClickArrow;



	/// <summary>
	/// True through DROPPING and DROPPED as well, so GetCameraTarget keeps returning the drag
	/// ground point until FinishDrag resets the state.
	/// </summary>
	public bool isDragging{
		get{ return _dragState != State.NONE; }
	}

	protected Vector3 originalPosition {
		get{ return _originalPosition; }
	}

	public abstract bool IsMovable();

	protected virtual float GetDragY() {
		return 2f;
	}

	protected virtual void OnDragStarted() {
	}

	protected virtual void OnDrag( Vector3 newPosition ) {
	}

	protected virtual void OnDragEnd(bool dropped) {
	}

	public virtual float GetHeight() {
		return 1f;
	}

	protected virtual Vector3 GetNewPosition( Vector3 hoverPosition ) {
		// Keeps the current height so the y written by the lift animation is not overwritten; only
		// x and z follow the pointer.
		return new Vector3( hoverPosition.x, transform.position.y, hoverPosition.z );
	}

	protected virtual bool CanDrop() {
		return true;
	}

	public override bool OnLongClick( PointerEventData eventData ) {
        DestroyLongClickArrow();
		StartDrag();

		// Reports whether the long click was consumed; it is false when IsMovable made StartDrag
		// return early.
		return _dragState == State.DRAGGING;
	}


	protected override void OnBeforeLongClick() {
		base.OnBeforeLongClick();

		// The arrow hint is shown only for objects that can actually be dragged.
		if( !IsMovable() ) {
			return;
		}

		AddLongClickArrow();
	}

	protected override void OnCancelLongClick() {
		base.OnCancelLongClick();

		DestroyLongClickArrow();
	}


	public void StartDrag( int pointerId ) {
		// Stores the pointer id in the base-class field before the parameterless overload starts
		// the drag.
		_currentPointerId = pointerId;
		StartDrag();
	}

	protected void StartDrag() {
		if( !IsMovable() ) {
			return;
		}

		// A fresh drop animator is made for each drag; its end callback moves DROPPING to DROPPED,
		// and dust is turned off for Animal objects.
		_dropTransformer = new DropTransformer( transform ) {
			onTransformationEnd = OnDropAnimationEnd,
            useParticles = !(this is Animal)
		};

        _dragState = State.DRAGGING;
		_originalPosition = transform.position;

		// The camera target is read through GetCameraTarget, so it follows the finger's ground
		// point rather than the lifted object.
		CameraController.instance.Follow( GetCameraTarget, false, 1f );

		SoundManager.instance.Play( "dragStart" );

		OnDragStarted ();

		if( onDragStartEvent != null ) onDragStartEvent( this );

        StartCoroutine( UpdatePosition() );

		_liftTransformer = new ValueInterpolator( new DecelerateInterpolator(2), .5f );
		// Interpolates y from 0 to GetDragY (2 by default) with deceleration; BeginDrop stops it
		// if the release comes first.
		_liftTransformer.Transform( new ValueInterpolator.NumberInterpolation( 0,
			GetDragY(), y => {
                                    transform.position = new Vector3(
                                        transform.position.x,
                                        y,
                                        transform.position.z );
                                } ) );

		// Subscribed for each drag and removed in FinishDrag, so that pausing the game mid-drag
		// cancels the drag.
		GameController.onApplicationPause += OnGamePause;

	}

	private void OnGamePause( bool pause ) {
		if( pause && _dragState != State.NONE ) {
			CancelDrag();
		}
	}

	private void OnDropAnimationEnd() {
		// Deferred a frame and applied only while still DROPPING, so a CancelDrag that has already
		// reset the state to NONE is not overwritten.
		RunNextFrame( () => { if( _dragState == State.DROPPING ) _dragState = State.DROPPED; } );
	}

	protected Vector3 GetCameraTarget() {
		return isDragging ? _dragGroundPoint : transform.position;
	}

	private System.Collections.IEnumerator UpdatePosition() {
		// With no parent, the object first jumps onto the ground point under the finger, which
		// makes the offset below zero.
		_dragGroundPoint = Utils.PointToGround( trackedPosition ); // the point the finger is tracking
		if( transform.parent == null ) {
			transform.position = _dragGroundPoint;
		}
		// Example: ground point (3,0,4) and object at (3.5,0.2,4) give offset (0.5,0.2,0); when
		// the finger reaches ground (5,0,4), the destination is (5.5,0.2,4).
		var offset = transform.position - _dragGroundPoint;

		while( _dragState != State.NONE ) {

			switch( _dragState ) {
			case State.DRAGGING:
				// Drag

				if( trackedPosition != Vector2.zero ) {

					Vector3 newGroundPoint;
					if( Utils.PointToGround( trackedPosition, out newGroundPoint ) ) {
						_dragGroundPoint = newGroundPoint;
						var dragDestinationPoint = _dragGroundPoint + offset;

						// Release decides between a real drop and a return to the start.
						if( InputModule.GetInputUp( trackedPointerId ) ) {
							BeginDrop( CanDrop() );

						} else {
							OnDrag( dragDestinationPoint );

							transform.position = GetNewPosition( dragDestinationPoint );

						}

					} else if( InputModule.GetInputUp( trackedPointerId ) ) {
						BeginDrop( CanDrop() );
					}

				}

				break;
			case State.DROPPING:
                
                // Waits here until the drop animation's end callback switches the state to
                // DROPPED.
                break;
			case State.DROPPED:
				// FinishDrag sets NONE, so the loop exits after this frame's yield.
				FinishDrag( CanDrop() );

				break;
			}

			yield return null;
		}
	}

    protected override void OnInputEnd(int pointerId, bool canceled)
    {
        // Only a system-canceled touch of the tracked pointer cancels a drag in progress; ordinary
        // releases are handled inside UpdatePosition.
        if (canceled && _dragState == State.DRAGGING && pointerId == trackedPointerId)
        {
            CancelDrag();
        }

        base.OnInputEnd(pointerId, canceled);
    }

	private void FinishDrag( bool dropped ) {
		// The NONE guard makes repeated finishes harmless: listeners and the pause unsubscribe run
		// only once per drag.
		if( _dragState != State.NONE ) {
			CameraController.instance.StopFollowing();

			OnDragEnd( dropped );

			if( onDragEndEvent != null ) onDragEndEvent( this );
			_dragState = State.NONE;

			GameController.onApplicationPause -= OnGamePause;
		}
	}

	public void CancelDrag() {

		// During a drop, the animation is jumped to its end and counted as dropped; otherwise the
		// object snaps back and the drag finishes at once as not dropped.
		if( _dragState == State.DROPPING ) {
			_dropTransformer.Finish();
			FinishDrag( true );
		} else {
			BeginDrop( false );
			FinishDrag( false );
		}

	}

	private void BeginDrop( bool canDrop ) {
		// Stops the lift so it cannot keep writing y while the drop animation or the snap-back
		// moves the object.
		if( _liftTransformer != null && _liftTransformer.isTransforming ) _liftTransformer.Stop();

		if( canDrop ) {
			_dropTransformer.Transform( GetDropPosition(), 0.0f );
			_dragState = State.DROPPING;

			OnBeginDrop();
		} else {
            // A refused drop restores the position recorded in StartDrag and skips the animation.
            transform.position = _originalPosition;

            _dragState = State.DROPPED;
		}
	}

	protected virtual void OnBeginDrop() {
	}


	protected void DestroyLongClickArrow() {
		if( _longClickArrow ) {
            ObjectPool.Dispose(_longClickArrow, 0f);
			_longClickArrow = null;
		}
	}

	private void AddLongClickArrow() {
		// The arrow arrives asynchronously; the last argument passes the isDetectingLongClick
		// check to the pool.
		ObjectPool.GetObjectAsync<GameObject>( Prefabs.OBJECT_LONG_CLICK_ARROW, obj => {

			obj.SetActive( true );
			obj.transform.SetParent( UIController.canvas.transform, true );

            var position = transform.position;
			position.y += GetHeight();
			// The point GetHeight above the object is converted to screen space because the arrow
			// is parented to the UI canvas.
			obj.transform.position = Camera.main.WorldToScreenPoint( position );

			_longClickArrow = obj;

		}, obj => isDetectingLongClick );
	}
	

    protected virtual Vector3 GetDropPosition()
    {
        var position = transform.position;
        // Drops straight down to ground height 0 while keeping x and z.
        return new Vector3(position.x,0f,transform.position.z);
    }
    
}
