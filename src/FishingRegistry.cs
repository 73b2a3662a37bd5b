/*
 * Keeps per-fish-type catch history and per-rod upgrade levels in a lazily created singleton that
 * registers itself with GameSerializer on first use. Construction sorts the static fish list,
 * creates an empty Entry for each listed fish type and sets every listed rod to level 1; ReadState
 * can then overwrite these from a save. Catches reported through OnFishCaught update an Entry,
 * which unlocks gem rewards as the best mass crosses weight tiers, and ClaimReward later collects
 * them. Static helpers map a fish type to its maximum mass, weight tier and colors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Serializable, static registry of all fish and rods
/// </summary>
public class FishingRegistry : SerializableObject
{
	#region Instance
	
	private static FishingRegistry _instance;

	private FishingRegistry()
	{
		GameSerializer.RegisterController(this);
        
        // Sorts with the Fish type's default comparison, so the order returned by GetFishList
        // follows that comparison rather than the listing below.
        _fish.Sort();
		_fish.ForEach(f => EnsureFishType(f.GetType()));
		_rods.ForEach(rod => _rodRegistry[rod.GetType()] = new RodEntry{rodType = rod.GetType(),level = 1});
	}

	public static FishingRegistry instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new FishingRegistry();
			}

			return _instance;
		}
	}
	#endregion

	#region Rod & Fish Objects


	private readonly Dictionary<Type, Entry> _fishRegistry = new Dictionary<Type, Entry>();
	private readonly Dictionary<Type,RodEntry> _rodRegistry = new Dictionary<Type, RodEntry>();
	
	/// <summary>
	/// Holds one instance per fish type, used for lists and type lookups; registry entries are
	/// keyed by Type.
	/// </summary>
	private static  List<Fish> _fish = new List<Fish>
	{
		new Bleak(),
		new Bream(),
		new Carp(),
		new Catfish(),
		new Clam(),
		new Crab(),
		new Eel(),
		new GoldFish(),
		new Octopus(),
		new Perch(),
		new Pike(),
		new Roach(),
		new Salmon(),
		new Seahorse(),
		new Starfish(),
		new Turtle(),
	};

	private static List<FishingRod> _rods = new List<FishingRod>
	{
		new RookieRod(),
		new RegularRod(),
		new IntermediateRod(),
		new AdvancedRod(),
		new ExpertRod(),
		new MasterRod(),
	};

	#endregion

	#region Getters

	public static float GetMaxMass(Type fishType)
	{
		return GameController.parameters.GetParam<float>("Fish", fishType.Name, Params.MAX_MASS);
	}

	/// <summary>
	/// Mass equal to the maximum is Purple; below it, mass is divided into thirds. With a maximum
	/// of 3, mass 1.5 gives floor(1.5) = Silver and 2.9 gives Gold.
	/// </summary>
	public static WeightLevel GetWeightLevel(Type fishType, float mass)
	{
		float maxMass = GetMaxMass(fishType);
		if (mass == maxMass) return WeightLevel.Purple;
		return (WeightLevel) Mathf.FloorToInt(Mathf.Clamp(mass / (maxMass / 3f),0, 2));
	}
		

	public static Color GetColorForFish(Fish fish)
	{
		return GetColorForFish(fish.GetType());
	}

	/// <summary>
	/// Common is tested before rare, and any type that is neither is treated as unique.
	/// </summary>
	public static Color GetColorForFish(Type fishType)
	{
		if (typeof(FishCommon).IsAssignableFrom(fishType))
		{
			return Colors.FISH_COMMON;
		}
		if (typeof(FishRare).IsAssignableFrom(fishType))
		{
			return Colors.FISH_RARE;
		}
		return Colors.FISH_UNIQUE;
	}

	/// <summary>
	/// Tests the same categories in the same order as GetColorForFish, but on the instance.
	/// </summary>
	public static Color GetGlowColorForFish(Fish fish)
	{
		if (fish is FishCommon)
		{
			return Colors.FISH_COMMON_GLOW;
		}
	
		if (fish is FishRare)
		{
			return Colors.FISH_RARE_GLOW;
		}
		
		return Colors.FISH_UNIQUE_GLOW;
	}

	/// <summary>
	/// Returns a copy, so callers can reorder or edit it without touching the registry.
	/// </summary>
	public List<Fish> GetFishList()
	{
		return _fish.ToList();
	}

	public int GetFishCount()
	{
		return _fish.Count;
	}

	public List<FishingRod> GetFishingRodsList()
	{
		return _rods.ToList();
	}

	public bool IsAnyRodActionRequired()
	{
		return _rods.Any(r => r.CanUpgrade() || r.IsWaitingForReveal());
	}

	/// <summary>
	/// Percent thresholds that line up with the thirds used by GetWeightLevel, with Purple only at
	/// full mass.
	/// </summary>
	public List<Pair<int,string>> GetWeightTresholds()
	{
		List<Pair<int,string>> result = new List<Pair<int,string>>();
		result.Add(new Pair<int,string>(00,"FishWeightBronze"));
		result.Add(new Pair<int,string>(33,"FishWeightSilver"));
		result.Add(new Pair<int,string>(67,"FishWeightGold"));
		result.Add(new Pair<int,string>(100,"FishWeightPurple"));
		return result;
	}

	/// <summary>
	/// The index follows the order of GetFishingEntries and is -1 when no entry has an active
	/// reward.
	/// </summary>
	public int GetFirstFishIndexWithReward()
	{

		List<Entry> allFish = GetFishingEntries();

		return allFish.FindIndex(f=>f.rewards.Exists(r=>r.active));
	}

	#endregion

	#region Event Handlers

	public void OnFishCaught(Fish fish)
	{
		// Creates the entry first, so a fish type absent from the list can still be recorded.
		EnsureFishType(fish.GetType());
		_fishRegistry[fish.GetType()].Increment(fish.mass);

		Events.Trigger(GameEvent.Type.FISH_CAUGHT, fish);
	}


	public void ClaimReward(Type fishType, int index, Vector3 transformPos)
	{
		EnsureFishType(fishType);
		_fishRegistry[fishType].ClaimReward(index,transformPos);
	}
	#endregion

	#region Change state

	public Entry GetFish(Fish fish)
	{
		return GetFish(fish.GetType());
	}

	public Entry GetFish(Type fishType)
	{
		EnsureFishType(fishType);
		return _fishRegistry[fishType];
	}

	public bool IsFishUnlocked(Type fishType)
	{
		// Unlike GetFish, this does not create an entry for an unknown type.
		return _fishRegistry.ContainsKey(fishType) && _fishRegistry[fishType].catchCount > 0;
	}

	public List<Entry>  GetFishingEntries()
	{
		return _fishRegistry.Values.ToList();
	}

	public List<Type> GetFishTypes()
	{
		return _fishRegistry.Keys.ToList();
	}

	private void EnsureFishType(Type type)
	{
		if (!_fishRegistry.ContainsKey(type))
		{
			_fishRegistry[type] = new Entry(type);
		}
	}

    public FishingRod GetFishingRod(Type type)
    {
        return _rods.Find(rod => rod.GetType() == type);
    }

    /// <summary>
    /// Rods missing from the registry report level 1.
    /// </summary>
    public int GetFishingRodLevel(Type type)
    {
        if (_rodRegistry.ContainsKey(type))
        {
            return _rodRegistry[type].level;
        }
        return 1;
    }

    /// <summary>
    /// Levels stop at 10; returns false at the cap or for an unregistered rod type.
    /// </summary>
    public bool UpgradeFishingRod(Type type)
    {
        if (_rodRegistry.ContainsKey(type))
        {
            RodEntry entry = _rodRegistry[type];
            if (entry.level < 10)
            {
                entry.level++;
                return true;
            }
            return false;
        }
        return false;
    }

    public bool IsFishingRodOwned(FishingRod rod)
    {
        return rod.GetStorageCount() > 0;
    }

    #endregion

    #region Serializable Implementation
	
	/// <summary>
	/// Layout: the entry count, then for each entry its type name, catch count, best mass and one
	/// flag per reward; then the rod count and, for each rod, its type name and level. ReadState
	/// reads the fields in this same order, so the two must change together.
	/// </summary>
	public void WriteState(ES2Writer writer)
	{
		writer.Write(_fishRegistry.Count);
		foreach (Entry entry in _fishRegistry.Values)
		{
			writer.Write(entry.fishType.Name);
			writer.Write(entry.catchCount);
			writer.Write(entry.bestMass);

			foreach (Reward reward in entry.rewards)
			{
				writer.Write(reward.active);
			}
		}

        writer.Write(_rodRegistry.Count);
        foreach (RodEntry entry in _rodRegistry.Values)
        {
            writer.Write(entry.rodType.Name);
            writer.Write(entry.level);
        }
	}

	public void ReadState(StateReader reader)
	{
		
		int fishCount = reader.Read<int>();

		for (int i = 0; i < fishCount; i++)
		{
			Type type = Type.GetType(reader.Read<string>());
			int catchCount = reader.Read<int>();
			float bestMass = reader.Read<float>();
			
			// New entries always hold four rewards, matching the four flags written per entry.
			Entry entry = new Entry(type, catchCount, bestMass);

			foreach (Reward reward in entry.rewards)
			{
				 reward.active = reader.Read<bool>();
			}


			// Replaces the default entry made in the constructor; types absent from the save keep
			// their defaults.
			_fishRegistry[type] = entry;
		}

        int rodCount = reader.Read<int>();

        for (int i = 0; i < rodCount; i++)
        {
            Type type = Type.GetType(reader.Read<string>());
            int level = reader.Read<int>();

            _rodRegistry[type] = new RodEntry{rodType = type, level = level};
        }
	}
	
    #endregion

    #region Internal Entry Classes

	/// <summary>
	/// Represents an entity of fishing history for a given fish type
	/// </summary>
	public class Entry
	{
		/// <summary>
		/// Four gem rewards indexed by WeightLevel: 1 for Bronze, 2 for Silver, 3 for Gold and 5
		/// for Purple.
		/// </summary>
		private List<Reward> _rewards; 
		private readonly Type _fishType;
		private int _catchCount;
		private float _bestMass;
		private int _medalLevel;

		public Entry(Type fishType) : this(fishType, 0, 0f)
		{
			
		}

		public Entry(Type fishType, int catchCount, float bestMass)
		{
			_fishType = fishType;
			_catchCount = catchCount;
			_bestMass = bestMass;

			_rewards =new List<Reward>(4)
			{
				new Reward().SetGems(1),
				new Reward().SetGems(2),
				new Reward().SetGems(3),
				new Reward().SetGems(5),
			};
		}

		public void Increment(float mass)
		{
			// Heavier catches are treated as exactly the maximum, which makes them Purple.
			mass = Mathf.Clamp(mass, 0f, maxMass);

			_catchCount++;
			if (mass > _bestMass)
			{
				int currentLevel = (int)weightLevel;

				// The Bronze reward is granted on the first catch with positive mass, since a best
				// mass of zero also reads as Bronze.
				if (currentLevel == 0 && _bestMass == 0)
				{
					_rewards[0].SetActive(true);
				}

				int newlevel = (int)FishingRegistry.GetWeightLevel(_fishType, mass);
                
				int delta = Mathf.Abs(newlevel - currentLevel);
		
				if (delta > 0)
				{
					// Activates every tier passed: with a maximum mass of 3, a first catch of 2.5
					// moves from Bronze to Gold and unlocks rewards 0, 1 and 2.
					for (int i = currentLevel + 1; i <= newlevel; i++)
					{
						_rewards[i].SetActive(true);
					}
				}

				_bestMass = mass;
			}
		}
        
		public bool IsAnyRewardActive()
		{
			return _rewards.Any(r => r.active);
		}
        
		public int GetActiveRewardIndex()
		{
			return _rewards.FindIndex(r => r.active);
		}
        
		public Reward GetReward(int index)
		{
			return _rewards[index];
		}

		public void ClaimReward(int index, Vector3 transformPos)
		{
			// Only active rewards are collected, and each is deactivated afterwards, so a repeated
			// claim does nothing.
			if (_rewards[index].active)
			{
                _rewards[index].Collect(transformPos,true,"claimReward");
				_rewards[index].active = false;
			}
		}
        
		public Type fishType
		{
			get { return _fishType; }
		}

		public Fish fish
		{
			// Builds a new instance on each call, which requires the type to have a public
			// parameterless constructor.
			get { return (Fish) Activator.CreateInstance(_fishType); }
		}

		public int catchCount
		{
			get { return _catchCount; }
		}

		public float bestMass
		{
			get { return _bestMass; }
		}

        public int level
        {
            get { return UnityEngine.Random.Range(1,10); }
        }

		public WeightLevel weightLevel
		{
			get { return GetWeightLevel(_fishType, bestMass); }
		}

		public bool IsMaxMass()
		{
			return weightLevel == WeightLevel.Purple;
		}

		public float maxMass
		{
			get { return GetMaxMass(_fishType); }
		}
        
		public string name
		{
			// Concatenating a Type uses its full name, so the key includes any namespace.
			get { return Utils.GetLocalized("Fish." + _fishType); }
		}

		public string nameKey
		{
			get { return "Fish." + _fishType; }
		}
        
		public List<Reward> rewards
		{
			get { return _rewards; }
		}

	}

    public class RodEntry
    {
        public Type rodType;
        public int level;

        public override bool Equals(object obj)
        {
            // Equality and hashing use only the rod type, ignoring level.
            return obj is RodEntry && (obj as RodEntry).rodType.Equals(this.rodType);
        }

        public override int GetHashCode()
        {
            return 31 * (this.rodType.GetHashCode());
        }
    }

    public enum WeightLevel
    {
        Bronze,
        Silver,
        Gold,
        Purple,
    }
    #endregion

}
