/*
 * Builds each day's duties and rewards and scores the results. Duties come from two template
 * pools, regular and special: the available time is scaled by farm level for each pool, each
 * template turns it into a target clamped to its own minimum and maximum, and templates are drawn
 * at random without repeats, skipping any that cannot coexist with ones already chosen. Rewards
 * rotate through a fixed list of reward kinds, one per duty, with coin and experience amounts
 * rising with farm level. The rating maps summed duty progress onto grades F to A and logs
 * analytics events.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class DutyGenerator {

	/// <summary>
	/// canUseInDay allows every day unless replaced; the quantity is computed only when a reward is
	/// created.
	/// </summary>
	private class RewardType {
		public Predicate<int>	canUseInDay = d => true;
		private Type _productType;
		private Func<int> _quantityProvider;

		public RewardType(Type product, int count) : this(product, () => count) { }
		public RewardType(Type product, Func<int> quantityProvider) {
			_productType = product;
			_quantityProvider = quantityProvider;
		}

		public Reward CreateReward() {
			Product reward;
			// Any farm tool type becomes a random tool for the current farm level instead of the
			// listed type.
			if (typeof(FarmTool).IsAssignableFrom(_productType)) {
				reward = FarmTool.GetRandomProduct(GameController.farmLevel);
			} else {
				reward = Product.FromType<Product>(_productType);
			}
			int count = _quantityProvider();

			// New rewards are active, which the controller treats as not yet collected.
			return new Reward(new ProductCount[0]).Add(new ProductCount(reward, count)).SetActive(true);
		}
	}

	private const int COINS_MIN = 100;
	private const int COINS_MAX = 990;

	private const int EXP_MIN = 50;
	private const int EXP_MAX = 500;

	private List<DutyTemplate>			_regularTemplates;
	private List<DutyTemplate>			_specialTemplates;

	private List<RewardType>			_rewardTypes;

	public DutyGenerator() {
		_regularTemplates = new List<DutyTemplate> {
			new AnimalFeedDuty(),
			new AnimalProductDuty(),
			new HarvestCropDuty(),
			new PetCareDuty(),
			new ProductionDuty(),
			new FishingCommonDuty(),
		};
		_specialTemplates = new List<DutyTemplate> {
			new CoinsDuty(),
			new ExperienceDuty(),
			new TruckOrdersDuty(),
			new AnimalAddDuty(),
			new BuildDuty(),
			new CollectFruitDuty(),
			new CollectibleCardsDuty(),
			new CollectToolsDuty(),
			new ReachLevelDuty(),
            new StorageUpgradeDuty(),
			new TreasureChestDuty(),
			new TractorOrdersDuty(),
			new TrainOrdersDuty(),
			new FishingRareDuty(),
			new FishingUniqueDuty()
		};

		_rewardTypes = new List<RewardType> {
            new RewardType(typeof(Coins), () => CalculateCoinsAmount()),
            new RewardType(typeof(Experience), () => CalculateExperienceAmount()),
			new RewardType(typeof(FarmTool), 1),
			new RewardType(typeof(Gems), 1),
			new RewardType(typeof(GoldChestProduct), 1)
		};
	}

	private static int CalculateCoinsAmount() {
		int farmLvl = GameController.farmLevel;
		int startLevel = DutyController.MIN_LEVEL;
		// Level 5 gives 0, raised to 100; level 15 gives 500; from level 25 on, the 990 cap holds.
		// The value then goes through Utils.RoundOff with step 10.
		int coins = (int) UnityEngine.Mathf.Clamp((farmLvl - startLevel) * 0.5f * 100, COINS_MIN, COINS_MAX);
		return Utils.RoundOff(coins, 10);
	}

	private static int CalculateExperienceAmount() {
		int farmLvl = GameController.farmLevel;
		int startLevel = DutyController.MIN_LEVEL;
		// Half the coin rate: level 15 gives 250, kept within 50..500, with the cap reached at
		// level 25.
		int exp = (int) UnityEngine.Mathf.Clamp((farmLvl - startLevel) * 0.5f * 50, EXP_MIN, EXP_MAX);
		return Utils.RoundOff(exp, 10);
	}

	public List<Duty> Generate(int regularCount, int specialCount, int availableTime) {
		List<Duty> result = new List<Duty>();
		int farmLevel = GameController.farmLevel;

		// Regular duties come first in the result; either group may be shorter than asked when too
		// few templates qualify.
		result.AddRange(Generate(_regularTemplates, regularCount, ScaleRegularDutyTime(availableTime, farmLevel)));
		result.AddRange(Generate(_specialTemplates, specialCount, ScaleSpecialDutyTime(availableTime, farmLevel)));

		return result;
	}

	public List<Duty> GenerateFirstDuties() {
		BuildDuty			build = new BuildDuty();

		List<Duty>	result = new List<Duty>();

		result.Add(new Duty(new PetCareDuty(), 10));
		// HarvestCropDuty reuses EXP_MIN (50) as its target; BuildDuty gets what it allows in one
		// second.
		result.Add(new Duty(new HarvestCropDuty(), EXP_MIN));
		result.Add(new Duty(new ProductionDuty(), 10));
		result.Add(new Duty(new ExperienceDuty(), 500));
		result.Add(new Duty(build, build.GetPossibleExecutionsInTime(1)));

		return result;
	}

	private int ScaleRegularDutyTime(int availableTime, int farmLevel) {
		//due to a huge number of chicken farms rope of duty difficulty changes
		float	factor;
		// Above level 10 the factor rises linearly to 1 at level 35; up to level 10 it is
		// quadratic towards level 19. Level 5 gives (5/19)² ≈ 0.069, so 28800 s becomes 1994 s;
		// level 10 gives 0.277, level 11 0.314, level 20 0.571.
		if (farmLevel > 10)
		{
			factor = UnityEngine.Mathf.Min(1, farmLevel / 35f);
		}
		else
		{
			factor = UnityEngine.Mathf.Pow(UnityEngine.Mathf.Min(1, farmLevel / 19f), 2);
		}
		
		return (int) (availableTime * factor);
	}

	private int ScaleSpecialDutyTime(int availableTime, int farmLevel) {
		//due to a huge number of chicken farms rope of duty difficulty changes
		float factor = UnityEngine.Mathf.Pow(UnityEngine.Mathf.Min(1, farmLevel / 20f), 2);
		return (int) (availableTime * factor);
	}

	private List<Duty> Generate(List<DutyTemplate> templates, int count, int availableTime) {
		Dictionary<DutyTemplate, int> targets = CalculateTargets(templates, availableTime);

		// Only templates with a positive target can be drawn; the loop stops once enough duties
		// are chosen or the draw returns null.
		int candidatesCount = targets.Values.Count(t => t > 0);
		List<Duty> result = new List<Duty>();

		DutyTemplate next = null;
		do {
			next = Utils.RandomWithWeight(targets.Keys, candidatesCount, t => targets[t] == 0 ? 0 : 1);
			if (next != null) {
				bool permitted = result.TrueForAll(d => d.template.CanCoexistWith(next));
				if(permitted) {
					int target = targets[next];
					result.Add(new Duty(next, target));
				}
				// Zeroed whether accepted or not, so a conflicting template is not tried again.
				targets[next] = 0;
				candidatesCount--;
			}
		} while (result.Count < count && next != null);

		return result;
	}

	private Dictionary<DutyTemplate, int> CalculateTargets(List<DutyTemplate> templates, int availableTime) {
		// A template's estimate is clamped to its own limits: AnimalFeedDuty estimating 3 is
		// raised to its minimum of 10.
		Dictionary<DutyTemplate, int> result = templates.ToDictionary(t => t, t => UnityEngine.Mathf.Clamp(t.GetPossibleExecutionsInTime(availableTime), t.GetMinPossibleExecutions(), t.GetMaxPossibleExecutions()));
		return result;
	}

	public List<Reward> GenerateFirstRewards() {
		List<Reward> result = new List<Reward>();

		result.Add(Reward.Coins(200).SetActive(true));
		result.Add(Reward.Experience(EXP_MIN).SetActive(true));
		// These indices rely on the constructor's order: a farm tool, one gem and one gold chest.
		result.Add(_rewardTypes[2].CreateReward());
		result.Add(_rewardTypes[3].CreateReward());
		result.Add(_rewardTypes[4].CreateReward());

		return result;
	}

	public List<Reward> GenerateRewards(List<Duty> duties, int forDay) {
		List<Reward> result = new List<Reward>();

		int count = -1;

		// Kinds rotate from the first for each duty, skipping any not allowed that day: five
		// duties get coins, experience, tool, gems, chest; a sixth wraps to coins. At least one
		// kind must allow the day for the search to end.
		for (int i = 0; i < duties.Count; ++i) {
			do {
				count = (count + 1) % _rewardTypes.Count;
			} while (!_rewardTypes[count].canUseInDay(forDay));
			
			result.Add(_rewardTypes[count].CreateReward());
		}

		return result;
	}

	public string CalculateRating(List<Duty> duties) {
		// Each duty is logged as completed, or with its counter/target, before scoring.
		foreach(Duty d in duties) {
			if(d.IsCompleted()) {
				MyGameAnalytics.LogDesign("DUTY_COMPLETED", d.GetName());
			} else {
				MyGameAnalytics.LogDesign("DUTY_INCOMPLETED", new Pair<MyGameAnalytics.ParameterType, string>(MyGameAnalytics.ParameterType.TYPE, d.GetName()), new Pair<MyGameAnalytics.ParameterType, string>(MyGameAnalytics.ParameterType.COUNT, d.GetCounter() + "/" + d.GetTarget()));
			}
		}

		string[] ratingValues = new string [] {
			"F", "E", "D", "C", "B", "A"
		};
		int count = duties.Count;
		// Each duty is worth up to 5/count grade steps of its capped progress. With 5 duties and
		// 3.6 total progress the score is 3.6, rounding to index 4 (B), and the fraction 0.6 adds
		// "-", giving B-; a score of 3.3 gives C+.
		float dutyScore = (ratingValues.Length - 1) * 1f / count;
		float sum = duties.Sum(d => d.GetProgress());
		float score = dutyScore * sum;
		int ratingIndex = UnityEngine.Mathf.RoundToInt(score);
		string result = ratingValues[ratingIndex];
		float modifier = score % 1;
		if (modifier > 0) {
			result += modifier < 0.5 ? "+" : "-";
		}
		MyGameAnalytics.LogDesign("DUTIES_RATING", result);
		return result;
	}

    #region Debug/Administration
    /// <summary>
    /// Logs the clamped targets of both pools for an 8-hour window at the current farm level.
    /// </summary>
    public static void Test() {
        DutyGenerator g = new DutyGenerator();
        Dictionary<DutyTemplate, int> result = g.CalculateTargets(g._regularTemplates, g.ScaleRegularDutyTime(8 * 3600, GameController.farmLevel));
        foreach (KeyValuePair<DutyTemplate, int> pair in result) {
            UnityEngine.Debug.LogFormat("{0}: {1}", pair.Key.GetType().Name, pair.Value);
        }
        result = g.CalculateTargets(g._specialTemplates, g.ScaleSpecialDutyTime(8 * 3600, GameController.farmLevel));
        foreach (KeyValuePair<DutyTemplate, int> pair in result)
        {
            UnityEngine.Debug.LogFormat("{0}: {1}", pair.Key.GetType().Name, pair.Value);
        }
    }

    /// <summary>
    /// Logs each template's unclamped estimate for the given seconds; readable only labels the
    /// output.
    /// </summary>
    public void Test(int seconds, string readable) {
        UnityEngine.Debug.LogFormat("Testing templates with {0}", readable);
        foreach (DutyTemplate t in _regularTemplates) {
            UnityEngine.Debug.LogFormat("{0} can occur {1} times during {2}", t.GetType().Name, t.GetPossibleExecutionsInTime(seconds), readable);
        }

        foreach (DutyTemplate t in _specialTemplates) {
            UnityEngine.Debug.LogFormat("{0} can occur {1} times during {2}", t.GetType().Name, t.GetPossibleExecutionsInTime(seconds), readable);
        }
    }
    #endregion
}
