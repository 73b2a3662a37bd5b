/*
 * Turns left-button input into taps and double taps for a listener, and Update must be called once
 * per frame. A press asks the listener whether to track the gesture and stores the press position,
 * and held frames add up the pointer's travel. On release, a double tap is reported when the
 * release comes within the timeout of the last tap and near the previous press; otherwise a tap is
 * reported if the travel stayed under the touch slop.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class GestureDetector {

	public interface GestureListener {
		bool OnStartGesture();
		bool OnTap();
		bool OnDoubleTap();
	}

	private GestureListener _listener;
	private Vector3 _downPosition;
	private Vector3 _previousDownPosition;
	private float _doubleTapSlop = Utils.CmToPx( 1f );
	private float _doubleTapTimeout = 0.5f;
	private float _totalPointerDistance;
	private Vector3 _previousInput;
	private float _tapTime;
	private bool _isRecognizingGesture;


	public GestureDetector( GestureListener listener ) {
		_listener = listener;
	}

	public void Update() {

		if( Input.GetMouseButtonDown( 0 ) ) {
			_isRecognizingGesture = _listener.OnStartGesture();

			_totalPointerDistance = 0;
			_previousDownPosition = _downPosition;
			_downPosition = Input.mousePosition;
			_previousInput = _downPosition;

		} else if( _isRecognizingGesture && Input.GetMouseButtonUp( 0 ) && _downPosition != Vector3.zero ) {

			if( Time.time - _tapTime <= _doubleTapTimeout && Vector3.Distance( _previousDownPosition, Input.mousePosition ) < _doubleTapSlop ) {

				_listener.OnDoubleTap();

			} else if( _totalPointerDistance < Utils.GetTouchSlopTolerance() ) {

				_listener.OnTap();
				_tapTime = Time.time;
			}

		} else if( _isRecognizingGesture && Input.GetMouseButton( 0 ) ) {

			_totalPointerDistance += Vector3.Distance( _previousInput, Input.mousePosition );
			_previousInput = Input.mousePosition;

		}

	}

	public void Stop() {
		// Zeroing the press position makes the next release count as no gesture until a new press
		// arrives.
		_downPosition = Vector3.zero;
	}

}
