/*
 * Road whose outgoing waypoint marks where a visitor's vehicle parks. It counts as occupied while
 * a vehicle is assigned.
 */
using UnityEngine;

public class ParkingSlot : Road, SerializableObject
{
    public string visitorName;
    public FarmVisitor visitor;

    public void ReadState(StateReader reader)
    {
        // The save format is an occupied flag, then the name only when occupied. Loading restores
        // the name but not the vehicle.
        bool occuppied = reader.Read<bool>();
        if (occuppied)
        {
            visitorName = reader.Read<string>();
        }
    }

    public void WriteState(ES2Writer writer)
    {
        writer.Write(isOccuppied);
        if (isOccuppied)
        {
            writer.Write(visitorName);
        }
    }

    public Vector3 position
    {
        get { return outgoing.transform.position; }
    }

    public Quaternion rotation
    {
        get { return outgoing.transform.rotation; }
    }

    public bool isOccuppied
    {
        get { return visitor != null; }
    }
}
