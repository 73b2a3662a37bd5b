/*
 * Marks an entry point on a map prefab and exposes it at ground level, with its enclosing
 * MapObject and bounds. Awake must run before entryPoint is read, because it resolves the entry
 * transform.
 */
using UnityEngine;

/// <summary>
/// Generic component for prefab entry points and "floors".
/// </summary>
public class RestPoint : MonoBehaviour
{
    private MapObject _parent;
    [SerializeField]
    private Transform _entry;
    [SerializeField]
    private bool _canStand;
    [SerializeField]
    private bool _hasEntrance = true;

    public Vector3 entryPoint
    {
        get
        {
            var position = _entry.position;
            // Flattens to ground height, so an entry at (3, 2, 5) yields (3, 0, 5).
            position.y = 0;
            return position;
        }
    }

    public MapObject parent
    {
        get { return _parent; }
    }

    public bool isUsed { get; set; }

    public Bounds bounds
    {
        get { return Utils.GetBounds(gameObject); }
    }

    public bool canStand
    {
        get { return _canStand; }
    }

    public bool hasEntrance
    {
        get { return _hasEntrance; }
    }

    private void Awake()
    {
        _parent = GetComponentInParent<MapObject>();
        // Falls back to a child named "Entry", then to this transform, so _entry is set after
        // Awake.
        if (_entry == null)
            _entry = transform.Find("Entry");
        if (_entry == null)
            _entry = transform;
    }
}
