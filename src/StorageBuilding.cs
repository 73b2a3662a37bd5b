/*
 * Base for buildings backed by a Storage. It reads per-level upgrade cost rates from remote params
 * and, after load, raises capacity to the minimum for the current level. UpgradeCapacity adds
 * levelBonus capacity and moves the model up one level every STORAGE_MODEL_UPGRADE_EVERY_LEVEL
 * upgrades. The upgrade count is derived from capacity alone, so capacity determines both the
 * model level and the next cost.
 */
using System;
using UnityEngine;

public abstract class StorageBuilding : Building {
    protected float _upgradeWoodPerLevel;
    protected float _upgradeStonesPerLevel;
    protected float _upgradeOtherPerLevel;

    public abstract Storage GetStorage();
    public virtual void RefreshIndicator() {
    }

    protected override void Awake() {
        base.Awake();

        // The handler is registered in Awake and unregistered in OnDestroy, so it lives exactly as
        // long as the object.
        Events.Register(RefreshNotification, GameEvent.Type.PRODUCT_COLLECTED, GameEvent.Type.PRODUCT_REMOVED);
    }


    protected override void OnDestroy() {
        base.OnDestroy();

        Events.Unregister(RefreshNotification, GameEvent.Type.PRODUCT_COLLECTED, GameEvent.Type.PRODUCT_REMOVED);
    }

    protected override void InitRemoteProperties() {
        base.InitRemoteProperties();

        _upgradeWoodPerLevel = Params.GetGeneralGameParam<float>("STORAGE_UPGRADE_WOOD_PER_LEVEL");
        _upgradeStonesPerLevel = Params.GetGeneralGameParam<float>("STORAGE_UPGRADE_STONE_PER_LEVEL");
        _upgradeOtherPerLevel = Params.GetGeneralGameParam<float>("STORAGE_UPGRADE_OTHER_PER_LEVEL");
    }

    protected override void OnGameLoaded() {
        base.OnGameLoaded();

        // Capacity is adjusted only for the current player's own farm and only upward; a larger
        // saved capacity is kept.
        if (GameController.playerManager.IsCurrentPlayerMe()) {
            int minCapacity = GetMinCapacityForLevel();
            Storage storage = GetStorage();
            if (storage.capacity < minCapacity) {
                storage.IncreaseCapacityBy(minCapacity - storage.capacity);
            }
        }
    }

    protected override void OnPanelShown(Panel p) {
        CameraController.instance.FocusOnTarget(transform.position, p.GetScreenFreeSpace());
    }

    public override Type GetPanelType() {
        return typeof(StorageInfoPanel);
    }

    public override string GetPanelPrefab() {
        return Prefabs.UI_STORAGE_INFO_PANEL;
    }

    public override int GetMaxModelLevel() {
        return 5;
    }

    public override bool IsFurtherUpgradePossible() {
        return true;
    }

    public void UpgradeCapacity() {
        GetStorage().IncreaseCapacityBy(capacityPerUpgrade);
        RefreshIndicator();

        int level = GetBuildingLevelForCapacity();
        // A level change swaps the model through UpgradeTo; otherwise the upgrade is marked with
        // fireworks and a bounce.
        if (level != currentLevel) {
            UpgradeTo(level);
        } else {
            ShowFireworks();
            Bounce();
        }

        Events.Trigger(GameEvent.Type.STORAGE_CAPACITY_INCREASED, this);
    }

    public override bool IsReadyForUpgrade(int toLevel) {
        return IsUnlocked() && GetUpgradeIngredients().TrueForAll(i=>i.CanSpend());
    }

    private int GetBuildingLevelForCapacity() {
        // Example: with a model step of 3, seven upgrades give 7/3+1 = 3, capped by GetMaxLevel.
        return Mathf.Min(GetMaxLevel(), (UpgradesCount() / Values.STORAGE_MODEL_UPGRADE_EVERY_LEVEL) + 1); 
    }

    private int GetMinCapacityForLevel() {
        int originalCapacity = Building.GetParameter<int>(GetType(), Params.CAPACITY);
        // This inverts the level rule. Level 3 with a step of 3 and 10 capacity per upgrade needs
        // base + 2*3*10 = base + 60.
        return originalCapacity + (currentLevel - 1)*Values.STORAGE_MODEL_UPGRADE_EVERY_LEVEL*capacityPerUpgrade;
    }

    protected int UpgradesCount() {
        int originalCapacity = Building.GetParameter<int>(GetType(), Params.CAPACITY);
        int currentCapacity = GetStorage().capacity;

        // Example: a base of 50, a capacity of 80 and 10 per upgrade give 3; integer division
        // drops any partial step.
        return (currentCapacity - originalCapacity)/capacityPerUpgrade;
    }

    public int capacityPerUpgrade {
        get {
            return levelBonus;
        }
    }

    public int capacityAtNextLevel {
        get {
            return GetStorage().capacity + capacityPerUpgrade;
        }
    }
}
