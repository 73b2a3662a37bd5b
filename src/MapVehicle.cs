/*
 * Base for map vehicles the player can start. Starting or stopping the engine moves all colliders
 * between the idle and active layers. After each switch, the pathfinding graph is updated over the
 * vehicle's bounds. Subclasses choose the layers and write and read saved state.
 */
using UnityEngine;
using Pathfinding;
using UnityEngine.EventSystems;



public abstract class MapVehicle : Vehicle, SerializableObject {
    [SerializeField] protected Collider[] _colliders = new Collider[0];

    protected int _mapVehicleLayer;
    protected int _vehicleLayer;


    protected override void Awake() {
	    base.Awake();
	    // Layers come from virtual getters called in Awake, so subclass overrides apply. A boat,
	    // for example, uses WaterVehicle for both layers.
	    _mapVehicleLayer = GetIdleLayer();
	    _vehicleLayer = GetActiveLayer();
	    // An empty collider list falls back to every collider in the children.
	    if (_colliders.Length == 0) {
		    _colliders = GetComponentsInChildren<Collider>();
	    }

	    SetCollisionLayer(_mapVehicleLayer);
    }


    protected virtual int GetIdleLayer() {
        return LayerMask.NameToLayer("MapVehicle");
    }

    protected virtual int GetActiveLayer() {
        return LayerMask.NameToLayer("Vehicle");
    }

    public override void StartEngine() {
        base.StartEngine();
        SetCollisionLayer(_vehicleLayer);
        UpdateGraph();
    }

    public override void StopEngine() {
        base.StopEngine();
        SetCollisionLayer(_mapVehicleLayer);
        UpdateGraph();
    }

    protected void UpdateGraph() {
        // The graph is updated only within the vehicle's bounds, so paths there reflect its new
        // collision layer.
        Map.UpdateMapGraph(new GraphUpdateObject(GetBounds()));
    }


	public virtual Bounds GetBounds() {
        return Utils.GetBounds(gameObject);
    }

    protected void SetCollisionLayer(int layer) {
    	Utils.ForEach(_colliders, c => c.gameObject.layer = layer);
    }

    protected int currentCollisionLayer => engineOn ? _vehicleLayer : _mapVehicleLayer;

    public abstract void WriteState(ES2Writer writer);

	public abstract void ReadState(StateReader reader);
}
