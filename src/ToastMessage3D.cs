/*
 * Shows floating world-space toasts. Create takes a pooled prefab, sets its label, and either
 * hides the icon or shows a product sprite before handing the toast to a callback. Show moves the
 * toast two units up, or down onto the given point, with a decelerating interpolator, turning it
 * toward the main camera on each step. Once progress passes 0.3, a second interpolator fades the
 * canvas group alpha to zero. When the movement finishes, the object goes back to the pool.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ToastMessage3D : MonoBehaviour {
    const float ALPHA_THRESHOLD = .3f;
    Image _image;
    Text _text;
    Camera _camera;
	CanvasGroup _canvasGroup;
    TransformInterpolator _transformer;
	ValueInterpolator _alphaTransformer;
	/// <summary>
	/// An alpha of exactly 1 means the fade has not started yet; OnTransformationStep sets it to
	/// 0.99 so it starts the fade only once.
	/// </summary>
	float _alpha = 1;
    
    public static void Create(string text, Action<ToastMessage3D> callback) {
        Create(text, null, callback);
    }
    
    public static void Create(string text, Type productType, Action<ToastMessage3D> callback) {
        ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_TOAST_MESSAGE_3D, (obj) => {
            obj.SetActive(true);
			
            ToastMessage3D toast = obj.GetComponentInChildren<ToastMessage3D>();
            toast._text.text = text;
			
            if(productType == null) {
                toast._image.gameObject.SetActive(false);				
            } else {
                UIController.DisplaySprite(productType, toast._image);				
            }
            callback(toast);
        });
    }
    
    void Awake() {
		_canvasGroup = GetComponent<CanvasGroup>();
        _image = transform.Find("Image").GetComponent<Image>();
        _text = GetComponentInChildren<Text>();
        _camera = Camera.main;
    }
	
	/// <summary>
	/// Stops both interpolators when the object is disabled, for example when it is pooled
	/// mid-animation.
	/// </summary>
	void OnDisable() {
        Utils.StopNull(_transformer);
        Utils.StopNull(_alphaTransformer);
	}
	
    public void Show(Vector3 position) {
		Show(position, true);
	}
	
    public void Show(Vector3 position, bool up) {
		// Resets both the cached alpha and the canvas group alpha to 1, so a reused toast is
		// visible and can fade again.
		OnAlphaChanged(1);
        _transformer = new TransformInterpolator(transform, new DecelerateInterpolator(), 3);
        _transformer.onTransformationStep = OnTransformationStep;
        _transformer.onTransformationEnd = () => ObjectPool.Dispose(gameObject);
        
        // The upper point is 2 world units above the given position; up travels from the position
        // to that point, and down travels the reverse.
        Vector3 upPosition = new Vector3(position.x, position.y + 2, position.z);
		if(up) {
            transform.position = position;
			_transformer.Transform(upPosition, 0);
		} else {
            transform.position = upPosition;
			_transformer.Transform(position, 0);
		}
    }
	
	void OnTransformationStep(float progress) {
			transform.LookAt(_camera.transform);
		// At progress 0.35 with _alpha still 1, the fade starts from 0.99 to 0 over
		// ALPHA_THRESHOLD; later steps see _alpha below 1 and skip this block.
		if(progress > ALPHA_THRESHOLD && _alpha == 1) {
			_alpha = 0.99f;
            _alphaTransformer = new ValueInterpolator(new DecelerateInterpolator(), ALPHA_THRESHOLD);
			_alphaTransformer.Transform(
				new ValueInterpolator.NumberInterpolation(_alpha, 0, OnAlphaChanged));
		}
	}
	
	void OnAlphaChanged(float alpha) {
		_alpha = alpha;
		_canvasGroup.alpha = alpha;
	}
}
