/*
 * Tracks how many instances of each System.Type the player may place. Each type maps to a Limit
 * whose max is the allowance and whose counter is what remains, so the number used is max minus
 * counter. The dictionary is static, and the single instance made by Init exists so GameSerializer
 * can save and load it. Add raises max and counter together, while Use and Release move only
 * counter. Types with no entry are unlimited. After a load, OnGameLoaded raises limits from level
 * rewards, adds locked pets, and then recomputes counters from objects on the map.
 */
using UnityEngine;
using System.Collections.Generic;

public class InstancesLimitManager : SerializableObject
{
    public InstancesLimitManager() {}
    private static InstancesLimitManager instance;

    public static void Init()
    {
        // Repeated calls neither create a second instance nor register again.
        if (instance == null) {
            instance = new InstancesLimitManager();
            GameSerializer.RegisterController(instance, false);
        }
    }

    private static Dictionary<System.Type, Limit> _dict = new Dictionary<System.Type, Limit>();

    private class Limit
    {
        public Limit() {
            counter = 1;
            max = 1;
        }

        public Limit(int counter, int max) {
            this.counter = counter;
            this.max = max;
        }
        public int counter;
        public int max;
        /// <summary>
        /// A type can be used while at least one instance remains.
        /// </summary>
        public bool canUse { get {return counter > 0;}}
    }

    public static void Add(System.Type type)
    {
        Add(type, 1);
    }

    public static void Add(System.Type type, int count)
    {
        // Both values grow by count, so the used number stays the same. For example, counter 2 and
        // max 3 after Add(type, 2) become counter 4 and max 5.
        if ( _dict.ContainsKey(type) )
        {
            _dict[type].counter += count;
            _dict[type].max += count;
        }
        else
        {
            _dict.Add(type, new Limit(count, count));
        }
    }

    public static void Add(IEnumerable<System.Type> types)
    {
        foreach (System.Type type in types)
        {
            Add(type);
        }
    }

    public static void Use(System.Type type)
    {
        // Unknown types and exhausted types are left unchanged.
        if ( _dict.ContainsKey(type) && _dict[type].counter > 0)
        {
            _dict[type].counter--;
        }
    }

    public static void Release(System.Type type)
    {
        Release(type, 1);
    }

    public static void Release(System.Type type, int count)
    {
        Limit limit;
        if ( _dict.TryGetValue(type, out limit) && limit.counter < limit.max)
        {
            limit.counter += count;
        }
    }

    public static int GetInstancesUsedFor(System.Type type)
    {
        if ( _dict.ContainsKey(type))
        {
            // For example, max 3 with counter 1 means 2 are in use.
            return _dict[type].max - _dict[type].counter;
        }
        return 0;
    }

    public static int GetInstancesLeftFor(System.Type type)
    {
        if ( _dict.ContainsKey(type))
        {
            return _dict[type].counter;
        }
        return 0;
    }

    public static int GetInstancesLimitFor(System.Type type)
    {
        if ( _dict.ContainsKey(type))
        {
            return _dict[type].max;
        }
        // An untracked type reports int.MaxValue, which matches CanUse treating it as unlimited.
        return int.MaxValue;
    }

    public static bool CanUse(System.Type type)
    {
        return !HasLimit(type) || _dict[type].canUse;
    }

    public static bool HasLimit(System.Type type)
    {
        return _dict.ContainsKey(type);
    }

