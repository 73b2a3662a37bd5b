/*
 * Level-up panel that presents the items unlocked at the new farm level one at a time. ApplyObject
 * gathers the unlocked objects plus any level-up reward counts, creates one pooled row per entry
 * asynchronously, and schedules the first step. Each tap on the panel runs DoNextItemAction, which
 * finishes a running fly-in, takes the showcased item (animating products to the HUD) and moves
 * on, or starts the next item. The first dictionary entry is paired with the first row in
 * _transformsList, and the two are removed together. Claim All animates every remaining product,
 * returns all rows to the pool and dismisses the panel.
 */
using System;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class NewFarmLevelPanel : WorldSpacePanel {
    private int _forLevel;
    /// <summary>
    /// Maps each unlocked type to a count, and reward counts overwrite unlock entries of the same
    /// type. Entries are consumed from the front as items are taken.
    /// </summary>
    private Dictionary<Type, int> _unlockedItems;
    private Button _okButton;
    private Text _infoText;
    private Text _subtitle;
    private Button _panelButton;
    private Transform _listContainer;
    private RectTransform _showcase;
    [SerializeField] private ParticleSystem _glow;

    /// <summary>
    /// The product that flies to the HUD when the showcased item is taken; it is null when the item
    /// is not an animatable product.
    /// </summary>
    private ProductCount _nextItem;

    /// <summary>
    /// Non-null while an item is moving into, or sitting in, the showcase; DoNextItemAction uses it
    /// to decide which step comes next.
    /// </summary>
    private TransformInterpolator _ti;
    private Transform _currentItem;
    /// <summary>
    /// Rows in the order their callbacks ran; index 0 is the row paired with the first entry of
    /// _unlockedItems.
    /// </summary>
    private List<Transform> _transformsList = new List<Transform>();

    protected override void Awake() {
        base.Awake();
        _panelButton = transform.GetComponent<Button>();
        _subtitle = transform.Find("Subtitle").GetComponent<Text>();
        _infoText = transform.Find("InfoText").GetComponent<Text>();
        _okButton = transform.Find("ClaimAllButton").GetComponent<Button>();
        Utils.SetListener(_okButton.onClick, ClaimAllAndClose);
        Utils.SetListener(_panelButton.onClick, DoNextItemAction);
        _listContainer = GetComponentInChildren<ScrollRect>().content;
        _showcase = transform.Find("Showcase").transform as RectTransform;
    }

    protected override void ApplyObject(object obj) {
        SetTitle(Utils.GetLocalized("UI.LevelUp"));
        SoundManager.instance.Play("cheerfulMusic", SoundManager.Layer.FOREGROUND, false);
        if (_glow) {
            _glow.Play();
        }

        // obj must be the boxed level number.
        _forLevel = (int) obj;
        _unlockedItems = GameController.farmLevelController.GetUnlockedObjects(_forLevel);
        if (_unlockedItems.Count == 0) {
            Debug.LogError("Nothing to unlock on level " + _forLevel);
            Dismiss(); // disable this UI, should never happen
            return;
        }

        Reward reward = GameController.farmLevelController.GetLevelUpReward(_forLevel);
        if (reward != null) {
            // Reward items are merged in by type, so an already unlocked type takes the reward
            // count: for example, {X: 0} plus a reward of 5 X becomes {X: 5}.
            foreach (ProductCount productCount in reward.items) {
                _unlockedItems[productCount.type] = productCount.count;
            }
        }

        foreach (var kvp in _unlockedItems) {
            // Copied so that each async callback keeps its own entry.
            KeyValuePair<Type, int> kvpCopy = kvp;
            ObjectPool.GetObjectAsync(Prefabs.UI_UNLOCKED_ITEM, delegate(GameObject row) {
                OnCreateRow(row.GetComponent<ListItem>(), kvpCopy);
                row.transform.SetParent(_listContainer, false);
                row.transform.localScale = Vector3.one;
                row.gameObject.SetActive(true);
                _transformsList.Add(row.transform);
            });
        }

        _subtitle.text = string.Format(LanguageManager.Instance.GetTextValue("UI.NewLevelFarmer"), _forLevel);
        _okButton.GetComponentInChildren<Text>().text = LanguageManager.Instance.GetTextValue("UI.ClaimAll");
        _infoText.text = null;
        // The first item is shown automatically after 0.3 s unless a tap comes first; ShowNext
        // cancels this pending call.
        Invoke(DoNextItemAction, 0.3f);
        LockAppearance();
    }

    protected void OnCreateRow(ListItem row, object forObject) {
        row.interactable = true;
        var kvp = (KeyValuePair<Type, int>) forObject;
        UpcomingLevelItemsView.DisplayUnlockedItem(row, kvp.Key, kvp.Value);
        row.onTooltip = null;
    }

    /// <summary>
    /// A tap during the fly-in snaps the item to the showcase, a tap after it takes the item, and
    /// with no item in play a tap starts the next one.
    /// </summary>
    private void DoNextItemAction() {
        if (_ti != null) {
            if (_ti.isTransforming) {
                _ti.Finish();
                _currentItem.position = _showcase.position;
            } else {
                TakeItem();
            }
        } else {
            ShowNext();
        }
    }

    private void ShowNext() {
        CancelInvoke(DoNextItemAction);
        // Does nothing until at least one row has arrived from the pool.
        if (_unlockedItems != null && _unlockedItems.Count > 0 && _transformsList.Count > 0) {
            int count = Utils.ToList(_unlockedItems.Values)[0];
            Type nextType = Utils.ToList(_unlockedItems.Keys)[0];
            _nextItem = CreateItemForAnimation(nextType, count);
            _currentItem = _transformsList[0];
            _currentItem.GetComponent<ListItem>().interactable = false; // disable interaction when animating
            // The row is reparented to the panel while keeping its world position, so it can leave
            // the scroll list and move to the showcase.
            _currentItem.SetParent(transform, true);
            // A square target size whose side equals the showcase height.
            Vector2 targetSizeDelta = Vector2.one * _showcase.rect.height;
            // Moves position and size together over 0.5 seconds along a sigmoidal curve.
            _ti = new TransformInterpolator(_currentItem, new SigmoidalInterpolator(), 0.5f);
            _ti.Transform(
                new TransformInterpolator.PositionInterpolation(_currentItem, _showcase.position),
                new SizeDeltaInterpolation(_currentItem, targetSizeDelta));
            _infoText.text = GetObjectName(nextType);
        }
    }

    /// <summary>
    /// Looks up the name by category, checked in this order; a type that matches none falls back to
    /// its class name.
    /// </summary>
    private string GetObjectName (Type type) {
        if (typeof(Building).IsAssignableFrom(type)) {
            return Building.TypeToName(type);
        }

        if (typeof(Decoration).IsAssignableFrom(type)) {
            return Decoration.TypeToName(type);
        }

        if (typeof(Product).IsAssignableFrom(type)) {
            return Product.FromType<Product>(type).GetName();
        }

        if (typeof(Animal).IsAssignableFrom(type)) {
            return Animal.TypeToName(type);
        }
        return type.Name;
    }

    /// <summary>
    /// After the product is animated, the current entry and row are dropped; the panel then shows
    /// the next item, or clears its state and dismisses shortly afterward when nothing remains.
    /// </summary>
    private void TakeItem() {
        if(_nextItem != null) 
            UIController.hudItemAnimator.AnimateItem(_nextItem, UIController.screenCenter, false, OnProductShow);
        RemoveCurrent();
        if (_unlockedItems.Count > 0) {
            ShowNext();
        }
        else {
            ResetVariables();
            Invoke(Dismiss, 0.05f);
        }
    }

    /// <summary>
    /// Returns null unless the count is positive, the type is a Product and that product has an
    /// animation target; a count of 0, for example, yields null, so nothing flies to the HUD.
    /// </summary>
    private ProductCount CreateItemForAnimation(Type type, int count) {
        if (count > 0 && typeof(Product).IsAssignableFrom(type)) {
            var product = new ProductCount(type, count);
            if (product.product.GetAnimationTarget() != null) {
                return product;
            }
        }
        return null;
    }

    private void OnProductShow(ProductCount pc, Vector3 position) {
        // Shows a toast such as "+5" at the position passed back by the item animator.
        ToastMessage.Create(string.Format("+{0}", pc.count), delegate(ToastMessage t) {
            t.fontSize = 12;
            t.Show(position);
        });
    }

    /// <summary>
    /// The front entry and the front row are removed together to keep them paired.
    /// </summary>
    private void RemoveCurrent() {
        _unlockedItems.Remove(Utils.ToList(_unlockedItems.Keys)[0]);
        _nextItem = null;
        _ti = null;
        _transformsList.RemoveAt(0);
        ObjectPool.Dispose(_currentItem.gameObject);
    }

    /// <summary>
    /// Animates only entries with a positive count that are animatable products; every other entry
    /// is skipped.
    /// </summary>
    private void ClaimAll() {
        foreach (KeyValuePair<Type, int> kvp in _unlockedItems) {
            if (kvp.Value > 0) {
                ProductCount pc = CreateItemForAnimation(kvp.Key, kvp.Value);
                if (pc != null) {
                    UIController.hudItemAnimator.AnimateItem(pc, UIController.screenCenter, false, OnProductShow);
                }
            }
        }
    }

    /// <summary>
    /// Finishes any running fly-in before every remaining row, including the one in the showcase,
    /// is returned to the pool.
    /// </summary>
    private void ClaimAllAndClose() {
        ClaimAll();
        if (_ti != null && _ti.isTransforming) {
            _ti.Finish();
        }

        foreach (Transform transform in _transformsList) {
            ObjectPool.Dispose(transform.gameObject);
        }
        ResetVariables();
        Invoke(Dismiss, 0.05f);
    }

    /// <summary>
    /// Cancelling the pending DoNextItemAction stops the delayed first step from running after the
    /// panel has begun closing.
    /// </summary>
    private void ResetVariables() {
        _unlockedItems.Clear();
        _nextItem = null;
        _ti = null;
        _transformsList.Clear();
        CancelInvoke(DoNextItemAction);
    }

    protected override void OnDismiss() {
        base.OnDismiss();
        if (_glow) {
            _glow.Stop();
        }
    }

    public override bool IsInterruptingPanel() {
        return true;
    }

    public override bool IsPriorityPanel() {
        return true;
    }

    private class SizeDeltaInterpolation : TransformInterpolator.TransformInterpolation {
        private Vector2 _startSize;
        private Vector2 _targetSize;

        /// <summary>
        /// The start size is captured when the interpolation is built, so the lerp begins from the
        /// row's size at that moment.
        /// </summary>
        public SizeDeltaInterpolation(Transform t, Vector2 targetSizeDelta) : base(t) {
            _startSize = rect.sizeDelta;
            _targetSize = targetSizeDelta;
        }

        /// <summary>
        /// factor moves the size from start to target; for example, a start of 100x100, a target of
        /// 200x200 and a factor of 0.5 give 150x150.
        /// </summary>
        public override void Interpolate(float factor) {
            rect.sizeDelta = Vector2.Lerp(_startSize, _targetSize, factor);
        }

        public RectTransform rect {
            get { return _transform as RectTransform; }
        }
    }
}
