/*
 * Gem currency kept on the game store. Spend routes through UseGems, which sends the player to the
 * gem shop on a shortfall and, when the gems-confirmation setting is on, goes ahead only once the
 * confirm helper accepts the click. SpendConfirmed then deducts, fires a removal event and
 * animates the HUD gems indicator.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class Gems : SpecialProduct, ResourceProduct {
	
	/// <summary>
	/// Static, so every Gems instance shares one confirm helper, created lazily by the property
	/// below.
	/// </summary>
	private static DoubleClickConfirm _doubleClick;
	
	private DoubleClickConfirm confirm {
		get {
			if (_doubleClick == null) {
				_doubleClick = new DoubleClickConfirm();
			}
			return _doubleClick;
		}
	}
	public override int GetRandomQuantity() {
		return 1;
	}
	
	public override bool Spend(int amount) {
		return UseGems(this, amount);
	}
	
	public bool SpendConfirmed(int amount) {
		// Rechecks the balance, so calling this directly without UseGems can still refuse.
		if (amount <= GetStorageCount()) {
			SoundManager.instance.Play("buyGems");
			GameController.store.gems -= amount;
			var pc = new ProductCount(new Gems(), -amount);
			Events.Trigger(GameEvent.Type.PRODUCT_REMOVED, pc);
			UIController.hud.gemsIndicator.Animate(pc);
			return true;
		}
		return false;
	}

	public override bool Collect(int amount) {
		GameController.store.gems += amount;
		Events.Trigger(GameEvent.Type.GEMS_COLLECTED, amount);
		return true;
	}

	public override int GetStorageCount() {
		return GameController.store.gems;
	}

	public override Transform GetAnimationTarget() {
		return UIController.hud.gemsIndicator.collectPoint;
	}
	
	private bool UseGems(object sourceObject, int amount) {
		if (amount > GameController.store.gems) {
			ToastMessage.Show(Utils.GetLocalized("UI.NotEnoughGems"));
			Panel.DismissCurrent();
			UIController.instance.Invoke(()=>UIController.instance.ShowCurrencyShopPanel(Currency.Gems), 1);
			return false;
		}
		if((GameController.settings.gemsConfirmation && confirm.OnClick(sourceObject)) || !GameController.settings.gemsConfirmation) {
			SpendConfirmed(amount);
			return true;
		}
		return false;
	}
	
	public override int GetNumberOfSprites(int amount) {
		return Mathf.Min(amount, 20);
	}

}
