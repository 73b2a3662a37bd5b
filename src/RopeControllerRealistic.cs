using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     Verlet rope like RopeControllerRealisticNoSpring, but its sections are joined by damped
///     springs, so the line stretches and bounces before the stretch limit holds it.
/// </summary>
public class RopeControllerRealistic : MonoBehaviour {

    public Transform whatTheRopeIsConnectedTo; //Where rope is attached at the top

    public Transform whatIsHangingFromTheRope; //Where rope is attached at the bottom

    public LineRenderer lineRenderer;

    public float ropeSectionLength = .5f; //Rest length of the spring between two sections

    [SerializeField] private int _sectionsCount = 15;
    [SerializeField] private float _springStiffness = 40f; //Pull per metre of stretch, per unit mass
    [SerializeField] private float _springDamping = 2f;
    [SerializeField] private float _maxStretch = 1.2f; //A section never gets longer than this times its rest length
    [SerializeField] private float _ropeWidth = 0.05f;

    private List<RopeSection> allRopeSections = new List<RopeSection>();

    /// <summary>
    /// A struct, so a section read from the list is a copy and must be written back.
    /// </summary>
    public struct RopeSection
    {
        public Vector3 pos;
        public Vector3 oldPos;

        public RopeSection(Vector3 pos)
        {
            this.pos = pos;
            this.oldPos = pos;
        }
    }

    void Awake() {
        if (lineRenderer == null) lineRenderer = GetComponent<LineRenderer>();
    }

    void Start() {
        Vector3 ropeStartPoint = whatTheRopeIsConnectedTo.position;
        for (int i = 0; i < _sectionsCount; i++)
        {
            allRopeSections.Add(new RopeSection(ropeStartPoint));
            ropeStartPoint.y -= ropeSectionLength;
        }
    }

    void Update() {
        DisplayRope();

        if (whatIsHangingFromTheRope != null)
        {
            whatIsHangingFromTheRope.position = allRopeSections[allRopeSections.Count - 1].pos;
            whatIsHangingFromTheRope.LookAt(allRopeSections[allRopeSections.Count - 2].pos);
        }
    }

    void FixedUpdate() {
        UpdateRopeSimulation();
    }

    /// <summary>
    /// Gravity and the spring forces move every free section by Verlet integration; section 0 is
    /// pinned to the attachment.
    /// </summary>
    private void UpdateRopeSimulation()
    {
        float timeDelta = Time.fixedDeltaTime;
        int count = allRopeSections.Count;

        RopeSection firstSection = allRopeSections[0];
        firstSection.pos = whatTheRopeIsConnectedTo.position;
        allRopeSections[0] = firstSection;

        Vector3[] forces = new Vector3[count];
        for (int i = 0; i < count - 1; i++)
        {
            Vector3 force = SpringForce(allRopeSections[i], allRopeSections[i + 1], timeDelta);
            forces[i] += force;
            forces[i + 1] -= force;
        }

        for (int i = 1; i < count; i++)
        {
            RopeSection section = allRopeSections[i];
            Vector3 velocity = section.pos - section.oldPos;
            section.oldPos = section.pos;
            section.pos += velocity + (Physics.gravity + forces[i]) * timeDelta * timeDelta;
            allRopeSections[i] = section;
        }

        LimitStretch();
    }

    /// <summary>
    /// Force on section a from the spring to section b: pulls them together when stretched and
    /// apart when compressed, damped by their speed along the spring.
    /// </summary>
    private Vector3 SpringForce(RopeSection a, RopeSection b, float timeDelta)
    {
        Vector3 delta = b.pos - a.pos;
        float distance = delta.magnitude;
        if (distance < 1e-5f)
        {
            return Vector3.zero;
        }
        Vector3 direction = delta / distance;
        Vector3 relativeVelocity = ((b.pos - b.oldPos) - (a.pos - a.oldPos)) / timeDelta;
        float stretch = distance - ropeSectionLength;
        return direction * (_springStiffness * stretch + _springDamping * Vector3.Dot(relativeVelocity, direction));
    }

    /// <summary>
    /// Pulls back any section further than the stretch limit from the one above it.
    /// </summary>
    private void LimitStretch()
    {
        float maxLength = ropeSectionLength * _maxStretch;
        for (int i = 1; i < allRopeSections.Count; i++)
        {
            Vector3 above = allRopeSections[i - 1].pos;
            RopeSection section = allRopeSections[i];
            Vector3 delta = section.pos - above;
            if (delta.magnitude > maxLength)
            {
                section.pos = above + delta.normalized * maxLength;
                allRopeSections[i] = section;
            }
        }
    }

    private void DisplayRope()
    {
        lineRenderer.startWidth = _ropeWidth;
        lineRenderer.endWidth = _ropeWidth;

        Vector3[] ropePositions = new Vector3[allRopeSections.Count];
        for (int i = 0; i < allRopeSections.Count; i++)
        {
            ropePositions[i] = allRopeSections[i].pos;
        }

        lineRenderer.positionCount = ropePositions.Length;
        lineRenderer.SetPositions(ropePositions);
    }
}
