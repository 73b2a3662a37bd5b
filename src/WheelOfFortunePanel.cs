/*
 * Shows the wheel's jackpot row, the free-spin button and the spin status for one Casino. Init
 * must run first, because every refresh reads _casino. Jackpot stars come from the wheel, and each
 * one adds a spin and pays coins that grow with stars lit and farm level. A watched ad refreshes
 * the button, clears a full star row and brightens the wheel.
 */
using System;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class WheelOfFortunePanel : View
{
	const int JACKPOT_STARS = 3;
	WheelOfFortune _wheelOfFortune;
	CanvasGroup _wheelOfFortuneCanvasGroup;
	CanvasGroup[] _jackpotStars;
	Text _currentJackpot;
	Text _reward1Text, _reward2Text, _reward3Text;
	Button _newSpinButton;
	Image _newSpinAdImage;
	Text _nextFreeSpinText;
	Text _newSpinText;

	/// <summary>
	/// The number of lit stars, from 0 to JACKPOT_STARS. It is reset only once all three are lit.
	/// </summary>
	int _jackpotCount = 0;
	ProductCount _newSpinPrice;
	int _jackpotPerFarmLevel;
	int _baseSpinPrice;

	Casino _casino;
	string _nextSpinInString;

	bool _adButtonAvailable;

	protected virtual void Awake()
	{
		_jackpotStars = new CanvasGroup[JACKPOT_STARS];
		for (int i = 0; i < JACKPOT_STARS; i++)
		{
			_jackpotStars[i] = transform.Find("JackpotPanel/StarsPanel").GetChild(i).GetComponent<CanvasGroup>();
		}
			
		_wheelOfFortune = transform.Find("WheelOfFortune").GetComponent<WheelOfFortune>();

		_wheelOfFortuneCanvasGroup = _wheelOfFortune.GetComponent<CanvasGroup>();

		transform.Find("JackpotPanel/Label").GetComponent<Text>().text = Utils.GetLocalized("Panel.CasinoPanel.Jackpot").ToUpper();
		_currentJackpot = transform.Find("JackpotPanel/CurrentJackpot").GetComponent<Text>();
		_currentJackpot.text = 0.ToString();

		_reward1Text = transform.Find("JackpotPanel/RewardsPanel/Reward1Panel/Text").GetComponent<Text>();
		_reward2Text = transform.Find("JackpotPanel/RewardsPanel/Reward2Panel/Text").GetComponent<Text>();
		_reward3Text = transform.Find("JackpotPanel/RewardsPanel/Reward3Panel/Text").GetComponent<Text>();

		_nextFreeSpinText = transform.Find("JackpotPanel/FreeSpinLabel").GetComponent<Text>();

		_newSpinButton = transform.Find("JackpotPanel/NewSpinButton").GetComponent<Button>();
		_newSpinButton.onClick.AddListener(() => BuySpin());

		_newSpinAdImage = _newSpinButton.transform.Find("AdImage").GetComponent<Image>();

		_newSpinText = _newSpinButton.transform.Find("Text").GetComponent<Text>();
		_newSpinText.text = LanguageManager.Instance.GetTextValue("Panel.CasinoPanel.GetFreeSpinNow").ToUpper();
		_nextSpinInString = LanguageManager.Instance.GetTextValue("Panel.CasinoPanel.FreeSpinIn");
	}

	public void Init(Casino casino)
	{
		_casino = casino;
		ApplyObject(casino);
		RefreshNewSpinButton();
		RefreshWheelOfFortune();
	}

	public void RefreshNewSpinButton()
	{
		_adButtonAvailable = false;

		// Branches are checked in priority order: held spins or an active spin show the count,
		// then an available casino ad shows the button, then no rewarded ads, then the cooldown
		// countdown. If none matches, the label keeps its earlier text.
		if (_casino.GetSpins() > 0 || _wheelOfFortune.isSpinning)
		{
			_nextFreeSpinText.text = string.Format("{0}: {1}", LanguageManager.Instance.GetTextValue("Panel.CasinoPanel.Spins"), _casino.GetSpins());
		}
		else if (_casino.IsAdAvailable())
		{
			_adButtonAvailable = true;
		}
		else if (!AdManager.instance.IsRewardedAdAvailable(false))
		{
			_nextFreeSpinText.text = LanguageManager.Instance.GetTextValue("UI.NoAds");
		}
		else if (!AdManager.IsRewardedAdAvailableForTime(_casino.lastAdDate))
		{
			_nextFreeSpinText.text = string.Format("{0}:\n{1}", _nextSpinInString, Utils.HoursMinutesAndSeconds(AdManager.GetTimeToNextAd(_casino.lastAdDate)));
		}

		// The label and the ad button are shown in turn, never both.
		_nextFreeSpinText.gameObject.SetActive(!_adButtonAvailable);
		_newSpinButton.gameObject.SetActive(_adButtonAvailable);
		_newSpinButton.GetComponent<ButtonTransitionAnimator>().SetPulseEnabled(_adButtonAvailable);
	}

	void BuySpin()
	{ 
		_casino.ShowAd(SuccessCallback);
	}

	void SuccessCallback()
	{
		Events.Trigger(GameEvent.Type.AD_WATCHED, _casino.GetType());

		RefreshNewSpinButton();
		ResetJackpotStars();
		RefreshWheelOfFortune();
	}

	public void RefreshWheelOfFortune()
	{
		_wheelOfFortuneCanvasGroup.alpha = _casino.GetSpins() > 0 ? 1 : 0.5f;
	}

	public void ResetJackpotStars()
	{
		// A full row is cleared only here, after an ad is watched, so stars gathered in a partial
		// row carry over.
		if (_jackpotCount == JACKPOT_STARS)
		{
			_jackpotCount = 0;
			_currentJackpot.text = (0).ToString();
			foreach (var star in _jackpotStars)
			{
				star.alpha = 0.3f;
			}
		}
	}

	public void AddJackpotStar(Vector3 pos)
	{
		// Once all three stars are lit, more jackpots light nothing new but still pay the
		// three-star amount.
		if (_jackpotCount < JACKPOT_STARS)
		{
			_jackpotStars[_jackpotCount].alpha = 1;
			_jackpotCount++;
		}
			
		_casino.AddSpin();

		// The payout uses the lit star count after this star. With 10 per level at farm level 5,
		// the first star pays 50, the second 100 and the third 150.
		int coins = _jackpotPerFarmLevel * _jackpotCount * GameController.farmLevel;
		_currentJackpot.text = coins.ToString();

		var prodCount = new ProductCount(new Coins(), coins);
		MyGameAnalytics.LogResourceGet(prodCount, MyGameAnalytics.RESOURCE_FLOW_WAY.Jackpot);
		new Reward(prodCount).Collect(pos, false, "claimReward");
	}

	protected override void ApplyObject(object obj)
	{
		_jackpotPerFarmLevel = Params.GetGeneralGameParam<int>("CASINO_WHEEL_OF_FORTUNE_JACKPOT_PER_FARM_LEVEL");
		_baseSpinPrice = Params.GetGeneralGameParam<int>("CASINO_WHEEL_OF_FORTUNE_NEW_SPIN_PRICE");

		// The labels show the three-, two- and one-star payouts, computed the same way as in
		// AddJackpotStar.
		_reward1Text.text = (_jackpotPerFarmLevel * JACKPOT_STARS * GameController.farmLevel).ToString();
		_reward2Text.text = (_jackpotPerFarmLevel * (JACKPOT_STARS - 1) * GameController.farmLevel).ToString();
		_reward3Text.text = (_jackpotPerFarmLevel * (JACKPOT_STARS - 2) * GameController.farmLevel).ToString();
	}

	public Casino casino { get { return _casino; } }

	protected override void LazyUpdate()
	{
		base.LazyUpdate();

		// While no spin is held, the status is refreshed on every lazy update so the countdown
		// keeps ticking.
		if (_casino.GetSpins() == 0)
			RefreshNewSpinButton();
	}
}
