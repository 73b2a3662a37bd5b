/*
 * Runs a yearly ad-for-gift tree that is active for 40 days from 5 December. Awake picks which
 * yearly window applies to the current date. OnGameInitialized fills the pool of types a gift can
 * be drawn from. Each watched ad creates one pending gift through GenerateGift, which is saved
 * with the building and handed out by ClaimReward. The rule of one gift per day comes from
 * GetAdsDelayInHours and from the count in giftsLeft.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using System.Linq;

public class ChristmasGiftTree : AdBuilding
{
	private const int START_DAY = 5;
	private const int START_MONTH = 12;
	private const int DURATION = 40;

	private static readonly Type[] CATEGORIES = new Type[]
	{
		typeof(FarmTool),
		typeof(Gems),
		typeof(Coins),
		typeof(Decoration)
	};

	/// <summary>
	/// Pool of gift types, filled in OnGameInitialized and filtered by category in GenerateGift.
	/// </summary>
	private List<Type> _giftTypes = new List<Type>();

	private int _adsWatched;
	private ProductCount _gift;

	private DateTime _startTime;
	private DateTime _endTime;

	public int adsWatched
	{
		get { return _adsWatched; }
	}

	public int giftsLeft
	{
		get
		{
			DateTime time = Utils.CurrentTime();
			if (isGiftTime)
			{
				// Only the day of the month is compared, so an ad watched on this day counts as
				// today's gift. For example, with the start at 5 December 00:00 and now at 7
				// December 10:00, daysPassed is 2. If an ad was watched today, the result is 40 -
				// 2 - 1 = 37.
				bool claimed = lastAdDate.Day == time.Day;
				int daysPassed = (int)(time - _startTime).TotalDays;
				return DURATION - daysPassed - (claimed ? 1 : 0);
			}
			return 0;
		}
	}
	
	public TimeSpan timeToNextGift
	{
		get
		{
			DateTime time = Utils.CurrentTime();
			if (time < _startTime)
			{
				return _startTime - time;
			}

			if (giftsLeft == 0)
			{
				// With no gifts left, a year is returned as a large wait.
				return TimeSpan.FromDays(365);
			}

			// Time to the next midnight, for example 1.5 hours at 22:30.
			return time.AddDays(1).Date - time;
		}
	}

	public bool isGiftTime
	{
		get
		{
			DateTime time = Utils.CurrentTime();
			return time >= _startTime && time <= _endTime;
		}
	}

	public ProductCount currentGift
	{
		get { return _gift; }
	}

	protected override void Awake()
	{
		base.Awake();
		
		DateTime year = Utils.CurrentTime();
		_startTime = new DateTime(year.Year, START_MONTH, START_DAY);
		_endTime = _startTime.AddDays(DURATION);
		if (_endTime < year)
		{
			_startTime = _startTime.AddYears(1);
			_endTime = _endTime.AddYears(1);
		}
		else if (_startTime.AddYears(-1).AddDays(DURATION) >= year)
		{
			_startTime = _startTime.AddYears(-1);
			_endTime = _startTime.AddDays(DURATION);
		}
	}
	
	protected override void OnGameInitialized()
	{
		base.OnGameInitialized();
		
		List<Type> tools = Product.GetProductsOfType(typeof(FarmTool));
		_giftTypes.AddRange(tools);
		_giftTypes.Add(typeof(Gems));
		_giftTypes.Add(typeof(Coins));
		// Only decorations that are plants or miscellaneous items join the pool; FarmTool types
		// are added by class, and Gems and Coins by type.
		_giftTypes.AddRange(Shop.decorations.Where(t => typeof(Plant).IsAssignableFrom(t) || typeof(Miscelanous).IsAssignableFrom(t)));

		adsEnabled = Utils.CHRISTMAS_DECORATIONS;
	}

	public override int GetFarmMinLevel()
	{
		return 5;
	}
	
	protected override void OnClickWhenLocked()
	{
		ShowDefaultUnlockMessage();
	}
	
	protected override void PlayFocusSound() { }

	protected override void RefreshVisualState()
	{
		if (IsAdAvailable())
		{
			ShowCloudMessage(UIController.GetSprite("Gift"));
		}
	}

	protected override void OnAdWatched()
	{
		base.OnAdWatched();
		
		_gift = GenerateGift();
		_adsWatched++;
		Events.Trigger(GameEvent.Type.AD_WATCHED, GetType());
	}

	private ProductCount GenerateGift()
	{
		// _adsWatched is increased only after this call in OnAdWatched, so the first ad always
		// gives one gem and the second always gives one saw.
		if (_adsWatched == 0)
		{
			return new ProductCount(new Gems(), 1);
		}
		
		if (_adsWatched == 1)
		{
			return new ProductCount(new Saw(), 1);
		}
		
		Type category = Utils.Random(CATEGORIES);
		
		Func<Type, bool> predicate;
		if (category == typeof(Decoration))
		{
			int level = GameController.farmLevel;
			// For decorations, only those whose shop minimum level is at or below the current farm
			// level can be drawn.
			predicate = t => category.IsAssignableFrom(t) && Shop.GetMinLevel(t) <= level;
		}
		else
		{
			predicate = t => category.IsAssignableFrom(t);
		}
		
		Type giftType = Utils.Random(_giftTypes.Where(predicate).ToList());
		Product gift;
		if (typeof(Product).IsAssignableFrom(giftType))
		{
			gift = Product.FromType<Product>(giftType);
		}
		else
		{
			// Types in the pool that are not Product, such as shop decorations, are wrapped as a
			// packed decoration.
			gift = new PackedDecoration(giftType);
		}
		
		int amount = 1;
		// Only coins get a random amount; every other gift is a single item.
		if (gift is Coins)
		{
			amount = gift.GetRandomQuantity();
		}
		
		return new ProductCount(gift, amount);
	}
	
	protected override bool IgnoreDailyLimits()
	{
		return true;
	}
	
	protected override int GetAdsPerSession()
	{
		return 1;
	}

	protected override float GetAdsDelayInHours()
	{
		DateTime time = Utils.CurrentTime();
		// If the last ad was on today's day of the month, the wait runs from that ad to the
		// following midnight. For example, an ad at 18:00 gives 6 hours. Otherwise there is no
		// delay.
		if (time.Day == lastAdDate.Day)
		{
			return (float)(lastAdDate.AddDays(1).Date - lastAdDate).TotalHours;
		}

		return 0;
	}

	public override Type GetPanelType()
	{
		return typeof(ChristmasGiftTreePanel);
	}

	public override string GetPanelPrefab()
	{
		return Prefabs.UI_CHRISTMAS_GIFT_TREE_PANEL;
	}

	public override bool OnClick(PointerEventData eventData)
	{
		DateTime time = Utils.CurrentTime();
		// Checks run in order: before the window, the player sees how long to wait; when no gifts
		// are left or the window is over, a done message; when offline, an alert; only after these
		// does the base click go on.
		if (time < _startTime)
		{
			UIController.ShowToastMessage(Utils.GetLocalized("City.ChristmasTree.NextGiftIn", Utils.FormatLong(timeToNextGift)));
			return true;
		}
		
		if (giftsLeft == 0 || time > _endTime)
		{
			UIController.ShowToastMessage(Utils.GetLocalized("City.ChristmasTree.AllGiftsReceived"));
			return true;
		}
		
		if (!BackendManager.isNetworkAvailable)
		{
			UIController.instance.ShowOfflineAlert();
			return true;
		}
		
		return base.OnClick(eventData);
	}

	public override void OnFocusLost()
	{
		base.OnFocusLost();
		if (IsAdAvailable())
		{
			ShowCloudMessage(UIController.GetSprite("Gift"));
		}
	}

	public override void WriteState(ES2Writer writer)
	{
		base.WriteState(writer);

		writer.Write(_adsWatched);
		// A presence flag comes before the gift so ReadState knows whether a ProductCount follows.
		// If the flag is false on read, _gift is left as it was.
		writer.Write(_gift != null);
		if (_gift != null)
		{
			writer.Write(_gift);
		}
	}

	public override void ReadState(StateReader reader)
	{
		base.ReadState(reader);
		
		_adsWatched = reader.Read<int>();
		bool hasGift = reader.Read<bool>();
		if (hasGift)
		{
			_gift = reader.Read<ProductCount>();
		}
	}

	public override bool IsMovable()
	{
		return false;
	}

	public void ClaimReward(Vector3 canvasPosition)
	{
		if (_gift != null)
		{
			if (_gift.product is StorageProduct)
			{
				// For storage products, the storage of that type is woken before the reward is
				// collected.
				Storage.ForType(_gift.type).AwakeForceMode();
			}
			new Reward(_gift.WithSpecialAnimation()).Collect(canvasPosition, false, "claimReward");
			// Clearing the gift makes a second claim do nothing and lets the panel show the
			// counter state again.
			_gift = null;
		}
	}
}
