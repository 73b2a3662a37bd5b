using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     Uses the Verlet integration to simulate a rope with [whatIsHangingFromTheRope] and [whatRopeIsConnectedTo]
///     object attached at the rope ends. This creates a dynamic visual simulation which is not physically accurate.
/// </summary>
public class RopeControllerRealisticNoSpring : MonoBehaviour {

    public Transform whatTheRopeIsConnectedTo; //Where rope is attached at the top

    public Transform whatIsHangingFromTheRope; //Where rope is attached at the bottom

    LineRenderer lineRenderer;
    List<RopeSection> allRopeSections = new List<RopeSection>(); //Store all segments of our rope in this list

    public float ropeSectionLength = .5f; //How long the section of our rope will be between integration points 0.5m

    /// <summary>
    /// This is a struct, so reading from the list gives a copy. Every change must be written back
    /// to the list or it is lost.
    /// </summary>
    public struct RopeSection
    {
        public Vector3 pos;
        public Vector3 oldPos;

        public RopeSection(Vector3 pos)
        {
            this.pos = pos;
            // oldPos equals pos, so each section starts with zero velocity.
            this.oldPos = pos;
        }

        public static readonly RopeSection zero = new RopeSection(Vector3.zero);
    }

    void Start () {
        this.lineRenderer = GetComponent<LineRenderer>();

        Vector3 ropeStartPoint = whatTheRopeIsConnectedTo.position;

        // Builds 15 points straight down from the top, 0.5 m apart, giving a 7 m rope at rest.
        for (int i = 0; i < 15; i++)
        {
            this.allRopeSections.Add(new RopeSection(ropeStartPoint));
            ropeStartPoint.y -= ropeSectionLength;
        }
	}
	
	// Update is called once per frame
	void Update () {
        this.DisplayRope();

        // Needs at least two sections. The load sits on the last point and faces the one before
        // it.
        this.whatIsHangingFromTheRope.position = this.allRopeSections[this.allRopeSections.Count - 1].pos;
        this.whatIsHangingFromTheRope.LookAt(this.allRopeSections[this.allRopeSections.Count - 2].pos);
    }

    void FixedUpdate()
    {
        this.UpdateRopeSimulation();
    }

    private void UpdateRopeSimulation()
    {
        //SIMULATION
        Vector3 gravityVector = new Vector3(0, -9.81f, 0);

        float timeDelta = Time.fixedDeltaTime;

        // Section 0 is pinned to the attachment every step. The integration loop starts at 1, so
        // it never falls.
        RopeSection firstSection = this.allRopeSections[0];
        firstSection.pos = this.whatTheRopeIsConnectedTo.position;
        this.allRopeSections[0] = firstSection;

        for (int i = 1; i < this.allRopeSections.Count; i++)
        {
            RopeSection tempSection = this.allRopeSections[i];
            // Verlet integration: velocity is implied by the last step's movement (pos - oldPos),
            // not stored.
            Vector3 velocity = tempSection.pos - tempSection.oldPos;
            tempSection.oldPos = tempSection.pos;
            tempSection.pos += velocity;
            tempSection.pos += gravityVector * timeDelta;
            this.allRopeSections[i] = tempSection;
        }

        //CONSTRAINTS
        for (int j = 0; j < 20; j++) //20 iterations
        {
            ImplementMaximumStretch();
        }
    }

    /// <summary>
    ///     Ensures the segments of the rope don't stretch past a certain distance
    /// </summary>
    private void ImplementMaximumStretch()
    {
        for (int i = 0; i < this.allRopeSections.Count - 1; i++)
        {
            RopeSection currentSection = this.allRopeSections[i];
            RopeSection nextSection = this.allRopeSections[i + 1];

            float currentDistance = (currentSection.pos - nextSection.pos).magnitude;
            float error = Mathf.Abs(currentDistance - ropeSectionLength);
            Vector3 offset = Vector3.zero;

            // The offset always points so that adding it to the next section moves it back toward
            // ropeSectionLength.
            if (currentDistance > ropeSectionLength)
            {
                offset = (currentSection.pos - nextSection.pos).normalized;
            }
            else if (currentDistance < ropeSectionLength)
            {
                offset = (nextSection.pos - currentSection.pos).normalized;
            }
            else
            {
                // A pair already at exact length needs no correction.
                continue;
            }

            Vector3 correction = offset * error;

            // Inner pairs split the error. For example, at 0.7 m apart each point moves 0.1 m
            // toward the other.
            if (i != 0)
            {
                nextSection.pos += correction * 0.5f;
                this.allRopeSections[i + 1] = nextSection;

                currentSection.pos -= correction * 0.5f;
                this.allRopeSections[i] = currentSection;
            }
            else
            {
                // Section 0 is pinned, so its neighbour takes the whole correction.
                nextSection.pos += correction;
                this.allRopeSections[i + 1] = nextSection;
            }

        }

    }

    private void DisplayRope()
    {
        float ropeWidth = 0.05f; //5cm rope

        this.lineRenderer.startWidth = ropeWidth;
        this.lineRenderer.endWidth = ropeWidth;

        Vector3[] ropePositions = new Vector3[this.allRopeSections.Count];

        for (int i = 0; i < allRopeSections.Count; i++)
        {
            ropePositions[i] = this.allRopeSections[i].pos;
        }

        this.lineRenderer.positionCount = ropePositions.Length;
        this.lineRenderer.SetPositions(ropePositions);
    }
}
