/// <summary>
/// Applies a global bonus while its event runs. Start and still-active both add a new bonus under
/// the event's feature type, and expiry or finish removes a freshly built bonus of the same kind.
/// Truck and tractor actions give order rewards and quests give quest rewards; every other action
/// gives train rewards. OnFinish uses the bonus stored by the last callback.
/// </summary>
public class GlobalBonusStrategy : EventControllerStrategy, BackendObserver {

	private GlobalBonus _bonus;

	public void OnEventStarted(TimedEvent ev) {
		_bonus = ev as GlobalBonus;
		GameController.bonuses.Add(_bonus.bonusFeature, CreateBonus(_bonus));
	}

	public void OnEventStillActive(TimedEvent ev) {
		OnEventStarted(ev);
	}

	public void OnEventExpired(TimedEvent ev) {
		_bonus = ev as GlobalBonus;
		OnFinish();
	}

	public void OnFinish() {
		GameController.bonuses.Remove(_bonus.bonusFeature, CreateBonus(_bonus));
	}

	private Bonus CreateBonus (GlobalBonus globalBonus) {
		switch(globalBonus.action) {
			case GameEvent.Type.TRUCK_ORDER_COMPLETED:
            case GameEvent.Type.TRACTOR_ORDER_COMPLETED:
				return new OrderRewardBonus(globalBonus.bonusType, globalBonus.bonusValue);
			case GameEvent.Type.TRAIN_CARGO_COMPLETED:
				return new TrainRewardBonus(globalBonus.bonusType, globalBonus.bonusValue);
		    case GameEvent.Type.QUEST_FINISHED:
		        return new QuestRewardBonus(globalBonus.bonusType, globalBonus.bonusValue);
		}
		return new TrainRewardBonus(globalBonus.bonusType, globalBonus.bonusValue);
	}

	public void OnBackendAvailable () { }
	public void OnBackendUnreachable () { }
}
