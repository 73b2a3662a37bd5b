using UnityEngine;
using System.Collections.Generic;

/// <summary>
///     Procedurally generate a rope using the LineRenderer component according to position of [whatTheRopeIsConnectedTo],
///	[whatIsHangingFromTheRope] and this transform (three control points).
/// </summary>
public class RopeController : MonoBehaviour {

    /// <summary>
    ///     Point the rope is attached to.
    /// </summary>
    public Transform whatTheRopeIsConnectedTo;

    /// <summary>
    ///     This is what the rope hangs from.
    /// </summary>
    public Transform whatIsHangingFromTheRope;

    LineRenderer lineRenderer;
    SpringJoint springJoint;

    public List<Vector3> allRopeSections = new List<Vector3>();
    /// <summary>
    ///     The current rope length.
    /// </summary>
    [SerializeField]
    float ropeLength = 1f; //1m minimum

    /// <summary>
    ///     The minimum rope length.
    /// </summary>
    float minRopeLength = 1f;

    /// <summary>
    ///     The maximum rope length.
    /// </summary>
    float maxRopeLength = 20f;

    /// <summary>
    ///     The density.
    /// </summary>
    [SerializeField]
    float density = 7750f; //density of steel

    /// <summary>
    ///     The width of the line renderer.
    /// </summary>
    [SerializeField]
    float lineWidth = 0.2f;

    /// <summary>
    ///     The weight of the load attached to the rope. This will be automatically grabbed from the rigidbody on [whatIsHangingFromTheRope].
    /// </summary>
    float loadMass = 1f;

    /// <summary>
    ///     The speed at which the winch changes.
    /// </summary>
    float winchSpeed = 2f;

    /// <summary>
    /// Start reads both transforms and needs a SpringJoint on whatTheRopeIsConnectedTo, a
    /// LineRenderer here and a Rigidbody on whatIsHangingFromTheRope.
    /// </summary>
    void Start()
    {
        springJoint = whatTheRopeIsConnectedTo.GetComponent<SpringJoint>();
        lineRenderer = GetComponent<LineRenderer>();

        loadMass = whatIsHangingFromTheRope.GetComponent<Rigidbody>().mass;

        UpdateSpring();
    }


    void Update()
    {
        UpdateWinch();

        DisplayRope();
    }

    /// <summary>
    ///     Updates the spring constant depending on the current length of the rope.
    /// </summary>
    private void UpdateSpring()
    {
        float radius = 0.02f; //2cm

        // Despite its name, this is the rope's volume: cross-section times length. At 1 m it is
        // about 0.00126 m³.
        float area = Mathf.PI * radius * radius * ropeLength;

        float mass = area * density;
        mass += loadMass;

        float force = mass * 9.81f;

        float stretchDistance = 0.01f; //how far can the rope stretch

        // Worked example at 1 m with a 1 kg load: 0.00126 * 7750 ≈ 9.74 kg, plus 1 gives 10.74 kg,
        // about 105.4 N, divided by 0.01 gives a spring of about 10,540.
        float springConst = force / stretchDistance;

        springJoint.spring = springConst * 1f;
        springJoint.damper = springConst * 0.8f;
        // The joint only pulls once the load is farther than the rope length, so the rope can go
        // slack but not stretch much.
        springJoint.maxDistance = ropeLength;
    }
    private void DisplayRope()
    {
        lineRenderer.startWidth = lineWidth;
        lineRenderer.endWidth = lineWidth;

        Vector3 p1 = whatTheRopeIsConnectedTo.position;
        Vector3 p2 = whatIsHangingFromTheRope.position;
        

        Vector3 p1Tangent = p1 + (whatTheRopeIsConnectedTo.up * (-(p1 - p2).magnitude * 0.1f)); //The tangent will be in the opposite direction of "up" of that object and its length will be 10% of the distance from P1 to P2

        Vector3 p2Tangent = p2 + (whatIsHangingFromTheRope.up * ((p1 - p2).magnitude * 0.5f)); //The tangent will be in the direction of "up" of that object and its length will be 50% of the distance from P1 to P2

        BezierCurve.GetBezierCurve(p1, p1Tangent, p2Tangent, p2, allRopeSections); //Get the positions of points along the Bezier curve and store them in allRopeSections

        // SetPositions takes an array, so the curve points are copied every frame.
        Vector3[] positions = new Vector3[allRopeSections.Count]; //Create an array to store the positions of the points that will be rendered

        for (int i = 0; i < allRopeSections.Count; i++)
        {
            positions[i] = allRopeSections[i];
        }

        lineRenderer.positionCount = positions.Length; //Set the position count
        lineRenderer.SetPositions(positions);
    }

    /// <summary>
    ///     Updates the rope length based on key commands.
    /// </summary>
    private void UpdateWinch()
    {
        bool changedLength = false;

        if (Input.GetKey(KeyCode.O) && ropeLength < maxRopeLength)
        {
            ropeLength += winchSpeed * Time.deltaTime;
            changedLength = true;
        }
        //decrease
        else if (Input.GetKey(KeyCode.I) && ropeLength > minRopeLength)
        {
            ropeLength -= winchSpeed * Time.deltaTime;
            changedLength = true;
        }

        if (changedLength)
        {
            // One step can overshoot a limit. At 60 fps a step is about 0.033, so 19.99 becomes
            // 20.023 and is clamped back to 20.
            ropeLength = Mathf.Clamp(ropeLength, minRopeLength, maxRopeLength); //Clamp between min and max rope length
            // The spring is recomputed only when the length changes, not every frame.
            UpdateSpring();
        }
    }
}
