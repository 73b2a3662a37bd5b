/*
 * Traffic car steered by its NPCVehicleMovementController. Drive routes it to a random road entry
 * with a DISPOSE destination and starts the engine. After loading, the engine restarts if the car
 * is active and still moving. Clicks are never handled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class NPCVehicle : Vehicle {
    private NPCVehicleMovementController _controller;

    protected override void Awake() {
        _controller = GetComponent<NPCVehicleMovementController>();
        base.Awake();
    }

    protected override void OnGamePostLoad() {
        base.OnGamePostLoad();
        // After loading, only cars that are active and still moving get their engine restarted.
        if (gameObject.activeSelf && _controller.isMoving) {
            StartEngine();
        }
    }

    public void Drive() {
        _controller.FollowPath(GameController.map.GetRandomRoadEntry(), Waypoint.Destination.DISPOSE);
        StartEngine();
    }

    public override bool OnClick(PointerEventData eventData) {
        return false;
    }

    public NPCVehicleMovementController movement => _controller;

    protected override string GetSoundKey() {
        return "carEngine";
    }
}
