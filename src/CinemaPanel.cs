/*
 * Cinema panel that plays a ticket and curtain animation before showing a rewarded ad and then
 * pays coins. The watch button hides the ticket, and 0.4 seconds later the curtains open. 1.5
 * seconds after that the ad is shown, and SuccessCallback resets the curtains, collects the coin
 * reward and closes the panel. The reward is computed in RefreshTicket while the ticket is
 * available. LazyUpdate keeps the ticket timer current and turns the ticket back on once the
 * cooldown ends.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CinemaPanel : Panel
{
	Cinema _cinema;

	private Image _adImage;
	private Transform _rightCurtain;
	private Transform _leftCurtain;
	private Animator _rightCurtainAnimator;
	private Animator _leftCurtainAnimator;

	private Image _ticket;
	/// <summary>
	/// Guards against a second tap while the ticket is already hiding, so only one ad is started
	/// per opening.
	/// </summary>
	private bool _ticketReady;
	private Animator _ticketAnimator;
	private GameObject _ticketAvailable;
	private GameObject _ticketUnavailable;
	private Text _ticketUnavailableText;

	private Text _description;

	private ProgressBar _adsProgressBar;
	public Button _watchAdButton;

	private Text _rewardText;
	private Reward _adReward;

	private string _nextTicketInString;

	private string _timerText;

	protected override void Awake()
	{
		base.Awake();
		
		_adImage = transform.Find("Wrapper/CurtainPanel/AdImage").GetComponent<Image>();

		_rightCurtain = transform.Find("Wrapper/CurtainPanel/CurtainRight");
		_leftCurtain = transform.Find("Wrapper/CurtainPanel/CurtainLeft");
		_rightCurtainAnimator = _rightCurtain.GetComponent<Animator>();
		_leftCurtainAnimator = _leftCurtain.GetComponent<Animator>();

		_ticket = transform.Find("Wrapper/Ticket").GetComponent<Image>();
		_ticketAnimator = _ticket.GetComponent<Animator>();

		_ticketAvailable = transform.Find("Wrapper/Ticket/TicketAvailable").gameObject;
		_ticketAvailable.transform.Find("Reward").GetComponent<Text>().text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.Reward");

		_ticketUnavailable = transform.Find("Wrapper/Ticket/TicketUnavailable").gameObject;
		_ticketUnavailableText = _ticketUnavailable.transform.Find("Text").GetComponent<Text>();
		

		_adsProgressBar = transform.Find("Wrapper/BonusRewardPanel/ProgressBar").GetComponent<ProgressBar>();
		_adsProgressBar.SetFormatter(new ProgressBar.SlashFormatter(_adsProgressBar));
		_description = transform.Find("Wrapper/BonusRewardPanel/Description").GetComponent<Text>();

		_watchAdButton = _ticketAvailable.transform.Find("WatchButton").GetComponent<Button>();
		_watchAdButton.onClick.AddListener(() => HideTicketAndWatchAd());
		_rewardText = _ticketAvailable.transform.Find("RewardText").GetComponent<Text>();

		_nextTicketInString = SmartLocalization.LanguageManager.Instance.GetTextValue("Panel.CinemaPanel.NextTicketIn");
	}

	protected override void ApplyObject(object obj)
	{
		_cinema = (Cinema)obj;
		
		_adImage.gameObject.SetActive(false);
		_description.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("Panel.CinemaPanel.Description"), _cinema.adsForReward);
		// The progress bar runs up to the number of ads needed for the chest and shows the
		// building's current count.
		_adsProgressBar.maxValue = _cinema.adsForReward;
		RefreshAdsProgressBar();

		// animations
		_ticketReady = true;
		_ticketAnimator.Play("ShowMIDDLE");
		_rightCurtainAnimator.Play("CurtainRightIdle");
		_leftCurtainAnimator.Play("CurtainLeftIdle");

		// check ticket state
		bool isAdAvailable = _cinema.IsAdAvailable();
		RefreshTicket(isAdAvailable);

		SetTitle(Utils.GetLocalized("Building.Cinema"));
	}
	
	private void RefreshTicket(bool rewardedAdAvailable)
	{
		_ticketAvailable.SetActive(rewardedAdAvailable);
		_watchAdButton.GetComponent<ButtonTransitionAnimator>().SetPulseEnabled(rewardedAdAvailable);

		_ticketUnavailable.SetActive(!rewardedAdAvailable);
		
		_watchAdButton.interactable = rewardedAdAvailable;
		if (rewardedAdAvailable)
		{
			_ticket.color = new Color(1f, 1f, 1f);
			// The reward is fixed when the ticket is shown, so the amount on the ticket is the
			// amount collected.
			_adReward = GetWatchAdReward();
			_rewardText.text = _adReward.Count<Coins>().ToString();
		}
		else
		{
			// The ticket is shaded grey while no ad can be watched.
			_ticket.color = new Color(0.5f, 0.5f, 0.5f);
		}
	}

	private void HideTicketAndWatchAd()
	{
		if (_ticketReady)
		{
			_ticketReady = false;

			_ticketAnimator.Play("HideMIDDLE");
			Invoke(() => WatchAd(), 0.4f);
		}
	}

	private void WatchAd()
	{
		_adImage.gameObject.SetActive(true);

		_rightCurtainAnimator.Play("CurtainRightAnimation");
		_leftCurtainAnimator.Play("CurtainLeftAnimation");

		Invoke(() =>
		{
			_cinema.ShowAd(SuccessCallback);
		}, 1.5f);
	}

	private void SuccessCallback()
	{
		_rightCurtainAnimator.Play("CurtainRightIdle");
		_leftCurtainAnimator.Play("CurtainLeftIdle");

		RefreshAdsProgressBar();

		// The first reward item is logged for analytics before the reward is collected.
		MyGameAnalytics.LogResourceGet(_adReward.items[0], MyGameAnalytics.RESOURCE_FLOW_WAY.Cinema);
		_adReward.Collect();
		Events.Trigger(GameEvent.Type.WATCH_MOVIE, _cinema.GetType());
		Dismiss();
	}

	private Reward GetWatchAdReward()
	{
		// Coins scale with the farm level. For example, 10 per level at level 7 gives 70.
		int coins = Params.GetGeneralGameParam<int>("CINEMA_WATCH_AD_REWARD_PER_LEVEL") * GameController.farmLevel;

		Reward reward = new Reward();
		return reward.SetCoins(coins);
	}

	protected override void LazyUpdate()
	{
		base.LazyUpdate();
		
		RefreshTicketTimerText();
	}

	private void RefreshTicketTimerText()
	{
		// The countdown is shown only while an ad is loaded. Once the cooldown from the last ad
		// has passed, the ticket is switched to available on each update, which also computes the
		// reward again.
		if (AdManager.instance.IsRewardedAdAvailable(false))
		{
			if (!AdManager.IsRewardedAdAvailableForTime(_cinema.lastAdDate))
			{
				_timerText =
					string.Format("{0}: {1}", _nextTicketInString,
					Utils.FormatTime(Convert.ToInt64(AdManager.GetTimeToNextAd(_cinema.lastAdDate).TotalSeconds)));
				_ticketUnavailableText.text = _timerText;
			}
			else
			{
				RefreshTicket(true);
			}
		}
		else
		{
			// With no ad loaded, a no-ads message takes the place of the timer.
			_ticketUnavailableText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("UI.NoAds");
		}
	}

	private void RefreshAdsProgressBar()
	{
		// Called again after the ad, so the bar shows the count that the building's OnAdWatched
		// has updated or reset.
		_adsProgressBar.SetProgress(_cinema.adsWatched);
	}
}
