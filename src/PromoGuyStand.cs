/*
 * Fixed map object for the promo guy. At Awake it takes the event controller on the same object
 * and subscribes to its events. It starts and ends the parking visit and shows the tent boxes only
 * while an event is both started and ongoing. For the local player, clicks that the base class
 * does not handle open the promo panel when a started promo is active, or otherwise show a toast
 * with the time until the next promo. The stand can be neither moved nor disposed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PromoGuyStand : MapObject {

	private PromoGuyEventController _promoGuyEventController;

	private Parking _parking;
	private GameObject _tentBoxes;

	private string _nextEventLabel;
	
	protected override void Awake() {
		base.Awake();
		_promoGuyEventController = GetComponent<PromoGuyEventController>();
		_promoGuyEventController.onBeginEventActivation += OnBeginActivation;
		_promoGuyEventController.onEventActive += OnEventActive;
		_promoGuyEventController.onEventStarted += OnEventStateChanged;
		_promoGuyEventController.onEventExpired += OnEventExpired;
		_parking = GetComponentInChildren<Parking>();
		_tentBoxes = transform.Find("PromoTent/default/Boxes").gameObject;
		_tentBoxes.SetActive(false);
		// The {0} placeholder is filled in OnClick with the compact time until the next event.
		_nextEventLabel = Utils.GetLocalized("PromoGuy.NextPromo") + " {0}";
		ApplyStaticShadow(transform.Find("Shadow"), null, true);
	}

	public override bool OnClick(PointerEventData eventData) {
		if (!base.OnClick(eventData)) {
			if (GameController.playerManager.IsCurrentPlayerMe()) {
				if (_promoGuyEventController.activePromo != null && _promoGuyEventController.activePromo.started) {
					UIController.instance.ShowPromoGuyPanel(_promoGuyEventController.activePromo);
				} else {
					UIController.ShowToastMessage(string.Format(_nextEventLabel, Utils.FormatCompact(_promoGuyEventController.GetTimeToNextEvent())));
				}
			}
		}
		// Always returns true, so the click counts as handled even for another player's farm.
		return true;
	}

	private void OnEventActive(TimedEvent ev) {
		// An event that is already active starts the visit and syncs the boxes; activation alone
		// only starts the visit.
		_parking.StartVisit(ev);
		OnEventStateChanged(ev);
	}

	private void OnBeginActivation(TimedEvent ev) {
		_parking.StartVisit(ev);
	}

	private void OnEventExpired(TimedEvent ev) {
		_parking.EndVisit(ev);
		OnEventStateChanged(ev);
	}

	private void OnEventStateChanged(TimedEvent ev) {
		_tentBoxes.SetActive(ev.isOngoing && ev.started);
	}

	protected override void OnResetState() {
		base.OnResetState();
		_tentBoxes.SetActive(false);
	}

	public override bool IsDisposable() {
		return false;
	}

	public PromoGuyEventController eventController {
		get { return _promoGuyEventController; }
	}

	public Parking parking {
		get { return _parking; }
	}

	public override bool IsMovable() {
		return false;
	}

	public override int GetFarmMinLevel() {
		return Params.GetGeneralGameParam<int>("MIN_LEVEL_PROMO_GUY");
	}
}
