/*
 * Vehicle body of a rideable toy. Driving starts the engine and then the movement controller, and
 * stopping the engine also stops movement. Clicks on it are not handled, and its sound key comes
 * from the inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ToyVehicle : Vehicle {
    private ToyVehicleMovementController _controller;

    [SerializeField]
    private string _soundKey;

    protected override void Awake() {
        _controller = GetComponent<ToyVehicleMovementController>();
        base.Awake();
    }

    public void Drive() {
        StartEngine();
        _controller.StartMoving();
    }

    public override void StopEngine() {
        base.StopEngine();
        _controller.StopMoving();
    }

    public override bool OnClick(PointerEventData eventData) {
        return false;
    }

    protected override string GetSoundKey() {
        return _soundKey;
    }
}
