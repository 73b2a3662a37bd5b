/*
 * Shows a time-limited IAP offer as a badged button with a live countdown. Show stores the
 * discount before it activates the object, so OnEnable finds it and starts UpdateLately. That
 * routine rewrites the label every second and hides the button once the offer ends, and OnDisable
 * stops it.
 */
using SmartLocalization;

using System.Collections;

using UnityEngine;

public class TimeLimitedOfferButton : BadgedButton
{
	private IAPDiscount _event;
	private ButtonTransitionAnimator _animator;

	private Coroutine _refreshRoutine;
	private TreasureChestImage _chestImage;
	
	protected override void Awake()
	{
		base.Awake();
		_animator = GetComponent<ButtonTransitionAnimator>();
		
		_chestImage = GetComponentInChildren<TreasureChestImage>();
	}

	public void Show(TimedEvent ev, bool pulseEnabled)
	{
		_event = (IAPDiscount)ev;
		gameObject.SetActive(true);

		_chestImage.animating = true;
		
		SetPulseEnabled(pulseEnabled);

		UIController.DisplaySprite(_event.item.id, icon);

		MyGameAnalytics.LogDesign("IAP_OFFER_SHOW", new Pair<MyGameAnalytics.ParameterType, string>(MyGameAnalytics.ParameterType.ID, _event.item.id));
	}

	public void SetPulseEnabled(bool pulseEnabled)
	{
		_animator.SetPulseEnabled(pulseEnabled);
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		if (_event != null)
			_refreshRoutine = StartCoroutine(UpdateLately());
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		if (_refreshRoutine != null)
			StopCoroutine(_refreshRoutine);
	}

	private IEnumerator UpdateLately()
	{
		WaitForSeconds wait = new WaitForSeconds(1f);

		// Example: with 30 hours left the label uses FormatCompact, and with 5 hours left it uses
		// FormatShort.
		while(_event.isOngoing)
		{
			if (_event.timeLeft.TotalHours > 24)
			{
				label = Utils.FormatCompact(_event.timeLeft);
			}
			else
			{
				label = Utils.FormatShort(_event.timeLeft);
			}

			yield return wait;
		}
		
		// Deactivating the object runs OnDisable, which stops this routine.
		gameObject.SetActive(false);
	}
}
