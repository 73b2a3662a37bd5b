/*
 * A farm tool with no members beyond its parameterless constructor.
 */
using UnityEngine;

public class Bricks : FarmTool
{

    public Bricks() : base() { }
}
