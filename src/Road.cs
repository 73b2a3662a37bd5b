using UnityEngine;

/// <summary>
/// Represents a travelable path between two <see cref="Waypoint"/>s.
/// </summary>
public class Road : MonoBehaviour
{
    [SerializeField]
    protected Waypoint _incoming;

    [SerializeField]
    protected Waypoint _outgoing;
    
    /// <summary>
    /// Order-road flags are set in the inspector and read only through the properties below.
    /// </summary>
    [SerializeField]
    private bool _isTruckOrderRoad;

    [SerializeField]
    private bool _isTractorOrderRoad;

    /// <summary>
    /// Whether this road is a truck order road.
    /// </summary>
    public bool isTruckOrderRoad { get { return _isTruckOrderRoad; } }

    /// <summary>
    /// Whether this road is a tractor order road.
    /// </summary>
    public bool isTractorOrderRoad { get { return _isTractorOrderRoad; } }

    public Waypoint.Destination destinationMask
    {
        // With no incoming waypoint the mask is empty, so the road matches no destination.
        get { return _incoming == null ? 0 : _incoming.destinationFlags; }
    }
    public Waypoint incoming { get { return _incoming; } }
    public Waypoint outgoing { get { return _outgoing; } }
}
