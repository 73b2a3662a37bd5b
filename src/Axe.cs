/*
 * A farm tool that adds no behaviour beyond what FarmTool provides.
 */
using UnityEngine;
using UnityEngine.UI;

public class Axe : FarmTool
{

    public Axe() : base() { }
}
