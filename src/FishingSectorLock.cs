/*
 * Places an obstacle over a fishing sector until the player buys it with land deeds. While the
 * lock stands, the sector's colliders stay off, and resetting or disposing the lock turns them
 * back on. The end of the destroy animation upgrades the sector to level 1. The price scales with
 * the sector's ground area. The saved configuration keeps the sector index and the obstacle model,
 * so a restored lock finds its sector in GameController.fishingSectors and adopts the saved model.
 */
using System.Linq;
using UnityEngine;

public class FishingSectorLock : Obstacle
{
    [SerializeField]
    private FishingSector _fishingSector;

    private ProductCount _price;

    protected override void Awake()
    {
        base.Awake();
        // Cached bounds are dropped so the price below is computed from the sector's current
        // collider.
        _fishingSector.InvalidateBounds();
        _fishingSector.SetCollidersEnabled(false);

        CalculatePrice();
    }

    public override object GetConfiguration()
    {
        return new Config
        {
            fishingSectorIndex = _fishingSector.index,
            obstacles = transform.GetChild(0)
        };
    }

    public override void OnRestoreConfiguration(object configuration)
    {
        base.OnRestoreConfiguration(configuration);

        Config config = (Config)configuration;
        Vector3 localPosition;
        // The lock's own prefab model moves out under the saved model's parent and the saved model
        // becomes the child, with each keeping its local position.
        if (transform.childCount > 0)
        {
            Transform prefabChild = transform.GetChild(0);
            localPosition = prefabChild.localPosition;
            prefabChild.SetParent(config.obstacles.parent, false);
            prefabChild.localPosition = localPosition;
        }
        
        localPosition = config.obstacles.localPosition;
        config.obstacles.SetParent(transform, false);
        config.obstacles.localPosition = localPosition;

        // The sector with the saved index must already be in fishingSectors, which sectors join in
        // OnBeforeMapPlace.
        _fishingSector = GameController.fishingSectors.FirstOrDefault(s => s.index == config.fishingSectorIndex);
        _fishingSector.InvalidateBounds();
        // The colliders come back only if the sector is already repaired.
        _fishingSector.SetCollidersEnabled(_fishingSector.IsRepaired());
        // The lock's collider is now taken from the adopted model.
        _collider = config.obstacles.GetComponentInChildren<Collider>();
        _materialModifier.RefreshMeshes();
        CalculatePrice();
    }

    protected override void OnResetState()
    {
        base.OnResetState();

        _fishingSector.SetCollidersEnabled(true);
    }

    public override bool IsUnlocked()
    {
        return GameController.fisherman.IsRepaired();
    }

    protected override void OnClickWhenLocked()
    {
        UIController.ShowToastMessage(Utils.GetLocalized("UI.RepairFirst", Utils.GetLocalized("Building.Boat")));
    }

    private void CalculatePrice()
    {
        // Transforms are synced to physics first so the bounds match the current positions.
        Utils.PhysicsSyncTransforms();
        Bounds bounds = _fishingSector.GetBounds();
        // The price is one deed per 8 square units of XZ area, rounded: a 12 by 10 sector costs 15
        // deeds.
        _price = new ProductCount(new LandDeed(), Mathf.RoundToInt((bounds.size.x * bounds.size.z) / 8f));
    }

    public override void OnFocusGained()
    {
        base.OnFocusGained();
        ShowHighlight(GetBounds().size);
    }

    public override ProductCount GetResource()
    {
        return new ProductCount(typeof(Experience),
            GameController.parameters.GetParam<int>("Buildings", "FishingSector", Params.EXPERIENCE));
    }

    public override void DestroyAnimation()
    {
        ShowSparkles();
        ObjectPool.GetObjectAsync<GameObject>(Prefabs.PARTICLES_AREA_FOR_SALE, o =>
        {
            o.transform.position = transform.position;
            o.transform.localScale = GetBounds().size;
            // The particle effect is scaled to the lock's bounds and returned to the pool after 3
            // seconds.
            ObjectPool.Dispose(o, 3f);
        });

        Invoke(OnDestroyAnimationEnd, 1f);
    }

    protected override void OnDestroyAnimationEnd()
    {
        base.OnDestroyAnimationEnd();
        // Opening the lock brings the sector to level 1, its first fill slot.
        _fishingSector.UpgradeTo(1);
    }

    public override void Dispose()
    {
        base.Dispose();
        _fishingSector.SetCollidersEnabled(true);
    }

    public override ProductCount GetPrice()
    {
        return _price;
    }

    public override string GetPanelPrefab()
    {
        return Prefabs.UI_FISHING_SECTOR_LOCK_PANEL;
    }

    public override System.Type GetPanelType()
    {
        return typeof(FishingSectorLockPanel);
    }

    private struct Config
    {
        public int fishingSectorIndex;

        public Transform obstacles;
    }
}
