/*
 * Shows the farm-level threshold notice. Awake caches the child texts and the image by path.
 * ApplyObject fills them from a ProductCount: the item sprite, the current farm level and an
 * "x"-prefixed count. OnDisable releases the sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelTresholdView : View {

    private ProductCount _tresholdItem;

    private Text _farmLevel;
    private Text _notifText;

    private Image _tresholdItemImage;
    private Text _quantity;

    protected void Awake() {
        _farmLevel = transform.Find("LevelImage/Text").GetComponent<Text>();
        _notifText = transform.Find("InfoText").GetComponent<Text>();
        _tresholdItemImage = transform.Find("ItemImage").GetComponent<Image>();
        _quantity = transform.Find("ItemImage/Quantity").GetComponent<Text>();
    }

    protected override void ApplyObject(object obj) {
        // A direct cast, so anything other than a ProductCount throws here. A count of 3 displays
        // as "x3".
        _tresholdItem = (ProductCount)obj;

        _notifText.text = Utils.GetLocalized("Panel.LevelTreshold");
        UIController.DisplaySprite(_tresholdItem.type, _tresholdItemImage);
        _farmLevel.text = GameController.farmLevel.ToString();
        _quantity.text = $"x{_tresholdItem.count}";
    }

    protected override void OnDisable() {
        base.OnDisable();
        // Releases the sprite shown in ApplyObject before the view goes away.
        UIController.RemoveSprite(_tresholdItemImage);
    }
}
