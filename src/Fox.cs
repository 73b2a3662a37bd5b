/*
 * Fox that moves every 3 seconds over a range of 5. On a barking-dog sound it speaks and runs away
 * from the sound's source; every other sound goes to the base handling.
 */
using UnityEngine;

/// <summary>
/// A class for foxes.
/// </summary>
public class Fox : WildAnimal, DogEnemy {
    public override void SpeakSound() {
        base.SpeakSound();
        new FoxSound().Trigger( transform.position );
    }

    public override float GetMovementInterval()	{
        // The integer Random.Range excludes 4, so the interval is always 3.
        return Random.Range(3,4);
    }

    public override int GetMovementRange()
    {
        return 5;
    }

    protected override Pair<float, float> GetSoundInterval()
    {
        return new Pair<float, float>(10f, 5f);
    }

    public override void OnHearSound(Sound<Animal> sound)
    {
        if (sound is BarkingDogSound)
        {
            SpeakSound();

            Vector3 direction = sound.sourcePoint - transform.position;
            // The flight target is 10 units directly away from the sound's source point.
            movement.RunAway(-direction.normalized * 10);
        }
        else
        {
            base.OnHearSound(sound);
        }
    }
}
