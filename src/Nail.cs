/*
 * A farm tool that adds nothing to FarmTool's behaviour.
 */
using UnityEngine;

public class Nail : FarmTool
{

    public Nail() : base() { }
}
