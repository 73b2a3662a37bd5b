/*
 * Bobs an object up and down around an anchor height on a sine wave and can also spin it, through
 * a coroutine that runs while the component is enabled. The anchor is the local y at Awake or the
 * height passed to SetPosition. Rotation starts enabled only when a rotation speed is set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;


public class HoveringObject : MonoBehaviour {
	[SerializeField] private float _speed = 5f;
	[SerializeField] private float _amplitude = 0.1f;
	[SerializeField] private float _rotationSpeed;
    [SerializeField] private Vector3 _rotationAxis;

	private float _anchorHeight;
	private Coroutine _coroutine;


	public bool rotationEnabled{ get; set; }


	private void Awake() {
		_anchorHeight = transform.localPosition.y;
		rotationEnabled = _rotationSpeed != 0;
	}

	private void OnEnable() {
		_coroutine = StartCoroutine( UpdateHovering() );
	}

	private void OnDisable() {
		StopCoroutine( _coroutine );
		_coroutine = null;
	}

	private IEnumerator UpdateHovering() {
		// Randomize initial offset so several objects are not moving in sync
		var offset = Random.value;
		
		while( gameObject.activeSelf ) {

			if( _speed > 0 ) {

				var pos = transform.localPosition;
				// Example: anchor 1 and amplitude 0.1 keep y between 0.9 and 1.1, while x and z
				// are pinned to 0 every frame.
				pos.y = _anchorHeight + Mathf.Sin( ( Time.time + offset ) * _speed ) * _amplitude;
                pos.x = 0;
                pos.z = 0;
                transform.localPosition = pos;

			}
			
			if( rotationEnabled && _rotationSpeed != 0 ) {
				transform.Rotate( _rotationAxis, _rotationSpeed * Time.deltaTime );
			}
            
            yield return null;
		}
	}

	public void SetPosition( float height ) {
		_anchorHeight = height;
		transform.localPosition = new Vector3 ( 0, _anchorHeight , 0);
	}
}
