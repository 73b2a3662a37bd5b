/*
 * Shows a storage capacity bar whenever a product goes into storage, moving an arrow across the
 * bar from the storage's old fill level to its new one. AnimateIndicator makes the panel visible,
 * shows the icon of the storage for the product's type and sets the arrow's target.
 * UpdateAnimation then steps the arrow toward that target. Once the arrow arrives, it stops the
 * animation and hides the panel 1.5 seconds later. The "count/capacity" text is refreshed 0.1
 * seconds after each request.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CapacityIndicator : Indicator
{

    private Text _capacityText;
    private Image _storageImage;

    private Image _arrowImage;
    private Image _capacityIndicatorImage;
    private Vector3 _arrowTargetPos;

    private float _barPanelWidth;

    private string _lastStorageName;

    public CapacityIndicator() : base() { }

    protected override void Awake()
    {
        base.Awake();
        _capacityText = transform.Find("Image/CapacityText").GetComponent<Text>();
        _storageImage = transform.Find("Image/StorageSprite").GetComponent<Image>();
        // The bar width is cached once, and every arrow x position is this width times the
        // storage's fill fraction.
        _barPanelWidth = (transform.Find("Image/Panel").GetComponent<RectTransform>()).rect.width;
        _arrowImage = transform.Find("Image/Panel/Arrow").GetComponent<Image>();
        _capacityIndicatorImage = transform.Find("Image").GetComponent<Image>();
    }

    void Hide()
    {
        gameObject.SetActive(false);
    }

    IEnumerator RefreshCapacityText(int count, int capacity)
    {
        yield return new WaitForSeconds(0.1f);
        _capacityText.text = string.Format("{0}/{1}", count, capacity);
    }

    protected override void AnimateIndicator(ProductCount productCount)
    {
        gameObject.SetActive(true);
        // A hide scheduled by an earlier finished animation is cancelled, so the panel stays up
        // while another item arrives.
        CancelInvoke("Hide");

        Storage storage = Storage.ForType(productCount.type);
        UIController.DisplaySprite(string.Format("{0}_icon", storage.name), _storageImage);

        // Silo products also refresh the silo building's own indicator.
        if(typeof(SiloProduct).IsAssignableFrom(productCount.type)) GameController.siloBuilding.RefreshIndicator();

        // On the first request, or when the storage differs from the last one, the arrow and text
        // jump to the level before this collection. For example, with count 30 after collecting 5,
        // capacity 50 and a bar 200 wide, the arrow sits at 200 * 25 / 50 = 100 and the text reads
        // "25/50".
        if (_lastStorageName == null || _lastStorageName != storage.name)
        {
            _lastStorageName = storage.name;
            //when new storage animation shows: arrow and bar
            _arrowImage.transform.localPosition = new Vector3(_barPanelWidth * ((storage.count - productCount.count) * 1f / storage.capacity), _arrowImage.transform.localPosition.y, 0);
            _capacityText.text = string.Format("{0}/{1}", storage.count - productCount.count, storage.capacity);
            StopCoroutine("RefreshCapacityText");

        }

        StartCoroutine(RefreshCapacityText(storage.count, storage.capacity));

        // The target uses the count after collection, so in the same example the arrow moves from
        // 100 to 200 * 30 / 50 = 120.
        _arrowTargetPos = new Vector3(_barPanelWidth * (storage.count * 1f / storage.capacity), _arrowImage.transform.localPosition.y, 0);
    }

    protected override void UpdateAnimation()
    {
        // The arrow moves at most one local unit per call, so how long it takes grows with the
        // distance to travel.
        _arrowImage.transform.localPosition = Vector3.MoveTowards(_arrowImage.transform.localPosition, _arrowTargetPos, 1);

        if (_arrowImage.transform.localPosition == _arrowTargetPos)
        {
            StopAnimation();
            Invoke("Hide", 1.5f);
        }

    }

    public override void Reset()
    {
    }

    protected override bool CanAnimate()
    {
        return true;
    }
}
