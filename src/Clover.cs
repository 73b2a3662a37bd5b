/*
 * Clover currency is kept in a counter on the game store rather than in Storage. Spending checks
 * and lowers that counter and reports the removal as a negative ProductCount; collecting raises it
 * and fires its own event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class Clover : SpecialProduct
{
	public override bool Spend(int amount) {
		if (GetStorageCount() < amount) {
			ToastMessage.Show(Utils.GetLocalized("UI.NotEnoughCoins"));
			return false;
		}
		SoundManager.instance.Play("buy");
		GameController.store.clovers -= amount;

		var pc = new ProductCount(this, -amount);
		Events.Trigger(GameEvent.Type.PRODUCT_REMOVED, pc);
		return true;
	}

	public override bool Collect(int amount) {
		GameController.store.clovers += amount;
		Events.Trigger(GameEvent.Type.CLOVERS_COLLECTED, amount);
		return true;
	}

	public override int GetStorageCount() {
		return GameController.store.clovers;
	}

	public override Transform GetAnimationTarget() {
		return null;
	}

}
