/*
 * Extends the standalone UI input module with static per-pointer events, pointer queries and UI
 * hit tests. Pointer id -1 stands for the left mouse button, and other ids are touch finger ids.
 * Each frame, Update raises the start, move and end events from touches, or from the mouse when no
 * touch is present. It then raises the back event on Escape or Q, and the orientation event on a
 * change to landscape. Instance checks use the event system's pointer data to tell whether a
 * pointer is over UI.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;


/// <summary>
/// Extend Unity GUI Input System.
/// </summary>
public class InputModule : StandaloneInputModule {

	/// <summary>
	/// A new pointer transitions from none to some state.
	/// id is the pointer id, starting with 0 for the first finger.
	/// </summary>
	public static event System.Action<int> onInputStart = a => {};
	/// <summary>
	/// A pointer is active.
	/// id is the pointer id, starting with 0 for the first finger.
	/// </summary>
	public static event System.Action<int> onInput = a => {};
	/// <summary>
	/// A pointer transitions from some to none state.
	/// id is the pointer id, starting with 0 for the first finger.
	/// canceled is true if the pointer was canceled by the system, e.g. incoming call or notification.
	/// </summary>
	public static event System.Action<int,bool> onInputEnd = (a,b) => {};

	/// <summary>
	/// Raised only when the device turns to a landscape orientation different from the stored one.
	/// </summary>
	public static event System.Action<DeviceOrientation> onOrientationChange = a => {};

	/// <summary>
	/// The BACK button was pressed.
	/// </summary>
	public static event System.Action onBackPressed = () => {};


	private DeviceOrientation _orientation;


	/// <summary>
	/// Yields null when the current event system's module is not an InputModule.
	/// </summary>
	public static InputModule instance{ get{ return EventSystem.current.currentInputModule as InputModule; } }

	public static DeviceOrientation orientation{ get { return instance._orientation; } }

	public static Vector2 GetPosition( int id = -1 ) {
		if( id == -1 ) {
			return Input.mousePosition;
		} else {
			// An id with no matching finger gets a default touch, whose position is zero.
			return GetTouch( id ).position;
		}
	}

	public static float GetPressure( int id = -1 ) {
		if( id == -1 ) {
			return 1;
		} else {
			return GetTouch( id ).pressure;
		}
	}

	public static bool GetInputUp( int id = -1 ) {
		if( id == -1 ) {
			return Input.GetMouseButtonUp( 0 );
		} else {
			// A missing finger yields a default touch whose phase is Began, so it does not count
			// as released.
			return GetTouch( id ).phase == TouchPhase.Ended;
		}
	}

	public static bool GetInputPressed( int id = -1 ) {
		if( id == -1 ) {
			return Input.GetMouseButton( 0 );
		} else {
			var touchPhase = GetTouch( id ).phase;
			// Began and Ended touches do not count as pressed; only Moved and Stationary do.
			return touchPhase == TouchPhase.Moved || touchPhase == TouchPhase.Stationary;
		}
	}

	public static Touch GetTouch( int id ) {

		// Searches by fingerId because finger ids are not indexes into the touch list.
		for( var i = 0; i < Input.touchCount; i++ ) {
			var touch = Input.GetTouch( i );
			if( touch.fingerId == id ) return touch;
		}

		return default(Touch);
	}


	protected override void Awake() {
		base.Awake();

		// Outside landscape at startup, the screen is set to LandscapeLeft and then to
		// auto-rotation, and LandscapeLeft is stored as the known orientation.
		if(Input.deviceOrientation != DeviceOrientation.LandscapeLeft && 
		   Input.deviceOrientation != DeviceOrientation.LandscapeRight)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Screen.orientation = ScreenOrientation.AutoRotation;
            _orientation = DeviceOrientation.LandscapeLeft;
        }
        else
		  _orientation = Input.deviceOrientation;

	}

	public UnityEngine.EventSystems.PointerEventData GetPointerData( int id ){
		UnityEngine.EventSystems.PointerEventData pointer;
		// Passing false creates no new pointer data, so an id with no stored data can give null,
		// which callers check for.
		GetPointerData( id, out pointer, false );
		return pointer;
	}

	public bool HasUIInput() {

		// With touches present, the result is true only if every touch is over UI; otherwise the
		// mouse pointer is checked.
		if( Input.touchCount > 0 ) {
			for( int i = 0; i < Input.touchCount; ++i ) {
				if( !IsOnRectObject( Input.GetTouch( i ).fingerId ) )  {
					return false;
				}
			}
			
			return true;
		}
		
		return IsOnRectObject( -1 );
	}

	public bool HasUIInput( int pointerId, bool ignoreTag ) {
		return IsOnRectObject( pointerId, ignoreTag );
	}

	public bool HasUIInput( RectTransform rect ) {

		if( Input.touchCount > 0 ) {
			for( int i = 0; i < Input.touchCount; ++i ) {
				if( !IsOnRectObject( Input.GetTouch( i ).fingerId, rect ) ) {
					return false;
				}
			}

			return true;
		}

		return IsOnRectObject( -1, rect );
	}

	public bool HasInput() {
		return Input.touchCount > 0 || Input.GetMouseButtonDown( 0 ) || Input.GetMouseButton( 0 );
	}

	public bool IsOnRectObject( int id, bool ignoreTag = true ) {
		
		var pointer = GetPointerData( id );
		
		if( pointer != null ) {
			// The pointer is over UI when its pressed, dragged or raycast object has a
			// RectTransform; with ignoreTag, objects tagged IgnoreCamera do not count.
			return CheckForPointer( pointer.pointerPress, ignoreTag ) ||
				CheckForPointer( pointer.pointerDrag, ignoreTag ) ||
				CheckForPointer( pointer.pointerCurrentRaycast.gameObject, ignoreTag );
		}

		return false;
	}

	private bool CheckForPointer( GameObject go, bool ignoreTag = true ) {
		return go != null && go.transform is RectTransform && (!ignoreTag || !go.CompareTag( "IgnoreCamera" ));
	}

	public RaycastResult GetCurrentRaycast() {

		// Uses the first touch when there is one, otherwise the mouse.
		var id = Input.touchCount > 0 ? Input.GetTouch(0).fingerId : -1;

		var pointer = GetPointerData( id );

		if( pointer != null ) {
			return pointer.pointerCurrentRaycast;
		}

		return default(RaycastResult);
	}

	public bool IsOnRectObject( int id, RectTransform rect ) {

		var pointer = GetPointerData( id );

		if( pointer != null ) {
			// Tests the screen position against the rect as it appears on screen.
			return RectTransformUtility.RectangleContainsScreenPoint( rect, pointer.position, pointer.enterEventCamera );
		}

		return false;
	}

	private void Update() {
		
		if( Input.touchCount > 0 ) {
			for( int i = 0; i < Input.touchCount; ++i ) {
				// Each touch is wrapped separately so that an exception in one handler is logged
				// and the remaining touches still raise their events.
				try {
					var touch = Input.GetTouch( i );

					switch( touch.phase ) {
					case TouchPhase.Began:
						onInputStart( touch.fingerId );
						break;
					case TouchPhase.Moved:
						onInput( touch.fingerId );
						break;
					case TouchPhase.Ended:
					case TouchPhase.Canceled:
						onInputEnd( touch.fingerId, touch.phase == TouchPhase.Canceled );
						break;
					}

				} catch( Exception e ) {
					Debug.LogException( e );
				}
			}
			
		} else {
			
			try {
				// On the down frame only the start event fires, because the held check comes after
				// it in the else chain.
				if( Input.GetMouseButtonDown( 0 ) ) {
					onInputStart( -1 );
				} else if( Input.GetMouseButton( 0 ) ) {
					onInput( -1 );
				} else if( Input.GetMouseButtonUp( 0 ) ) {
					onInputEnd( -1, false );
				}
				
			} catch( Exception e ) {
				Debug.LogException( e );
			}
		}


		var isAndroidBackPressed = Input.GetKeyDown( KeyCode.Escape );
		var isWindowsBackPressed = Input.GetKeyDown( "q" );
		if( isAndroidBackPressed || isWindowsBackPressed ) {
			onBackPressed();
		}

		var newOrientation = Input.deviceOrientation;

		// Portrait, face-up and other non-landscape readings are ignored, so the last landscape
		// value is kept.
		if( newOrientation != _orientation ) {
			if( newOrientation == DeviceOrientation.LandscapeLeft || newOrientation == DeviceOrientation.LandscapeRight ) {
				_orientation = newOrientation;
				onOrientationChange( newOrientation );
			}
		}

	}

}
