/*
 * A cat pet that differs from the base pet in its food, toy and trick lists, in fleeing barks and
 * fox sounds, and in stopping when it touches water. Its CatController child is found at Awake and
 * saves and loads its state right after the pet's own. Tiredness halves its speed.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cat : Pet, DogEnemy {
	private CatController _controller;
	private int _waterLayer;

	protected override void Awake() {
		base.Awake();
		// Cached once, so each trigger hit compares ints instead of looking up the layer by name.
		_waterLayer = LayerMask.NameToLayer("Water");
		_controller = GetComponentInChildren<CatController>();
	}

	public override List<Product> GetFoodProducts() {
		var products = new List<Product>();
		products.Add(new PetCrisps());
		products.Add(new Bread());
		products.Add(new Corn());
		products.Add(new Milk());
		products.Add(new Cherry());
		products.Add(new CherryMuffin());
		products.Add(new PetFeedCan());
		return products;
	}

	public override IEnumerable<Toy> GetToys() {
		return new Toy[]{new FootBall(), new WoolBall(), new MouseToy(), new ToiletPaper(), new CarToy(), 
			new Spring(), new Skateboard(), new TennisBall(), new BeachBall(), new BasketBall(), new Slipper(), 
			new Hoverboard(), new BlackShoe(), new CoolShoe(), new Mascot(), new MountainShoe(), new RedShoe(),
			new StreetShoe(), new WinterShoe(), new Scooter()};
	}

	public override IEnumerable<Trick> GetTricks() {
		return new Trick[]{new TrickChaseTail(), new TrickJump()};
	}

	protected override bool RunsAwayFromSound(Sound<Animal> sound) {
		// The cat also flees a BarkingDogSound, which DogController triggers when it starts a
		// chase, so a chased cat runs off.
		return base.RunsAwayFromSound(sound) || sound is BarkingDogSound || sound is FoxSound;
	}

	public override void onTriggerCollision(Collider collider) {
		base.onTriggerCollision(collider);
		if (collider.gameObject.layer == _waterLayer) {
			// Any trigger hit on the Water layer halts movement, so the cat stops at the water's
			// edge.
			movement.StopMoving();
		}
	}

	public override void DiscoStart() {
	}

	public override void DiscoEnd() {
	}

	public override void ReadState(StateReader reader) {
		base.ReadState(reader);
		// The controller reads after the base, matching WriteState's order; swapping either side
		// would misalign the stream.
		_controller.ReadState(reader);
	}

	public override void WriteState(ES2Writer writer) {
		base.WriteState(writer);
		_controller.WriteState(writer);
	}

	public override void CallTo(Vector3 point) {
		if (_sleeping) WakeUp();
		// Idle is exited only when standing still; MoveToTarget then sets the new target with an
		// arrival callback, and running is turned on.
		if (!movement.isMoving) ExitIdleAnimation();

		movement.MoveToTarget(point, arrivalCallback: true);
		movement.SetRunning(true);
	}

	public override float GetMovementSpeed() {
		return !IsTired() ? base.GetMovementSpeed() : base.GetMovementSpeed() / 2f;
	}
}
