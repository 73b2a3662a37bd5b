/*
 * Coin currency is held on the game store. Spending checks the balance, deducts, animates the HUD
 * indicator and fires a removal event; collecting adds and fires a coins event.
 */
using System;
using UnityEngine;
using SmartLocalization;

public class Coins : SpecialProduct, ResourceProduct {
	public override int GetRandomQuantity() {
		var level = GameController.farmLevel;
		int levelBonus = level * Params.GetGeneralGameParam<int>("BONUS_COINS_QUANTITY_PER_LEVEL");
		// Unity's integer Range excludes its maximum, so level 4 with a per-level bonus of 10
		// yields 20 to 39.
		return UnityEngine.Random.Range(levelBonus / 2, levelBonus);
	}
	
	public override bool Spend(int amount) {
		if (GetStorageCount() < amount) {
			ToastMessage.Show(Utils.GetLocalized("UI.NotEnoughCoins"));
			Panel.DismissCurrent();
			UIController.instance.Invoke(()=>UIController.instance.ShowCurrencyShopPanel(Currency.Coins), 1);
			return false;
		}
		SoundManager.instance.Play("buy");
		GameController.store.coins -= amount;
		var pc = new ProductCount(this, -amount);
		UIController.hud.coinsIndicator.Animate(pc);
		Events.Trigger(GameEvent.Type.PRODUCT_REMOVED, pc);
		return true;
	}

	public override bool Collect(int amount) {
		GameController.store.coins += amount;
		Events.Trigger(GameEvent.Type.COINS_COLLECTED, amount);
		return true;
	}

	public override int GetStorageCount() {
		return GameController.store.coins;
	}

	public override Transform GetAnimationTarget() {
		return UIController.hud.coinsIndicator.collectPoint;
	}

	public override int GetNumberOfSprites(int amount) {
		// About one sprite per 20 coins, clamped to 1..10: 100 coins give 5 and 500 give 10.
		return Mathf.Clamp(Mathf.RoundToInt(amount / 20.0f), 1, 10);
	}
}
