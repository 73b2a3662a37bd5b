/// <summary>
/// Production building that shows its growth in stages. OnProgress maps progress 0..1 to stages
/// 1..GetStageCount() and calls OnStageChanged only when the stage changes; with 4 stages, progress
/// 0.5 gives (int)(1.5)+1 = 2 and 1.0 gives 4. Collecting resets the stage to 0 once production is
/// idle, and watering removes one Water to speed production up.
/// </summary>
public abstract class StagedProductionBuilding : ProductionBuilding {
    private int _stage;

    protected abstract int GetStageCount();
    protected abstract void OnStageChanged(int stage);

    public virtual void CollectCrop(Crop crop) {
        if (_productionController.IsProductReady()) {
            CollectProducedGood();    
        }
    }

    public override void OnProductCollected(Recipe recipe) {
        if (_productionController.IsIdle()) {
            _stage = 0;
        }
    }

    protected override bool ShouldAddBuildingGiftBox() {
        return false;
    }

    public virtual void Water() {
        if (productionController.IsInProduction()) {
            Storage.Remove(typeof(Water), 1);
            productionController.SpeedUp(1f);
        }
    }

    public override void OnProgress(float progress) {
        int stage = (int) (progress * (GetStageCount() - 1)) + 1;
        if (stage != _stage) {
            OnStageChanged(stage);
            _stage = stage;
        }
    }

    public int stage {
        get { return _stage; }
    }

    protected override void OnResetState() {
        base.OnResetState();
        _stage = 0;
    }
}
