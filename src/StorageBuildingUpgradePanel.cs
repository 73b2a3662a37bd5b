/*
 * Shows a storage building's fill against its capacity and upgrades that capacity once the
 * required ingredients are available. ApplyObject must run before the Get* overrides and the
 * upgrade actions, because they all read the building it stores. Upgrading goes through
 * IngredientsManager, whose callback DoUpgrade removes the ingredients, raises capacity, closes
 * the panel and refreshes the parent.
 */
using UnityEngine;


public class StorageBuildingUpgradePanel : CapacityUpgradePanel
{

    private StorageBuilding _selectedBuilding;
    private ProgressBar _capacity = null;

    protected override void Awake()
    {
        base.Awake();
        // The progress bar is found by a fixed child path; if the prefab lacks it, Find returns
        // null and this line throws.
        _capacity = transform.Find("Wrapper/Indicator/CapacityPanel").GetComponentInChildren<ProgressBar>();
        _capacity.SetFormatter(new ProgressBar.SlashFormatter(_capacity));
    }

    protected override void ApplyObject(object obj)
    {
        // The cast yields null for any other object type, and the next line would then throw.
        _selectedBuilding = obj as StorageBuilding;
        int storageCapacity = _selectedBuilding.GetStorage().capacity;
        _capacity.maxValue = storageCapacity;
        _capacity.SetProgress(_selectedBuilding.GetStorage().count);
        base.ApplyObject(obj);
    }

    /// <summary>
    /// After a purchase, wakes the storage of that type and collects the missing count with its
    /// animation. The parent is refreshed only when the building has become ready to upgrade.
    /// </summary>
    void OnIngredientPurchased(Ingredient ingredient)
    {
        Storage.ForType(ingredient.type).AwakeForceMode();
        new ProductCount(ingredient.type, ingredient.MissingCount()).CollectAndAnimate();
        Refresh();
        if (_selectedBuilding.IsReadyForUpgrade())
        {
            _parent.Refresh();
        }
    }

    protected override void UpgradeCapacity()
    {
        IngredientsManager.TryToUseIngredients(this, _selectedBuilding.GetUpgradeIngredients(), DoUpgrade);
    }

    private void DoUpgrade()
    {
        // Ingredients leave storage before the capacity rises, and then the panel closes so the
        // parent can show the new state.
        RecipesManager.RemoveIngredientsFromStorage(_selectedBuilding.GetUpgradeIngredients());
        _selectedBuilding.UpgradeCapacity();
        Dismiss();
        _parent.Refresh();
    }

    protected override int GetCapacity()
    {
        return _selectedBuilding.GetStorage().capacity;
    }

    protected override int GetUpgradedCapacity()
    {
        return _selectedBuilding.capacityAtNextLevel;
    }

    protected override string GetCapacityIconName()
    {
        // For example, a storage named Barn gives Barn_icon.
        return string.Format("{0}_icon", _selectedBuilding.GetStorage().name);
    }
}
