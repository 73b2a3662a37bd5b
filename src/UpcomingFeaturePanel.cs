/*
 * Shows a paged preview of a map object's feature. Locked objects get an OK button; unlocked ones
 * get a repair button with its price. ApplyObject maps a Fisherman to the boat, builds the page
 * list with SetImagesStrings, resets to page 0 and picks the title. RefreshContent draws a page
 * and shows the arrows, which call OnPageChanged. Repair spends the building's repair price before
 * repairing and dismissing, and OnDisable releases the displayed sprite.
 */
using SmartLocalization;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpcomingFeaturePanel : Panel {
    protected Button    _okButton;
    protected Button    _valueButton;
    Image   _currencyIcon;
    Text    _amount;
    protected Image     _image;
    Text    _description;
    Button  _arrowLeft;
    Button  _arrowRight;
    int                _pageIndex;
    /// <summary>
    /// Each pair holds an image-name suffix in value1 and a description localization key in value2.
    /// </summary>
    List<Pair<string, string>> _featureImages;

    protected override void Awake() {
        base.Awake();
        _image      = transform.Find("Wrapper/Image").GetComponent<Image>();
        _okButton   = transform.Find("Wrapper/OKButton").GetComponent<Button>();
        Utils.SetListener(_okButton.onClick, Dismiss);

        _valueButton = transform.Find("Wrapper/ValueButton").GetComponent<Button>();
        Utils.SetListener(_valueButton.onClick, Repair);
        
        _description = transform.Find("Wrapper/Description").GetComponent<Text>();
        _arrowLeft   = transform.Find("Wrapper/ArrowLeft").GetComponent<Button>();
        _arrowRight  = transform.Find("Wrapper/ArrowRight").GetComponent<Button>();

        Utils.SetListener(_arrowLeft.onClick, () => {
            OnPageChanged(-1);
        });
        
        Utils.SetListener(_arrowRight.onClick, () => {
            OnPageChanged(1);
        });
        
        _currencyIcon= _valueButton.transform.Find("Icon").GetComponent<Image>();
        _amount      = _valueButton.GetComponentInChildren<Text>();
    }

    protected override void ApplyObject(object obj) {
        var mapObject = obj as MapObject;

        if (mapObject is Fisherman) {
            // A Fisherman is shown through the boat, so its unlock state, title and pages come
            // from the boat.
            mapObject = GameController.boat;
        } 

        _arrowLeft.GetComponent<ButtonTransitionAnimator>().SetPulseEnabled(true);
        _arrowRight.GetComponent<ButtonTransitionAnimator>().SetPulseEnabled(true);
        // The page list is rebuilt and the index reset on every ApplyObject, so a reused panel
        // starts at the first page.
        _pageIndex = 0;
        
        SetImagesStrings(mapObject);
        
        // Locked objects show only the OK button; unlocked ones show only the repair button.
        var unlocked = mapObject.IsUnlocked();
        _okButton.gameObject.SetActive(!unlocked);
        _valueButton.gameObject.SetActive(unlocked);
        string mapObjectName = LanguageManager.Instance.GetTextValue("Building." + mapObject.GetType().Name);

        RefreshContent(_pageIndex);
        // A Mine always gets the upcoming-feature title, and a locked object gets the unlock-level
        // title. An unlocked Building gets the repair title, with its price on the value button.
        // Any other unlocked object keeps whatever title was set before.
        if (mapObject is Mine) {
            SetTitle(string.Format(LanguageManager.Instance.GetTextValue("UI.UpcomingFeature"), mapObjectName));
        } else if (!mapObject.IsUnlocked()) {
            SetTitle(string.Format(LanguageManager.Instance.GetTextValue("UI.BuildingUnlocksAtLevel"), mapObjectName, mapObject.GetFarmMinLevel()));
        } else if (mapObject is Building) {
            var building = mapObject as Building;

            SetTitle(Utils.GetLocalized("Quests.Task.RepairBuilding", mapObjectName));
            var price = building.GetRepairPrice();
            UIController.DisplaySprite(price.type, _currencyIcon);
            _amount.text = price.count.ToString();
        }
    }
    
    void RefreshContent(int pageNumber) {
        // pageNumber must be a valid index into _featureImages.
        var pair = _featureImages[pageNumber];
        // For a Tractor, page 0 loads Sprites/Renders/GameFeature-Tractor1 and the description key
        // Feature.Tractor.Fields.
        SetGraphic(string.Format("Sprites/Renders/GameFeature-{0}", pair.value1));
        _description.text = Utils.GetLocalized(pair.value2);

        // With two pages, page 0 hides the left arrow and shows the right one; a single page hides
        // both.
        _arrowLeft.gameObject.SetActive(_featureImages.Count > 0 && pageNumber > 0);
        _arrowRight.gameObject.SetActive(_featureImages.Count > 0 && pageNumber < _featureImages.Count - 1);
    }

    void OnPageChanged(int value) {
        // Arrow presses pass -1 or +1. The index changes and the page is redrawn only when the
        // bounds check passes.
        if ((_pageIndex + value <= _featureImages.Count) && (_pageIndex + value >= 0)) {
            _pageIndex += value;
            RefreshContent(_pageIndex);
        } 
    }

    public void SetGraphic(string name) {
        UIController.DisplaySprite(name, _image);
    }
    
    void Repair() {
        // Repair reads _object, which is the original object passed in; a Fisherman is repaired
        // as the boat, matching ApplyObject.
        var building = (_object is Fisherman ? GameController.boat : _object) as Building;
        // The building is repaired only when Spend succeeds; otherwise the panel stays open.
        if (building.GetRepairPrice().Spend()) {
            building.Repair(false);
            _valueButton.gameObject.SetActive(false);
            Dismiss();
        }
    }
    
    protected override void OnDisable() {
        base.OnDisable();
        // The panel's image sprite is released through UIController whenever the panel is
        // disabled.
        UIController.RemoveSprite(_image, false);
    }

    void SetImagesStrings(MapObject mo) {
        _featureImages = new List<Pair<string, string>>();

        if (mo is Tractor) {
            _featureImages.Add(new Pair<string, string>("Tractor1", "Feature.Tractor.Fields"));
            _featureImages.Add(new Pair<string, string>("Tractor2", "Feature.Tractor.Orders"));
        } else if (mo is EventsBoard) {
            _featureImages.Add(new Pair<string, string>("EventsBoard1", "Feature.EventsBoard.Events"));
            _featureImages.Add(new Pair<string, string>("EventsBoard2", "Feature.EventsBoard.Competitions"));
        } else if (mo is TrainStation) {
            _featureImages.Add(new Pair<string, string>("TrainStation1", "Feature.TrainStation.Cargo"));
            _featureImages.Add(new Pair<string, string>("TrainStation2", "Feature.TrainStation.Rewards"));
        } else if (mo is AdsPoint || mo is RoadsideShop) {
            _featureImages.Add(new Pair<string, string>("RoadsideShop", "Feature.RoadsideShop.Description"));
        } else {
            // Any other type gets one page named after its class. A Mine, for example, gives the
            // image suffix Mine and the key Feature.Mine.Description.
            _featureImages.Add(new Pair<string, string>(mo.GetType().Name, string.Format("Feature.{0}.Description", mo.GetType().Name)));
        }
    }
}
