/*
 * Shows collectible products in a recycled list, with one tab per category, a badge on each tab
 * and an unlocked count in the header. A tab change applies the view again. GetList picks the
 * product type from the current tab, sorts the products and refreshes the header count, and
 * CollectibleListItem.Decorate then draws each row. A product counts as seen once its row is
 * reused for another product or the view is disabled; this clears its waiting flags and refreshes
 * the badges.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class CollectiblesView : RecyclerListView {
  /// <summary>
  /// These are tab indices. GetList maps each one to a product type, and RefreshBadges expects tab
  /// i to match COLLECTIBLES_CATEGORIES[i].
  /// </summary>
  public const int COLLECTIBLE_BUILDINGS = 0;
  public const int COLLECTIBLE_GLASSES = 1;
  public const int COLLECTIBLE_HATS = 2;
  public const int COLLECTIBLE_TOYS = 3;

  Type _currentCategory;
  TabGroup _tabs;
  Text _unlockedCollectiblesText;

  protected override void Awake() {
    base.Awake();
    _tabs = transform.Find("Header/Categories").GetComponent<TabGroup>();
    _tabs.onTabChanged = new Action<CheckableButton, int>(OnTabChanged);
    _unlockedCollectiblesText = transform.Find("Header/UnlockedCount").GetComponent<Text>();
  }

  protected override void ApplyObject(object obj) {
    base.ApplyObject(obj);
    // The base class applies the object first, and then the title, badges and scroll position are
    // refreshed.
    GetComponentInParent<Panel>().SetTitle(Utils.GetLocalized("Panel.Collectibles.Title"));
    RefreshBadges();
    ScrollToUnclaimed();
  }

  public void ScrollToUnclaimed() {
    // Finds the first row of the current category whose stored metadata is non-zero and scrolls to
    // it; if nothing matches, the scroll position is kept.
    int index = Utils.IndexOf(((ListAdapter<object>)layout.adapter).items, (item) => {
      return _currentCategory.IsAssignableFrom(item.GetType()) &&
        Storage.collectibles.GetMetadata(item.GetType()) > 0;
    });
    if (index >= 0) {
      layout.ScrollToPosition(index, true);
    }
  }
    
  void OnTabChanged(CheckableButton b, int index) {
    // The tab index is passed on, but GetList reads the selected tab from _tabs.current instead.
    ApplyObject(index);
  }

  protected override System.Collections.IEnumerable GetList(object obj) {
    int selectedTab = _tabs.current;
    _currentCategory = CollectiblesStorage.COLLECTIBLES_CATEGORIES[0];

    // When no tab is selected, the first category and the building list are used.
    if (selectedTab >= 0) {
      _currentCategory = CollectiblesStorage.COLLECTIBLES_CATEGORIES[selectedTab];
    }

    switch (selectedTab) {
      case COLLECTIBLE_BUILDINGS:
        return GetList<BuildingCollectible>();
      case COLLECTIBLE_GLASSES:
        return GetList<Glasses>();
      case COLLECTIBLE_HATS:
        return GetList<Hat>();
      case COLLECTIBLE_TOYS:
        return GetList<Toy>();
      default:
        return GetList<BuildingCollectible>();
    }
  }

  public void RefreshBadges() {
    for (int i = 0; i < _tabs.buttonCount; i++) {
      (_tabs.GetButton(i) as BadgedButton).badge = CollectiblesStorage.GetCollectiblesWaitingForAction(CollectiblesStorage.COLLECTIBLES_CATEGORIES[i]).ToString();
    }
  }

   List<T> GetList<T>() where T : CollectibleProduct {
    List<T> list = Storage.GetProducts<T>();
    // This is true when T is BuildingCollectible or one of its base types, so buildings get their
    // own ordering.
    if (typeof(T).IsAssignableFrom(typeof(BuildingCollectible))) {
      list.Sort(new CollectibleProduct.BuildingCollectibleComparer<T>());
    } else {
      list.Sort(new CollectibleProduct.TypeComparer<T>());
    }
    RefreshUnlockedCount(list);
    return list;
  }

  void RefreshUnlockedCount<T>(List<T> list) where T : CollectibleProduct {
    int count = list.Where(cp => cp.IsUnlocked()).Count();
    // For example, 3 unlocked out of 7 gives 42.86, which rounds to 43; the format string receives
    // the percentage, the count and the total in that order.
    int percentage = Mathf.RoundToInt((count * 100f) / list.Count);
    _unlockedCollectiblesText.text = string.Format(Utils.GetLocalized("Panel.Collectibles.Unlocked"), percentage, count, list.Count);
  }

  protected override string GetRowPrefabName() {
    return Prefabs.UI_COLLECTIBLE_LIST_ITEM;
  }

  protected override void OnCreateRow(ListItem row, object forObject) {
    CollectibleProduct cp = (CollectibleProduct)forObject;
    row.GetComponent<CollectibleListItem>().Decorate(cp, cp.IsRevealed(), false);
  }

  protected override void UpdateRow(ListItem item) {
    OnCreateRow(item, item.tagObject);
  }

  /// <summary>
  /// When a reused row is about to show a different product, the product it showed before is marked
  /// as seen.
  /// </summary>
  protected override void OnBeforePopulate(ListItem item, object forObject) {
    var cp = (CollectibleProduct)item.tagObject;
    if (cp != null && cp != forObject) {
      AutoMark(item as ClickableCollectibleListItem);
    }
  }

  void AutoMark(ClickableCollectibleListItem item) {
    var cp = item.tagObject as CollectibleProduct;
    if (cp != null && cp.IsWaitingForAction()) {
      // Both waiting flags are cleared together, and then the badges and the row are redrawn.
      Storage.collectibles.RemoveMetadata(cp.GetType(), Storage.Metadata.WAITING_FOR_REVEAL | Storage.Metadata.WAITING_FOR_COLLECT);
      RefreshBadges();
      UpdateRow(item);
    }
  }

  protected override void OnDisable() {
    // Every row still in the container is marked as seen before the base class disables the view.
    foreach (Transform t in listContainer) {
      ClickableCollectibleListItem ci = t.GetComponent<ClickableCollectibleListItem>();
      AutoMark(ci);
    }
    base.OnDisable();
  }

  protected override bool UpdateSelf() {
    return false;
  }
}
