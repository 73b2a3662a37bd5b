/*
 * A toy impact sound that animals react to within the fixed toy sound range.
 */
using UnityEngine;

public class ToySound : AnimalAwareSound {
    public override float GetRange() {
        return Values.TOY_SOUND_RANGE;
    }
}
