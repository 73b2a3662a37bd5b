using UnityEngine;
using FullSerializer;

/// <summary>
/// An instance of Boat is produced on user's map. Clicking on the decoration build vehicle.
/// </summary>
public class Boat : VehicleBuilding, UnlockableFeature
{
    /// <summary>
    /// Kept from Awake so a load can put the boat back in place.
    /// </summary>
    private Vector3 _initialPosition;

    public FishingBoat fishingBoat { get { return _vehicle as FishingBoat; } }

    protected override void Awake()
    {
        base.Awake();
        _initialPosition = transform.position;
    }

    protected override void ApplyStaticShadow(Transform root, string shadowName = null, bool castsLongShadow = true)
    {
        base.ApplyStaticShadow(root, Prefabs.SHADOW_SQUARE, castsLongShadow);
    }

    protected override void SetupVehicle(MapVehicle vehicle)
    {
        FishingBoat fb = vehicle as FishingBoat;
        fb.AttachToInputPanel(UIController.boatPanel);
    }

    protected override void OnRepairStarted()
    {
        base.OnRepairStarted();

        // Starting boat repair also repairs the fisherman if he is still at level zero.
        if (GameController.fisherman.currentLevel == 0)
        {
            GameController.fisherman.Repair(false);
        }
    }

    protected override void OnRepairFinished()
    {
        base.OnRepairFinished();

        // to avoid features interfere with this section on initial repair
        if(GameController.playerManager.IsCurrentPlayerMe() && isGameLoaded)
        {
            ShowFishingHint();
        }
    }

    public override void OnConstructionFinished()
    {
        base.OnConstructionFinished();
        // Completes the fisherman's construction when the boat is finished.
        if (GameController.fisherman.constructionController.GetProgress() < 1f)
        {
            GameController.fisherman.constructionController.RushConstruction(null);
        }
    }

    public override void ReadState(StateReader reader)
    {
        base.ReadState(reader);

        // we need to reset position to avoid errors
        transform.position = _initialPosition;
    }

    protected override void OnObjectUnlocked(bool duringGameplay)
    {
        base.OnObjectUnlocked(duringGameplay);

        if(duringGameplay)
        {
            ShowFishingHint();
        }
    }

    private void ShowFishingHint()
    {
        // Show fishing hint panel using a little delay to make sure all UI pushes are processed
        UIController.instance.Invoke(delegate {
            CameraController.instance.FocusOnTarget(gameObject, 0, 1f);
            UIController.instance.ShowFishingHintPanel(null, true);
        }, 2f);
    }
}
