/*
 * Ball toys that the pet pushes, plus a football behaviour. The ball scores once the pet has
 * touched it and it then enters a football court trigger. Scoring stops play, returns the ball to
 * the pool and removes its controller.
 */
using UnityEngine;
using System;

public class FootBallComponent : ToyComponent {
    private bool _hitByPet;

    protected override void OnCollisionEnter(Collision collision) {
        base.OnCollisionEnter(collision);
        if (collision.collider.CompareTag("Animal")) {
            // The flag is set on the first hit from an Animal-tagged collider and is not cleared
            // here.
            _hitByPet = true;
        }
    }

    void OnTriggerEnter(Collider collider) {
        if(hitByPet) {
            FootballCourt court = collider.gameObject.GetComponentInParent<FootballCourt>();
            // The court is looked up on the trigger's parents, so any trigger under a
            // FootballCourt counts.
            if(court) {
				court.Score();
				((PushingToyController)toyController).Stop();
                toyController.Destroy();
            }
        }
    }

    public bool hitByPet { get { return _hitByPet; } }
}

public class BasketBall : DogToy, CollectibleRare {
    public override Type GetControllerType() { return typeof(PushingToyController); }
}

public class BeachBall : DogToy, CollectibleRare {
    public override Type GetControllerType() { return typeof(PushingToyController); }
}

public class FootBall : DogToy, CollectibleCommon {
    public override Type GetControllerType() { return typeof(PushingToyController); }
}
