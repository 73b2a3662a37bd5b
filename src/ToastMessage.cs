/*
 * Shows pooled on-screen toast text. The static Create overloads fetch a toast prefab from the
 * pool asynchronously, set its text and font size, and add it to a shared queue that holds at most
 * ten toasts. They then pass the toast to a callback, which for Show calls the instance Show. Show
 * parents the toast to a canvas, plays an upward or downward animation, and waits for the text
 * alpha to reach zero before removing the toast from the queue and returning it to the pool. Text,
 * size and colour go to a TextMeshPro component when Awake finds one, otherwise to a legacy Text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ToastMessage : Handler {
	public const int MAX_MESSAGES_ON_SCREEN = 10;
	
	/// <summary>
	/// The queue is shared by every toast and is in creation order; OnAnimationEnd takes the head,
	/// so it expects toasts to finish in the order they were created.
	/// </summary>
	static Queue<ToastMessage> _visibleMessages = new Queue<ToastMessage>();
    Text _text;
	TextMeshProUGUI _textPro;
	new Animation _animation;
		
	public static void Show(string text) {
		Show(text, 
			Camera.main.ViewportToScreenPoint(Vector3.one / 2));
	}
	
	public static void Show(string text, Vector3 position) {
		Create(text, (ToastMessage t) => 
			t.Show(position));
	}

	public static void ShowBonus(string text, Vector3 position, Action<ToastMessage> callback) {
		Create(Prefabs.UI_BONUS_TOAST, text, null, callback);
	}

	public static void Create(string text, Action<ToastMessage> callback) {
		Create(text, null, callback);
	}
	
	public static void Create(string text, Sprite image, Action<ToastMessage> callback) {
		Create(Prefabs.UI_TOAST_MESSAGE, text, image, callback);
	}
	
	static void Create(string prefab, string text, Sprite image, Action<ToastMessage> callback) {
		ObjectPool.GetObjectAsync<GameObject>(prefab, (obj) => {
			ToastMessage tempToast = obj.GetComponent<ToastMessage>();
			tempToast.text = text;
			tempToast.fontSize = 8;
			
			// When ten toasts are already queued, the oldest is removed and pooled early (unless
			// it is already destroyed) before the new one joins, so the count never exceeds ten.
			if(_visibleMessages.Count >= MAX_MESSAGES_ON_SCREEN) {
				ToastMessage currentMessage = _visibleMessages.Dequeue();
				
				if(!Utils.IsDestroyed(currentMessage)) {
					currentMessage.Dispose();
				}					
			}
			_visibleMessages.Enqueue(tempToast);
			callback(tempToast);
		});
	}

    void Awake() {
        _text = GetComponentInChildren<Text>(true);
		_textPro = GetComponentInChildren<TextMeshProUGUI>(true);
		_animation = GetComponentInChildren<Animation>();
    }
	
	public void Show(Vector3 position) {
		Show(position, true);
	}
	
	public void Show(Vector3 position, bool up) {
		Show(position, up, UIController.canvas);
	}
	
	public void Show(Vector3 position, bool up, Canvas parent) {	
		// A z above 1 in magnitude is treated as a world point and converted to canvas space;
		// anything else is used directly as a screen position. For example, Show(text) passes the
		// viewport centre converted to screen space, whose z is 0.5, so no conversion happens.
		if(Mathf.Abs(position.z) > 1f) {
			position = UIController.WorldToCanvasPoint(position, parent);
		}
		// Restores the default colour, replacing whatever colour a pooled toast kept from its last
		// fade.
		color = Colors.TEXT_DEFAULT_LIGHT;
		transform.SetParent(parent.transform, false);
		transform.position = position;
		// Moves the toast to the last sibling so it draws above the canvas's other children.
		transform.SetAsLastSibling();
	
		gameObject.SetActive(true);
		if(up) {
			_animation.Play("ShowToastMessage");
		} else {
			_animation.Play("ShowToastMessageDown");
		}
		
		// The toast's end is tied to the text alpha reaching exactly zero, not to an animation
		// event; OnAnimationEnd is passed along with that condition.
		RunWhen(OnAnimationEnd, () => color.a == 0);
		
		// Clamps the toast so it stays inside the parent canvas's pixel rect.
		Utils.FitInRect(transform as RectTransform, parent.pixelRect);
	}
	
	/// <summary>
	/// Removes the queue head on the assumption that it is this toast; a mismatch is only logged,
	/// and this toast still returns itself to the pool.
	/// </summary>
	public void OnAnimationEnd() {
		ToastMessage deq = _visibleMessages.Dequeue(); 
		
		if(deq != this) {
			Debug.LogWarning("Dequeued object doesn't match 'this'");
		}
		Dispose();
	}
	
	void Dispose() {
		ObjectPool.Dispose(gameObject);
	}
    
    /// <summary>
    /// This property and the two below use the component Awake found: TextMeshPro if present,
    /// legacy Text otherwise.
    /// </summary>
    public int fontSize {
        get {
            return _textPro != null ? (int)_textPro.fontSize : _text.fontSize;
        }
        set {
            if(_textPro != null) {
				_textPro.fontSize = value;
			} else {
                _text.fontSize = value;
            }
        }
    }
    public string text {
        get {
            return _textPro != null ? _textPro.text : _text.text;
        }
        set {
            if(_textPro != null) {
                _textPro.text = value;
            } else {
                _text.text = value;
            }
        }
    }
    public Color color {
        get {
            return _textPro != null ? _textPro.color : _text.color;
        }
        set {
            if(_textPro != null) {
                _textPro.color = value;
            } else {
                _text.color = value;
            }
        }
    }
}
