/*
 * Speech bubble anchored to a farm visitor's model. When given an object, it chooses the localized
 * name of the active promo's category and animates a randomly picked localized line with that name
 * inserted.
 */
using UnityEngine;
using UnityEngine.UI;

public class PromoGuyBubble : FloatingBubble {

	private string _currentPromoItemsName;
	private TextSpeechAnimator _text;

	protected override void Awake() {
		base.Awake();
		_text = GetComponentInChildren<TextSpeechAnimator>();
		dismissOutside = false;
		ignoreGlobalBehaviour = true;
	}

	protected override void ApplyObject(object obj) {
		base.ApplyObject(obj);

		_currentPromoItemsName = GameController.promoGuyStand.eventController.activePromo.IsDecorationsPromo()
			? Utils.GetLocalized("Product.Decorations")
			: Utils.GetLocalized("Product.TreasureChests");

		// Random.Range with int arguments excludes its upper bound, so only keys Text1 to Text5
		// are used.
		_text.Animate(string.Format(Utils.GetLocalized("PromoGuy.Text" + Random.Range(1, 6)), _currentPromoItemsName));
	}

	protected override Transform GetAnchor(object obj) {
		return (obj as FarmVisitor).visitorModel.transform;
	}
}
