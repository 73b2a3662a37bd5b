/*
 * Shows one shared tooltip next to a UI element. Every Show variant goes through Create, which
 * dismisses the current tooltip, fetches the pooled prefab asynchronously, positions it next to
 * the anchor, and then lets the variant fill in a title, a subtitle and one kind of body: plain
 * text, a row of ingredient icons, or a custom pooled view, with an optional storage count. While
 * enabled, the tooltip listens for the end of input and dismisses itself then, returning itself
 * and any custom view to the pool.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Tooltip : MonoBehaviour {
    /// <summary>
    /// Points at the latest tooltip; Create sets it, while Dismiss and DismissCurrent clear it.
    /// </summary>
    public static Tooltip current;

    Transform _content;
    
    Text _title;
    Text _subtitle;
    Transform _icons;
    Text _text;
	Image _storageIcon;
	Text _storageQuantityText;
	GameObject _customView;

    public static void Show(RectTransform anchor, string title, string text, string subtitle = null) {
        Show(anchor, title, text, subtitle, null, null);
    }

    public static void Show(RectTransform anchor, string title, string text, string subtitle, Type product, Action<Tooltip> callback = null) {
        Create(anchor, (t) => {			
            t._icons.gameObject.SetActive(false);
            t._text.gameObject.SetActive(true);
			
			t.DisplayStorageCount(product);
			
            t.title = title;
            t.text = text;
            t.subtitle = subtitle;
            t.gameObject.SetActive(true);
            current = t;
			
            if(callback != null) {
                callback(t);
			}
        });
    }

	/// <summary>
	/// Plain text is hidden here; the body is the custom view, which arrives from the pool in a
	/// separate asynchronous fetch.
	/// </summary>
	public static void ShowWithCustomView(RectTransform anchor, string title, string viewPrefab, string subtitle, Action<GameObject> viewCallback) {
		Create(anchor, (t) => {
			t._icons.gameObject.SetActive(false);
			t._text.gameObject.SetActive(false);
			t.DisplayStorageCount(null);
			
			t.title = title;
			t.subtitle = subtitle;
			
			t.SetCustomView(viewPrefab, viewCallback);

			t.gameObject.SetActive(true);
			current = t;
		});
	}
    
    public static void ShowIngredientsTooltip(RectTransform anchor, string title, string subtitle, Type producedType, params Ingredient[] ingredients) {
        // Each index is formatted from the matching ingredient, so itemCount equals the length of
        // the ingredients array.
        Show(anchor, title, subtitle, ingredients.Length, (i, t) => {
            FormatIngredient(ingredients[i], t);
        }, producedType);
    }
    
    public static void Show(RectTransform anchor, string title, string subtitle, int itemCount, Action<int, Transform> formatter, Type producedType = null) {
        Create(anchor, (t) => {        
            t._text.gameObject.SetActive(false);
            t.title = title;
            t.subtitle = subtitle;
			
			t.DisplayStorageCount(producedType);
			
            Transform container = t._icons;
            container.gameObject.SetActive(true);
            
            // Items are requested from the creator by index, and RemoveUnused is called only after
            // the loop has requested every index for this tooltip.
            PrefabInstanceCreator creator = 
                new PrefabInstanceCreator(
                    container,
                    Prefabs.UI_PRODUCTION_INGREDIENT,
                    true);
            for(int i = 0; i < itemCount; i++) {
                // Copies the loop variable, because a C# for loop shares one i across iterations
                // and a delayed callback would otherwise see itemCount.
                int index = i;
                creator.GetInstance(index, (item) => {
                    formatter(index, item);
                });
            }
            creator.RemoveUnused();
        });	
    }
    
    static void FormatIngredient(Ingredient ingredient, Transform item) {
        UIController.DisplaySprite(ingredient.type, item.GetComponentInChildren<Image>());
        Text itemText = item.GetComponentInChildren<Text>();
        itemText.text = ingredient.FormatCount();
        // A count is drawn in the negative colour when HasEnough is false, and in the normal dark
        // text colour otherwise.
        itemText.color = !ingredient.HasEnough() 
            ? Colors.NEGATIVE 
            : Colors.TEXT_DEFAULT_DARK;
    }
    
    static void Create(RectTransform anchor, Action<Tooltip> callback) {
        // The previous tooltip is dismissed before the asynchronous fetch, not when the new one
        // arrives.
        DismissCurrent();
        ObjectPool.GetObjectAsync<GameObject>("Prefabs/UI/Tooltip", (o) => {
			o.SetActive(true);
            current = o.GetComponent<Tooltip>();
            RectTransform rectTransform = o.transform as RectTransform;
            PositionOnScreen(rectTransform, anchor);
            
            callback(current);  
        });
    }
    
    static void PositionOnScreen(RectTransform tooltip, RectTransform anchor) {
        // Places the tooltip in the anchor's space first: half the anchor's width to the right, at
        // the anchor's z, with scale and rotation reset.
        tooltip.SetParent(anchor, false);
        tooltip.anchoredPosition = new Vector2(anchor.rect.size.x / 2, 0);
        tooltip.localPosition = new Vector3(tooltip.localPosition.x, tooltip.localPosition.y, anchor.localPosition.z);
        tooltip.localScale = Vector3.one;
        tooltip.rotation = Quaternion.identity;
        
        // Reparenting to the canvas without the false flag keeps the world position computed
        // above; the tooltip is then clamped to the canvas pixel rect.
        tooltip.SetParent(UIController.canvas.transform);
        
        Utils.FitInRect(tooltip, UIController.canvas.pixelRect);
    }
    
    public static void DismissCurrent() {
        if(current != null) {
            current.Dismiss();
            current = null;
        }
    }
    
    void Awake() {
        _title = transform.Find("Title").GetComponent<Text>();
        _subtitle = transform.Find("Subtitle").GetComponent<Text>();
        _icons = transform.Find("Content/Icons");
        _text = transform.Find("Content/Text").GetComponent<Text>();
        _content = transform.Find("Content");
		_storageIcon = transform.Find("StorageImage").GetComponent<Image>();
		_storageQuantityText = _storageIcon.transform.GetComponentInChildren<Text>();
    }
    
    void OnEnable() {
        // A subscription is added on every enable, and Dismiss removes it.
        InputModule.onInputEnd += OnInputEnd;
    }

	void SetCustomView(string prefab, Action<GameObject> viewCallback) {
		ObjectPool.GetObjectAsync<GameObject>(prefab, (go) => {
			SetCustomView(go);
			viewCallback(go);
		}, (o) => isShowing);
	}

	void SetCustomView(GameObject view) {
		_customView = view;
		_customView.transform.SetParent(_content, false);
		_customView.SetActive(true);
	}

	public void DisplayStorageCount(Type productType) {
		// The storage icon is hidden when there is no product; otherwise it shows the barn icon
		// and the current stored count.
		_storageIcon.gameObject.SetActive(productType != null);
		
		if(productType != null) {
			UIController.DisplaySprite("barn_color_icon", _storageIcon);
			// The count is read once when the tooltip is shown and is not refreshed afterwards.
			_storageQuantityText.text = Storage.GetCount(productType).ToString();
		}
	}
	
    /// <summary>
    /// Pools the custom view first, so it does not go back with the tooltip's hierarchy, then pools
    /// the tooltip, unsubscribes from input and clears current.
    /// </summary>
    public void Dismiss() {
		if(_customView != null) {
			ObjectPool.Dispose(_customView);
			_customView = null;
		}
        ObjectPool.Dispose(gameObject);
        InputModule.onInputEnd -= OnInputEnd;
        current = null;
    }
    
    /// <summary>
    /// Any end of input dismisses the tooltip, whether or not it was canceled.
    /// </summary>
    void OnInputEnd(int pointerId, bool canceled) {
        Dismiss();
    }
    
    public string title {
        set {
            _title.text = value;
        }
    }
    public string subtitle {
        set {
            _subtitle.text = value;
        }
    }
    public string text {
        set {
            _text.text = value;
        }
    }
	public Image storageIcon {
		get {
			return _storageIcon;
		}
	}
	public string storageText {
		set {
			_storageQuantityText.text = value;
		}
	}
    /// <summary>
    /// Checks only activeSelf, so a tooltip under an inactive parent still counts as showing.
    /// </summary>
    public bool isShowing {
        get {
            return gameObject.activeSelf;
        }
    }
}
