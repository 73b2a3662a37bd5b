/*
 * Links a rod model to its rope and its lure. While a tracker function is attached, the rope
 * component is off, and Update draws a straight two-point line each frame from the tracked point
 * to the rope's anchor. Passing a null tracker turns the rope back on. lurePosition follows the
 * tracker, or without one gives the rope's anchor at bait height.
 */
using System;
using UnityEngine;

public class FishingRodComponent : MonoBehaviour
{
    [SerializeField]
    private Transform _bait;
    
    private RopeControllerRealistic _rope;
    
    private Lure _lure;
    
    private Func<Vector3> _lureTracker;
    
    private Vector3[] _pulledPositions = new Vector3[2];

    public Lure lure
    {
        get { return _lure; }
    }

    public FishingRod fishingRod { get; set; }

    public RopeControllerRealistic rope
    {
        get { return _rope; }
    }

    public Transform bait
    {
        get { return _bait; }
    }

    public Vector3 lurePosition
    {
        get
        {
            if (_lureTracker != null)
            {
                return _lureTracker();
            }
            return catchPoint;
        }
    }

    public Vector3 catchPoint
    {
        get
        {
            Vector3 position = _rope.whatTheRopeIsConnectedTo.position;
            position.y = _bait.position.y;
            return position;
        }
    }

    private void Awake()
    {
        _rope = GetComponentInChildren<RopeControllerRealistic>();
    }

    private void Update()
    {
        if (_lureTracker != null)
        {
            _rope.lineRenderer.positionCount = 2;
            // The points are rewritten every frame so the line follows a moving target.
            _pulledPositions[0] = _lureTracker();
            _pulledPositions[1] = _rope.whatTheRopeIsConnectedTo.position;
            _rope.lineRenderer.SetPositions(_pulledPositions);
        }
    }

    public void OnLureEquipped(Lure lure, Func<Vector3> tracker)
    {
        _lure = lure;
        AttachToObject(tracker);
    }

    public void AttachToObject(Func<Vector3> tracker)
    {
        _lureTracker = tracker;
        // Only one thing draws the line at a time: the rope simulation when no tracker is set, or
        // the straight line in Update when one is.
        rope.enabled = tracker == null;
    }
}
