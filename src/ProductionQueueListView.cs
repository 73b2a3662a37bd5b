/*
 * Lists a queued production building's slots as rows. Row instances are reused by index, and extra
 * rows are removed. An expander slot shows a rush button priced at the next slot price; buying it
 * grows the queue and rebuilds the list. ShowcaseItem previews a recipe in the first free row
 * without adding it to the queue. onLayout fires whenever the view's rect dimensions change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ProductionQueueListView : View {

	protected QueuedProductionBuilding _building;

	public event System.Action onLayout;

	protected void OnRectTransformDimensionsChange() {
		if (onLayout != null) {
			onLayout();
		}
	}

	public void Refresh(object obj) {
		ApplyObject(obj);
	}

	protected override void ApplyObject(object obj) {
		_building = obj as QueuedProductionBuilding;
		// The creator reuses child instances by index, and RemoveUnused drops the surplus left
		// after the queue shrinks.
		PrefabInstanceCreator iCreator = new PrefabInstanceCreator(transform, GetRowPrefabName(), true);
		List<ProductionSlot> queue = _building.productionController.productionQueue;
		for(int i = 0; i < queue.Count; i++) {
			ProductionSlot slot = queue[i];
			// The slot is copied into a per-iteration local, so each callback refreshes its own
			// row.
			iCreator.GetInstance(i, t => RefreshRow(t.GetComponent<ListItem>(), slot));
		}
		iCreator.RemoveUnused();
		// The parent layout is rebuilt immediately so row sizes are valid within the same frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent as RectTransform);
	}

	protected override bool UpdateSelf() {
		return false;
	}

	protected string GetRowPrefabName() {
		return "Prefabs/UI/ProductionQueueItem";
	}

	void RefreshRow(ListItem item, ProductionSlot productionSlot, bool isShowcase=false) {
		Image frame = item.GetCachedComponent<Image>("Frame");
		Image productIcon = item.GetCachedComponent<Image>("Product");
		Image waitingIcon = item.GetCachedComponent<Image>("Waiting");
		RushButton expandButton = item.GetCachedComponent<RushButton>("ExpandButton");
		expandButton.gameObject.SetActive(productionSlot.isExpander);
		frame.gameObject.SetActive(!productionSlot.isExpander);
		if(productionSlot.isExpander) {
			expandButton.onRush = BuyNewSlot;
			expandButton.rushPriceAmount = _building.GetNextProductionSlotPrice();
		}
		if(productionSlot.recipe != null) {
			// In showcase mode the product icon shows without the waiting icon.
			waitingIcon.gameObject.SetActive(!isShowcase);
			productIcon.gameObject.SetActive(true);
			UIController.DisplaySprite(productionSlot.recipe.product.type, productIcon);
		} else {
			productIcon.gameObject.SetActive(false);
			waitingIcon.gameObject.SetActive(false);
		}
	}

	void BuyNewSlot(ProductCount price) {
		_building.productionController.IncreaseProductionQueueSize();
		// Reapplying the building rebuilds the rows for the enlarged queue.
		ApplyObject(_building);
	}

	public void ShowcaseItem(Recipe recipe) {
		int freeSlots = _building.productionController.GetFreeProductionSlotsCount();
		int capacity = _building.productionController.GetCapacity();
		if(freeSlots > 0) {
			// The row used is at capacity minus free slots. For example, capacity 4 with 1 free
			// slot gives child 3.
			ListItem item = transform.GetChild(capacity - freeSlots).GetComponent<ListItem>();
			RefreshRow(item, new ProductionSlot { recipe=recipe }, true);
		}
	}
}
