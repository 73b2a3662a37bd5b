/*
 * An animal-aware sound with a fixed hearing radius, three units unless another value is given.
 */
using UnityEngine;

public class RegularImpactSound : AnimalAwareSound
{
    private float _range;

    public RegularImpactSound(float range = 3f)
    {
        _range = range;
    }


    public override float GetRange()
    {
        return _range;
    }
}
