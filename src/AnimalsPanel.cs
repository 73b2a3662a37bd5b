/*
 * Lists the farm's animals in a sortable table and shows the farm-love reward state above it.
 * GetList copies GameController.animals, sorts the copy with the shared static _comparer and takes
 * one selfie texture per animal in that same order, so UpdateRow can pick each row's avatar by
 * item.index. ApplyObject shows exactly one of three reward sub-panels based on the
 * FarmLoveController, and LazyUpdate keeps the countdown on the inactive sub-panel current. Header
 * buttons swap the comparer and rebuild the panel. Selfie textures are destroyed whenever the list
 * is rebuilt or the panel is disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class AnimalsPanel : ListViewPanel
{

    /// <summary>
    /// Each value is bound to one header button in Awake and selects the comparer that OnSort
    /// installs.
    /// </summary>
    public enum SortMode {
        TYPE,
        NAME,
        LOVE,
        STATUS,
    }

    private Button _previousButton;
    private Sprite _selectedSprite;
    private Transform _rewardActivePanel;
    private Text _lastFarmHappinessText;
    private Transform _rewardImage;
    private Button _claimButton;

    private Transform _rewardInactivePanel;
    private Text _timeLeftText;
    private ProgressBar _treasureProgressBar;

    private Transform _rewardNotClaimedYetPanel;
    private Text _infoText;
    
    private FarmLoveController _loveController;

    /// <summary>
    /// Holds one selfie per animal, in the same order as the sorted list from GetList; these
    /// textures belong to this panel and are destroyed by ClearSelfies.
    /// </summary>
    private List<Texture2D> _selfies = new List<Texture2D>();

    /// <summary>
    /// Set only while the active-reward sub-panel is shown; ClaimReward uses it to choose between
    /// dismissing and rebuilding.
    /// </summary>
    private Type _rewardType;

    protected override void Awake() {
        base.Awake();
        _selectedSprite = Sprites.GetSprite("Wrapper/Sprites/UI/btn_checked");
        _rewardActivePanel = transform.Find("Wrapper/RewardPanel/RewardActivePanel");
        _lastFarmHappinessText = _rewardActivePanel.transform.Find("LastHappiness").GetComponent<Text>();
        _rewardImage = _rewardActivePanel.transform.Find("RewardImage");
        _claimButton = _rewardActivePanel.transform.Find("ClaimButton").GetComponent<Button>();
        _claimButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("Panel.Claim");
        Utils.SetListener(_claimButton.onClick, ClaimReward);

        _rewardInactivePanel = transform.Find("Wrapper/RewardPanel/RewardInactivePanel");
        _timeLeftText = _rewardInactivePanel.transform.Find("TimeLeft").GetComponent<Text>();
        _treasureProgressBar = _rewardInactivePanel.transform.Find("ProgressBar").GetComponent<ProgressBar>();
        _treasureProgressBar.SetFormatter(new ProgressBar.PercentFormatter());

        _rewardNotClaimedYetPanel = transform.Find("Wrapper/RewardPanel/NotYetPanel");
        _infoText = _rewardNotClaimedYetPanel.transform.Find("Info").GetComponent<Text>();
        Button hint = _rewardNotClaimedYetPanel.transform.Find("InfoButton").GetComponent<Button>();
        hint.onClick.AddListener(delegate { UIController.instance.ShowLoveHintPanel(this); });

        // there will be the info panel about love
        Button loveInfoButton = transform.Find("Wrapper/Header/InfoButton").GetComponent<Button>();
        Utils.SetListener(loveInfoButton.onClick, delegate { UIController.instance.ShowLoveHintPanel(this); });

        // The sort buttons are wired only when the prefab has a Labels row; without it the list
        // keeps whatever comparer is current.
        if (transform.Find("Wrapper/Labels")) {
            SetOnClickListener(
                transform.Find("Wrapper/Labels/TypeButton").GetComponent<Button>(), SortMode.TYPE);
            SetOnClickListener(
                transform.Find("Wrapper/Labels/NameButton").GetComponent<Button>(), SortMode.NAME);
            SetOnClickListener(
                transform.Find("Wrapper/Labels/LoveButton").GetComponent<Button>(), SortMode.LOVE);
            SetOnClickListener(
                transform.Find("Wrapper/Labels/ProgressButton").GetComponent<Button>(), SortMode.STATUS);
        }
        _loveController = GameController.farmLoveController;
    }

    /// <summary>
    /// Claims through the love controller, then closes the panel if a reward chest was on show,
    /// otherwise rebuilds it so the sub-panels reflect the new state.
    /// </summary>
    private void ClaimReward() {
        _loveController.ClaimReward();
        if (_rewardType != null) {
            Dismiss();
        } else {
            Recreate();
        }
    }

    protected override void ApplyObject(object obj) {
        SetTitle(Utils.GetLocalized("Panel.AnimalsPanel.Title"));
        base.ApplyObject(obj);
        // The three sub-panels are mutually exclusive: active reward (reward active and a type
        // exists), countdown (a type exists but the reward is not active) and not-yet (no type).
        // For example, rewardActive false with a non-null type shows only the countdown panel.
        bool rewardActive = _loveController.IsRewardActive();
        var rewardType = _loveController.GetRewardType();
        bool rewardAvailable = rewardType != null;
        _rewardActivePanel.gameObject.SetActive(rewardActive && rewardAvailable);
        _rewardInactivePanel.gameObject.SetActive(!rewardActive && rewardAvailable);
        _rewardNotClaimedYetPanel.gameObject.SetActive(!rewardAvailable);
        if (rewardAvailable)
        {
            if(rewardActive) {
                _lastFarmHappinessText.text = string.Format("{0}: {1}%",
                    LanguageManager.Instance.GetTextValue("Panel.AnimalsPanel.LastHappiness"),
                    GameController.farmLoveController.lastFarmHappiness);
                _rewardType = _loveController.GetRewardType();
                // The reward image slot holds at most the previous chest image, which is returned
                // to the pool before a new one is parented in.
                if (_rewardImage.childCount > 0) {
                    ObjectPool.Dispose(_rewardImage.GetChild(0).gameObject);
                }
                if (_rewardType != null) {
                    _rewardImage.gameObject.SetActive(true);
                    TreasureChest.GetImage(_rewardType).transform.SetParent(_rewardImage, false);
                    _claimButton.GetComponent<ButtonTransitionAnimator>().SetPulseEnabled(true);
                } else {
                    _rewardImage.gameObject.SetActive(false);
                }
            } else {
                RefreshTimeLeft(_loveController.GetTimeToDailyReward());
                _treasureProgressBar.SetProgress(_loveController.farmHappiness);
                // One marker per reward entry; the callback labels it with the entry's heart count
                // and chest icon, hooks its tooltip, and returns the heart count to
                // PaintTresholds.
                _treasureProgressBar.PaintTresholds(Prefabs.UI_DAILY_REWARD_TRESHOLD,
                    _loveController.rewards.Count, delegate (RectTransform t, int index) {
                        var value = _loveController.rewards[index];
                        int heartAmount = value.value1;
                        Type chestType = value.value2;
                        var button = t.GetComponent<LabeledButton>();
                        button.label = heartAmount.ToString();
                        UIController.DisplaySprite(chestType, button.icon);
                        // index is captured per marker, so each tooltip reads its own reward
                        // entry.
                        button.onTooltip = delegate { OnChestPointer(button, index); };
                        return heartAmount;
                    });
            }
        } else {
            _infoText.text = LanguageManager.Instance.GetTextValue("Panel.AnimalsPanel.CollectMoreHearts");
        }
    }

    /// <summary>
    /// Builds the tooltip from the reward entry: the localized chest name, the heart requirement
    /// formatted into UI.GetForHearts, and the time left until the next daily reward.
    /// </summary>
    private void OnChestPointer(Button b, int index) {
        RectTransform rect = b.transform as RectTransform;
        int num = _loveController.rewards[index].value1;
        Type value = _loveController.rewards[index].value2;
        Tooltip.Show(rect, LanguageManager.Instance.GetTextValue(value.ToString()),
            string.Format(LanguageManager.Instance.GetTextValue("UI.GetForHearts"), num),
            string.Format("{0} {1}", 
                Utils.HoursMinutesAndSeconds(_loveController.GetTimeToDailyReward()),
                LanguageManager.Instance.GetTextValue("UI.Left")));
    }

    private void RefreshTimeLeft(TimeSpan span) {
        _timeLeftText.text
            = string.Format("{0}: {1}", LanguageManager.Instance.GetTextValue("Panel.NextChestIn"), 
                Utils.HoursMinutesAndSeconds(span));
    }

    /// <summary>
    /// Each button captures its own sortMode, so OnSort receives the mode of the header that was
    /// clicked.
    /// </summary>
    private void SetOnClickListener (Button button, SortMode sortMode) {
        button.onClick.AddListener(delegate { OnSort(button, sortMode); });
    }

    /// <summary>
    /// Static, so the chosen order is shared by every AnimalsPanel and kept after the panel closes;
    /// it starts as type order.
    /// </summary>
    private static AnimalComparer _comparer = new TypeComparer();

    /// <summary>
    /// Base for the sort orders; GetName supplies the text that OnSort writes onto the clicked
    /// header.
    /// </summary>
    private abstract class AnimalComparer : IComparer<FarmAnimal> {
        public abstract int Compare(FarmAnimal x, FarmAnimal y);
        public abstract string GetName();
    }

    private class TypeComparer : AnimalComparer {
        public override int Compare(FarmAnimal x, FarmAnimal y) {
            // Pets come before other animals; otherwise animals are ordered by their runtime class
            // name, so a class named Chicken sorts before one named Cow.
            if (x is Pet && !(y is Pet)) return -1;
            if (!(x is Pet) && y is Pet) return 1;
            return x.GetType().Name.CompareTo(y.GetType().Name);
        }
        public override string GetName() {
            return "Animal";
        }
    }

    private class NameComparer : AnimalComparer {
        public override int Compare(FarmAnimal x, FarmAnimal y) {
            return x.animalName.CompareTo(y.animalName);
        }
        public override string GetName() {
            return "Name";
        }
    }

    private class LoveComparer : AnimalComparer {
        public override int Compare(FarmAnimal x, FarmAnimal y) {
            // Ascending, so the animal with the least love comes first.
            return x.love.CompareTo(y.love);
        }
        public override string GetName() {
            return "Love";
        }
    }

    private class ProgressComparer : AnimalComparer {
        public override int Compare(FarmAnimal x, FarmAnimal y) {
            // The arguments are passed as (y, x), so higher production progress sorts first: x at
            // 0.8 and y at 0.3 gives Compare(0.3, 0.8) = -1, putting x ahead. Producing animals
            // come before non-producing ones, and non-producing animals tie with each other.
            if (x is ProducingAnimal && y is ProducingAnimal) {
                return AnimalsPanel.Compare(((ProducingAnimal) y).productionController.productionProgress, ((ProducingAnimal) x).productionController.productionProgress);
            }
            if (x is ProducingAnimal) {
                return -1;
            }
            if (y is ProducingAnimal) {
                return 1;
            }
            return 0;
        }
        public override string GetName() {
            return "Status";
        }
    }

    /// <summary>
    /// Replaces the shared comparer, relabels the clicked header, moves the highlight sprite from
    /// the previous header to this one and calls Recreate. GetList reads _comparer, so the new
    /// order applies the next time the list is built.
    /// </summary>
    private void OnSort(Button button, SortMode mode) {
        switch (mode) {
        case SortMode.TYPE: _comparer = new TypeComparer();
            break;
        case SortMode.NAME: _comparer = new NameComparer();
            break;
        case SortMode.LOVE: _comparer = new LoveComparer();
            break;
        case SortMode.STATUS: _comparer = new ProgressComparer();
            break;
        }
        button.GetComponentInChildren<Text>().text = _comparer.GetName();
        if (_previousButton != null) {
            // Clearing overrideSprite restores the previous header's normal look, so only one
            // header stays highlighted.
            _previousButton.image.overrideSprite = null;
        }
        button.image.overrideSprite = _selectedSprite;
        _previousButton = button;
        Recreate();
    }

    public override void OnItemClick(ListItem item) {
        var animal = item.tagObject as FarmAnimal;
        UIController.instance.ShowAnimalInfoPanel(animal, this);
    }

    protected override void UpdateRow(ListItem item) {
        var animal = item.tagObject as FarmAnimal;
        // Depends on _selfies having been filled in the same order as the list rows.
        item.GetCachedComponent<RawImage>("Avatar").texture = _selfies[item.index];
        item.GetCachedComponent<Text>("Name").text = animal.animalName;
        item.GetCachedComponent<ToggleBar>("Hearts").SetLevel(animal.love);
        var statusBar = item.GetCachedComponent<ProgressBar>("StatusBar");
        // Only producing animals show a status bar, which is filled with production progress and
        // labelled with the time left.
        if (animal is ProducingAnimal) {
            statusBar.gameObject.SetActive(true);
            var producingAnimal = animal as ProducingAnimal;
            statusBar.SetProgress(producingAnimal.productionController.productionProgress);
            statusBar.text = producingAnimal.FormatProductionTimeLeft();
        } else {
            statusBar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing while the panel is hidden. While the countdown panel is active, a time to the
    /// daily reward of exactly zero triggers Refresh so the panel can switch sub-panels; otherwise
    /// only the countdown text is updated.
    /// </summary>
    protected override void LazyUpdate() {
        if (!IsShowing())
            return;

        base.LazyUpdate();
        if (_rewardInactivePanel.gameObject.activeSelf)
        {
            TimeSpan nextReward = _loveController.GetTimeToDailyReward();
            if (nextReward.TotalSeconds == 0)
            {
                Refresh();
            } else
            {
                RefreshTimeLeft(nextReward);
            }
        }
    }

    /// <summary>
    /// Three-way comparison used by ProgressComparer, returning +1, -1 or 0; for example,
    /// Compare(0.3f, 0.8f) is -1.
    /// </summary>
    private static int Compare(float l, float r)
    {
        if (l > r)
        {
            return +1;
        } else if(l < r)
        {
            return -1;
        } else
        {
            return 0;
        }
    }

    private static int Compare(int l, int r)
    {
        if (l > r)
        {
            return +1;
        }
        else if (l < r)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Old selfies are destroyed first, so _selfies holds exactly one texture per animal for this
    /// build, in sorted order. The animal list is copied so that sorting does not reorder
    /// GameController.animals.
    /// </summary>
    protected override IEnumerable GetList (object obj) {
        ClearSelfies();
        var list = new List<FarmAnimal>(GameController.animals);
        list.Sort(_comparer);
        foreach (FarmAnimal animal in list) {
            _selfies.Add(animal.GetSelfie());
        }
        return list;
    }

    /// <summary>
    /// Frees the selfie textures when the panel is disabled; GetList creates them again on the next
    /// build.
    /// </summary>
    protected override void OnDisable() {
        base.OnDisable();
        ClearSelfies();
    }

    void ClearSelfies() {
        foreach (Texture2D texture in _selfies) {
            Destroy(texture);
        }
        _selfies.Clear();
    }

    protected override void OnCreateRow(ListItem row, object forObject) {
        UpdateRow(row);
    }

    protected override string GetRowPrefabName() {
        return Prefabs.UI_ANIMAL_LIST_ITEM;
    }
}
