/*
 * A dog pet with its own food, toy and trick lists. When called to a point it wakes, leaves idle
 * and runs there, and tiredness halves its speed.
 */
using System.Collections.Generic;
using UnityEngine;

public class Dog : Pet {
	public override void DiscoEnd() {
		
	}

	public override void DiscoStart() {
		
	}

	public override void CallTo(Vector3 point) {
		// Waking first lets a sleeping dog answer a house call; the idle animation is exited only
		// when standing still.
		if (_sleeping) WakeUp();
		if (!movement.isMoving) ExitIdleAnimation();

		movement.MoveToTarget(point, arrivalCallback: true);
		movement.SetRunning(true);
	}

	public override List<Product> GetFoodProducts() {
		var products = new List<Product>();
		products.Add(new PetCrisps());
		products.Add(new Bread());
		products.Add(new Carrot());
		products.Add(new Bacon());
		products.Add(new Apple());
		products.Add(new Hamburger());
		products.Add(new PetFeedCan());
		return products;
	}

	public override IEnumerable<Toy> GetToys() {
		return new Toy[]{new Stick(), new FootBall(), new CarToy(), new Spring(), 
			new Skateboard(), new TennisBall(), new BeachBall(), new BasketBall(), new Bone(), new Branch(),
			new Slipper(), new Hoverboard(), new BlackShoe(), new CoolShoe(), new Mascot(), 
			new MountainShoe(), new RedShoe(), new StreetShoe(), new WinterShoe(), new ToiletPaper(), new Scooter()};
	}

	public override IEnumerable<Trick> GetTricks() {
		return new Trick[]{new TrickChaseTail(), new TrickJump()};
	}

	public override float GetMovementSpeed() {
		// Multiplying by 0.5 matches Cat's division by 2: a tired pet moves at half its base
		// speed.
		return !IsTired() ? base.GetMovementSpeed() : base.GetMovementSpeed() * 0.5f;
	}
}
