using System;
using UnityEngine;

/// <summary>
/// Base for world noises that animals hear. A subclass sets the range; it may also cap how many
/// animals react.
/// </summary>
public abstract class AnimalAwareSound : Sound<Animal>
{
    public AnimalAwareSound() : base(LayerMask.GetMask(new string[] { "Animals" }), (sound, animal) => animal.OnHearSound(sound)) {
    }
}
