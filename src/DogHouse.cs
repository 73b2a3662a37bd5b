/*
 * Dog house variants bound to the Dog pet type; the fourth uses a flat square shadow instead of
 * the square one PetHouse supplies.
 */
using System;

public abstract class DogHouse : PetHouse {
	protected override Type GetPetType() {
		return typeof(Dog);
	}
}

public class DogHouse1 : DogHouse { }

public class DogHouse2 : DogHouse { }

public class DogHouse3 : DogHouse { }

public class DogHouse4 : DogHouse { 
	protected override string GetShadowPrefab() {
		return Prefabs.SHADOW_SQUARE_FLAT;
	}
}
