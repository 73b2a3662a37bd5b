/*
 * Swipe detector that feeds each swiped animal of the given type one unit of its building's feed,
 * taken from storage through the ingredients manager.
 */
using UnityEngine;
using System;

public class AnimalFeeder : ObjectSwipeDetector {

	private Panel _panel;
	private Type _animalType;

	public AnimalFeeder(Panel panel, Type animalType): base(LayerMask.GetMask("Animals")) {
		_panel = panel;
		_animalType = animalType;
	}

	/// <summary>
	/// Returns false once the stored feed count reads zero after a feeding attempt, and true in
	/// every other case.
	/// </summary>
	protected override bool OnSwipe(GameObject obj) {
		ProducingAnimal animal = obj.GetComponent(_animalType) as ProducingAnimal;
		if (animal != null) {
			if (animal.CanEat()) {
				Food food = Product.FromType<Food>(animal.building.GetFeedType());
				IngredientsManager.TryToUseIngredients(_panel, new Ingredient[] { new Ingredient(food.GetType(), 1) }, delegate() {
					animal.Eat(food);
					Storage.Remove(food.GetType());
					UIController.ShowProductToast(food.GetType(), 1, obj.transform.position);
				});
				actionPerformed = true;
				if (Storage.GetCount(food.GetType()) == 0) {
					return false;
				}
			}
		}
		return true;
	}
}
