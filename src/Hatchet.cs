/*
 * A farm tool whose only member is its constructor.
 */
using UnityEngine;

public class Hatchet : FarmTool
{
    public Hatchet() : base() { }
}
