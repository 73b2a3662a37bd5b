/*
 * A farm tool subclass that relies entirely on FarmTool's behaviour.
 */
using UnityEngine;

public class Boards : FarmTool
{

    public Boards() : base() { }
}
