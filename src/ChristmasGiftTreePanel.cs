/*
 * Panel for the gift tree with three states chosen from the tree each time it is applied. When a
 * gift is pending, it shows the gift icon and count with a claim button. When an ad is ready, it
 * shows a gift placeholder and a watch button. Otherwise it shows the gifts left and a countdown
 * that LazyUpdate refreshes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChristmasGiftTreePanel : Panel
{
	private Text _description;
	private Text _counter;
	private Text _timer;
	private ButtonTransitionAnimator _adButton;
	private ButtonTransitionAnimator _claimButton;

	private GameObject _rewardWrapper;
	private Text _rewardCounter;
	private Image _rewardImage;

	private ChristmasGiftTree _christmasTree;

	protected override void Awake()
	{
		_description = transform.Find("Content/Description").GetComponent<Text>();
		_description.text = Utils.GetLocalized("Building.ChristmasGiftTree.Description");

		_counter = transform.Find("Content/Counter").GetComponent<Text>();
		_timer = transform.Find("Content/Timer").GetComponent<Text>();

		_adButton = transform.Find("Content/AdButton").GetComponent<ButtonTransitionAnimator>();
		Utils.SetListener(_adButton.button.onClick, WatchAd);
		_adButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("City.ChristmasTree.GetGift").ToUpper();

		_claimButton = transform.Find("Content/ClaimButton").GetComponent<ButtonTransitionAnimator>();
		// Both the claim button and the reward icon lead to ClaimReward.
		Utils.SetListener(_claimButton.button.onClick, ClaimReward);

		_rewardWrapper = transform.Find("Content/GiftWrapper").gameObject;
		_rewardImage = transform.Find("Content/GiftWrapper/Icon").GetComponent<Image>();
		_rewardCounter = transform.Find("Content/GiftWrapper/Count").GetComponent<Text>();
		Utils.SetListener(_rewardImage.GetComponent<Button>().onClick, ClaimReward);

		// The panel cannot be closed by tapping outside; the close button is shown only while an
		// ad is ready.
		dismissOutside = false;

		base.Awake();
	}

	protected override void ApplyObject(object obj)
	{
		_christmasTree = obj as ChristmasGiftTree;

		SetTitle(_christmasTree.buildingName);

		bool adAvailable = _christmasTree.IsAdAvailable();

		ProductCount reward = _christmasTree.currentGift;
		// The counter and timer appear only when there is no pending gift and no ad to watch. The
		// claim button is shown whenever no ad is ready, even in this counter state.
		bool showCounter = reward == null && !adAvailable;

		_rewardWrapper.SetActive(!showCounter);
		_counter.gameObject.SetActive(showCounter);
		_timer.gameObject.SetActive(showCounter);

		_claimButton.gameObject.SetActive(!adAvailable);
		_adButton.gameObject.SetActive(adAvailable);
		_closeButton.gameObject.SetActive(adAvailable);

		if (reward != null)
		{
			_rewardCounter.text = string.Format("+{0}", reward.count);
			// A packed decoration is shown by the icon of the decoration type it wraps, not by the
			// icon of the wrapper.
			if (reward.product is PackedDecoration)
			{
				UIController.DisplaySprite(((PackedDecoration) reward.product).type, _rewardImage);
			}
			else
			{
				UIController.DisplaySprite(reward.type, _rewardImage);
			}
			
			_claimButton.SetPulseEnabled(true);
		}
		else if (adAvailable)
		{
			_rewardCounter.text = null;
			UIController.DisplaySprite("Gift", _rewardImage);
			
			_adButton.SetPulseEnabled(true);
		}
		else
		{
			_claimButton.SetPulseEnabled(false);
			_counter.text = Utils.GetLocalized("City.ChristmasTree.GiftsLeft", _christmasTree.giftsLeft);
			LazyUpdate();
		}
	}

	protected override void LazyUpdate()
	{
		base.LazyUpdate();

		if (_christmasTree != null)
		{
			_timer.text = Utils.GetLocalized("City.ChristmasTree.NextGiftIn", Utils.FormatLong(_christmasTree.timeToNextGift));
		}
	}

	private void WatchAd()
	{
		// After the ad, Recreate is called so the panel can move to the pending-gift state.
		_christmasTree.ShowAd(() => { Recreate(); });
	}
	
	private void ClaimReward()
	{
		_christmasTree.ClaimReward(_rewardImage.transform.position);
		Dismiss();
	}
	
	protected override void OnDismiss()
	{
		base.OnDismiss();
		
		// Tells the tree that focus is gone, so it shows its gift cloud again if another ad is
		// ready.
		_christmasTree.OnFocusLost();
	}
}
