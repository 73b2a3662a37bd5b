/*
 * A button that rushes either with gems or by watching an ad. Setting rushWithAds switches the
 * visible icons and decides which callback OnClick invokes. Setting rushPrice writes the price
 * into a TextMesh when the button is 3D and into a UI Text otherwise.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RushConstructionButton : ClickableComponent {

	GameObject _gemImage;
	Transform _watchAdImage;
	Transform _rushPriceText;

	int _rushPrice;
	bool _rushWithAds;

	public System.Action onGemsRushAction;
	public System.Action onAdsRushAction;

	protected override void Awake () {
		base.Awake ();

		_rushPriceText = transform.Find ("RushText");
		// Falls back to a child named "Text" when there is no "RushText".
		if (_rushPriceText == null) {
			_rushPriceText = transform.Find ("Text");
		}

		_gemImage = transform.Find ("GemImage").gameObject;
		_watchAdImage = transform.Find ("WatchAdsImage");
		// The ad image is optional and stays hidden until rushWithAds is set to true.
		if (_watchAdImage != null) {
			_watchAdImage.gameObject.SetActive (false);
		}
	}

	public override bool OnClick (PointerEventData eventData)
	{
		if (_rushWithAds) {
			if (onAdsRushAction != null) {
				onAdsRushAction ();
			} else {
				UnityEngine.Debug.LogError ("You want to use 'watch ads rush mode' but action didn't set!");
			}
		} else {
			if (onGemsRushAction != null) {
				onGemsRushAction ();
			} else {
				UnityEngine.Debug.LogError ("You want to use 'gems rush mode' but action didn't set!");
			}
		}
		// The click is reported as handled even when the matching action is not set.
		return true;
	}

	public int rushPrice {
		get {
			return _rushPrice;
		} set {
			_rushPrice = value;
			if (is3D) {
				_rushPriceText.GetComponent<TextMesh>().text = value.ToString();
			} else {
				_rushPriceText.GetComponent<Text>().text = value.ToString();
			}
		}
	}

	public bool rushWithAds {
		set {
			_rushWithAds = value;
			_gemImage.gameObject.SetActive(!_rushWithAds);
			_rushPriceText.gameObject.SetActive(!_rushWithAds);
			if (_watchAdImage != null) {
				_watchAdImage.gameObject.SetActive(_rushWithAds);
			}
		}
	}

	public bool is3D {
		get {
			// The button counts as 3D when its transform is not a RectTransform, which is why
			// rushPrice writes to a TextMesh there.
			return !(transform is RectTransform);
		}
	}
}
