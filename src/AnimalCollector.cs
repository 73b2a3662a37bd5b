/*
 * Swipe detector on the Animals layer that collects the product from each swiped animal of the
 * given type whose product is ready, and flags that an action happened.
 */
using UnityEngine;
using System;

public class AnimalCollector: ObjectSwipeDetector {

	private Type _animalType;

	public AnimalCollector(Type animalType): base(LayerMask.GetMask("Animals")) {
		_animalType = animalType;
	}

	protected override bool OnSwipe(GameObject obj) {
		ProducingAnimal animal = obj.GetComponent(_animalType) as ProducingAnimal;
		if (animal != null && animal.productionController.IsProductReady()) {
			animal.CollectProduct();
			actionPerformed = true;
		}
		return true;
	}
}