    public void ReadState(StateReader reader)
    {
        // Loaded entries replace all current ones. The order per entry is type name, counter, max,
        // matching WriteState.
        _dict.Clear();
        int count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            string tName = reader.Read<string>();
            System.Type t = System.Type.GetType(tName);
            int counter = reader.Read<int>();
            int max = reader.Read<int>();
            _dict.Add(t, new Limit(counter, max));
        }
    }

    public static void OnGameLoaded()
    {
        // The steps run in this order so that SyncWithMap recomputes counters after params and
        // pets have set each max.
        if (GameController.farmLevel > 0)
        {
            SyncWithParams();
            SyncPets();
            SyncWithMap();
        }
    }

    private static void SyncWithParams()
    {
        Dictionary<string, int> newLevelRewards = new Dictionary<string, int>();

        int level = 0;
        Params commonParams = GameController.parameters;
        // The pre-increment visits levels 1 through farmLevel inclusive. A type granted 1 at level
        // 1 and 2 at level 3 sums to 3 on a level 3 farm.
        while (++level <= GameController.farmLevel)
        {
            Dictionary<string, object> rewardsOfLevel = commonParams.GetParam<Dictionary<string, object>>("LevelRewards", level.ToString(), "objects");
            if (rewardsOfLevel != null)
            {
                foreach (string type in rewardsOfLevel.Keys)
                {
                    int prevAmount = 0; 
                    newLevelRewards.TryGetValue(type, out prevAmount);
                    newLevelRewards[type] = prevAmount + Utils.Cast<int>(rewardsOfLevel[type]);
                }
            }
        }

        foreach (System.Type type in _dict.Keys)
        {
            if (newLevelRewards.ContainsKey(type.Name))
            {
                Limit limit = _dict[type];

                int newMax = newLevelRewards[type.Name];

                // The max only grows, and counter rises by the same amount so the used number is
                // kept. For example, counter 1 and max 2 with newMax 4 become counter 3 and max 4.
                if (limit.max < newMax)
                {
                    limit.counter += newMax - limit.max;
                    limit.max = newMax;
                }

                // Handled names are removed so that the next loop adds only types not yet tracked.
                newLevelRewards.Remove(type.Name);
            }
        }

        foreach (string newType in newLevelRewards.Keys)
        {
            System.Type type = System.Type.GetType(newType);
            int amount = newLevelRewards[newType];
            // A newly rewarded type starts fully available.
            _dict[type] = new Limit(amount, amount);
        }
    }

    private static void SyncPets()
    {
        List<Pet> pets = GameController.pets;
        // The delegate is built once and cached in a static field.
        if (_addLockedPetLimit == null)
        {
            _addLockedPetLimit = new System.Action<Pet>(pet =>
            {
                // Only locked pets that are not already tracked get a 1 of 1 limit.
                if (!pet.IsUnlocked() && !_dict.ContainsKey(pet.GetType()))
                {
                    _dict[pet.GetType()] = new Limit(1, 1);
                }
            });
        }
        pets.ForEach(_addLockedPetLimit);
    }
    private static System.Action<Pet> _addLockedPetLimit;

    public static void SyncWithMap()
    {
        // Counts placed objects by type name across buildings, animals and decorations.
        Dictionary<string, int> mapData = new Dictionary<string, int>();
        Utils.ForEach<Building>(GameController.buildings, (b) =>
        {
            Add(mapData, b.GetType());
        });
        GameController.animals.ForEach((b) =>
        {
            Add(mapData, b.GetType());
        });
        GameController.decorations.ForEach((b) =>
        {
            Add(mapData, b.GetType());
        });

        foreach (System.Type type in _dict.Keys)
        {
            Limit limit = _dict[type];
            if (mapData.ContainsKey(type.Name))
            {
                int usedInMap = mapData[type.Name];

                // The counter becomes max minus placed, floored at 0. For example, max 3 with 5
                // placed gives 0, and a tracked type absent from the map gets its full max back.
                limit.counter = Mathf.Max(0, limit.max - usedInMap);
            }
            else
            {
                limit.counter = limit.max;
            }
        }
    }

    private static void Add(Dictionary<string, int> data, System.Type type)
    {
        int count = 0;
        data.TryGetValue(type.Name, out count);
        data[type.Name] = count + 1;   
    }

    public void WriteState(ES2Writer writer)
    {
        // The layout is an entry count, then name, counter and max for each type.
        writer.Write(_dict.Count);
        foreach (System.Type type in _dict.Keys)
        {
            writer.Write(type.Name);
            writer.Write(_dict[type].counter);
            writer.Write(_dict[type].max);
        }
    }
}
