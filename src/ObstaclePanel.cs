/*
 * Floating panel for an obstacle: it keeps the obstacle, lists the product its price needs, and,
 * when an item is dropped on its frame, tries to pay and starts the obstacle's removal.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObstaclePanel : FloatingPanel {
	protected Obstacle _obstacle;
	protected Image _productIcon;
	protected Text _productCount;

	protected override void ApplyObject(object obj) {
		// _obstacle is set before the base call; AreaForSalePanel reads it right after
		// base.ApplyObject.
		_obstacle = obj as Obstacle;
		base.ApplyObject(obj);
	}

	protected override Transform CreateContentView() {
		return null;
	}

	protected virtual string GetPrefab() {
		return "Prefabs/UI/Floating/ObstaclePanelContent";
	}

	protected override RecyclerAdapter GetAdapter(int category) {
		Product product = _obstacle.GetPrice().product;
		ProductActionAdapter adapter = new ProductActionAdapter(product);
		adapter.showTooltips = true;
		return adapter;
	}

	/// <summary>
	/// Always returns false. dropResult becomes DROPPED because Unlock returns true.
	/// </summary>
	protected override bool OnFrameEnter(DragObject item) {
		bool ok = Unlock();
		item.dropResult = ok ? DragObject.DropResult.DROPPED : DragObject.DropResult.CANCELLED;
		return false;
	}

	public bool Unlock() {
		ProductCount price = _obstacle.GetPrice();
		ProductCount resource = _obstacle.GetResource();
		// The price is spent, removal is started and the panel is dismissed only inside this
		// callback passed to TryToUseIngredients.
		IngredientsManager.TryToUseIngredients(this, new Ingredient[] { new Ingredient(price.product, price.count) }, () => {
            price.Spend();
            _obstacle.BeginDestroy();
            Dismiss();
        });
		return true;
	}

    protected override bool IsPointerOnFocusedObject(Vector3 location) {
        return base.IsPointerOnFocusedObject(location) ||
            Utils.GetScreenRect(_defaultDropTarget).Contains(location);
    }
}
