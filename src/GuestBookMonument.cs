/*
 * A map monument whose guest book invites the player to rate the game. The particle and book
 * visuals depend on whether the monument is unlocked and whether preferences still allow asking
 * for a rating. They refresh after loading and on ASK_FOR_REVIEW and FARM_LEVEL events. A click
 * that the base class does not consume opens the rating panel, or shows a toast once asking is no
 * longer allowed.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class GuestBookMonument : MapObject
{
	private GameObject _particlesBefore;
	private GameObject _particlesAfter;
	private GameObject _book;
	private Animator _bookAnimator;

	protected override void Awake()
	{
		base.Awake();

		_particlesBefore = transform.Find("ParticlesBeforeRating").gameObject;
		_particlesAfter = transform.Find("ParticlesAfterRating").gameObject;
		_book = transform.Find("default/Book").gameObject;
		_bookAnimator = _book.GetComponent<Animator>();
		// The animator stays disabled so it does not override the static book pose set in
		// RefreshParticles; it is enabled only while the close animation plays.
		_bookAnimator.enabled = false;

		Events.Register(RefreshParticles, GameEvent.Type.ASK_FOR_REVIEW, GameEvent.Type.FARM_LEVEL);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		Events.Unregister(RefreshParticles, GameEvent.Type.ASK_FOR_REVIEW, GameEvent.Type.FARM_LEVEL);
	}

	protected override void OnGamePostLoad()
	{
		base.OnGamePostLoad();
		RefreshParticles(null);
	}

	public override bool OnClick(PointerEventData eventData)
	{
		// The monument acts only when the base click handler declines, and then it reports the
		// click as handled.
		if (!base.OnClick(eventData)) {
			if (GameController.playerPreferences.mayAskForRating) {
				UIController.instance.ShowRateUsTownPanel();
			} else {
				UIController.ShowToastMessage(Utils.GetLocalized("City.GuestBook"));
			}

			return true;
		}

		return false;
	}

	private void RefreshParticles(GameEvent ev)
	{
		bool active = IsUnlocked() && GameController.playerPreferences.mayAskForRating;
		_particlesBefore.SetActive(active);
		_particlesAfter.SetActive(!active);

		// An event whose payload is true plays the close animation, then after the delay disables
		// the animator and refreshes again with no event, which applies the static pose.
		if (ev != null && ev.GetObject<bool>()) {
			_bookAnimator.enabled = true;
			_bookAnimator.Play("CloseBook");

			Invoke(() => {
				_bookAnimator.enabled = false;
				RefreshParticles(null);
			}, 1);
		} else {
			// While asking is allowed the book sits at x 0 with the left page at 0 degrees;
			// otherwise it shifts to x 0.15 and the left page is rotated 180 degrees.
			_book.transform.localPosition = new Vector3(active ? 0 : 0.15f, 1, 0);
			_book.transform.Find("LeftPageWrapper").transform.localRotation = Quaternion.Euler(0, 0, active ? 0 : 180);
		}
	}

	public override int GetFarmMinLevel()
	{
		return Params.GetGeneralGameParam<int>("MIN_LEVEL_RATING_MONUMENT");
	}

	protected override void OnClickWhenLocked()
	{
		UIController.ShowToastMessage(Utils.GetLocalized("UI.UnlocksAtLevel", GetFarmMinLevel()));
	}

	public override bool IsDisposable()
	{
		return false;
	}

}
