/*
 * Animates scaffolding around a building under construction. Attach stores the building and waits
 * for its model. Show then parents and scales the scaffold to the building footprint and slides it
 * up. OnConstructionProgress lifts the model from below ground as progress runs from 0 to 1.
 * Finish sinks the scaffold, returns it to the pool and seats the model at zero.
 */
using UnityEngine;

public class Scaffolding : Handler {
    private Transform _model;
    private Transform _skeleton;
    private float _skeletonHeight;
    
    private Building _building;
    private Vector3 _modelPosition;
    private float _buildingHeight;

    protected virtual void Awake() {
        _model = transform.GetChild(0);
        _skeleton = _model.GetChild(0);
        _skeletonHeight = _skeleton.GetComponent<MeshRenderer>().bounds.size.y;
    }

    public void Attach(Building building) {
        _building = building;

        // Show needs the building's bounds and model, so it is deferred until the model exists.
        RunWhen(Show, () => building.model != null);
    }

    private void Show() {
        Bounds bounds = _building.GetBounds();
        _buildingHeight = bounds.size.y;

        _modelPosition.y = -_buildingHeight;

        transform.SetParent(_building.transform, false);
        transform.position = new Vector3(bounds.center.x, 0, bounds.center.z);

        Vector3 sector = _building.GetDimensionInSectors();
        transform.localScale = new Vector3(sector.x, 2f, sector.z);

        _model.localPosition = Vector3.down * transform.localScale.y;
        new TransformInterpolator(_model).Transform(new TransformInterpolator.LocalPositionInterpolation(_model, Vector3.zero));
        _skeleton.localPosition = new Vector3(0, -_skeletonHeight, 0);
        // Example: a building height of 3 with a y scale of 2 and a skeleton height of 2 gives a
        // target of 1.5 - 2 = -0.5. Any result above 0 is clamped to 0.
        Vector3 target = new Vector3(0, Mathf.Min(0, _buildingHeight / transform.localScale.y - _skeletonHeight), 0);
        new TransformInterpolator(_skeleton).Transform(new TransformInterpolator.LocalPositionInterpolation(_skeleton, target));
    }

    private void OnDisable() {
        _building = null;
    }

    public void OnConstructionProgress(float progress) {
        if (_building != null && _building.model != null) {
            // At progress 0 the model sits a full building height below its parent, and at 1 it
            // sits at 0. A height of 4 at progress 0.5 puts it at -2.
            _modelPosition.y = -_buildingHeight + _buildingHeight * progress;
            _building.model.transform.localPosition = _modelPosition;
        }
    }

    public void Finish() {
        TransformInterpolator transformInterpolator = new TransformInterpolator(_model, 
            new AccelerateInterpolator(2f), 
            (1 / 2f));

        transformInterpolator.onTransformationEnd = () => {
            ObjectPool.Dispose(gameObject);
        };
        transformInterpolator.Transform(_model.position + Vector3.down * transform.localScale.y);

        _building.model.transform.localPosition = Vector3.zero;
    }
}
