/*
 * Four cat house variants share one base that ties them to the Cat pet type.
 */
using System;

public abstract class CatHouse : PetHouse {
	protected override Type GetPetType() {
		return typeof(Cat);
	}
}

public class CatHouse1 : CatHouse { }

public class CatHouse2 : CatHouse { }

public class CatHouse3 : CatHouse { }

public class CatHouse4 : CatHouse { }
