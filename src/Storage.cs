/*
 * Keeps per-category item counts against a capacity, with one static Storage each for silo, barn,
 * collectibles, decorations and fishing. The static helpers route a Type to its Storage through
 * ForType and then call the instance methods, so callers rarely pick a storage themselves. Each
 * Storage also keeps per-type Metadata flags, and registers with GameSerializer under its name so
 * WriteState and ReadState save and restore counts, capacity and flags. Init must run before any
 * static helper, since the static fields start null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class Storage : SerializableObject
{
	/// <summary>
	/// Used as bit flags: values combine with | and are tested with &amp;.
	/// </summary>
	public enum Metadata {
		NONE = 0,
		WAITING_FOR_REVEAL = 1,
		WAITING_FOR_COLLECT = 2
	};

    static public Storage silo;
    static public Storage barn;
    static public Storage collectibles;
    static public Storage decorationsStorage;
    static public Storage fishingStorage;

	/// <summary>
	/// One-shot override: the next AddProduct ignores capacity and clears this flag.
	/// </summary>
	bool _forceAwaken;
	string _name;

	int _capacity;
	int _initialCapacity;
	/// <summary>
	/// Sum of all counts in _map, kept in step by Increment and RemoveProduct so capacity checks
	/// need no loop.
	/// </summary>
	int _totalCount;

    Dictionary<Type, int> _map = new Dictionary<Type, int>();
	Dictionary<Type, Metadata> _metadata = new Dictionary<Type, Metadata>();

    /// <summary>
    /// Looks up the capacity parameter of the building type whose name matches the storage name.
    /// </summary>
    public Storage(string name) : this(name, Building.GetParameter<int>(Type.GetType(name), Params.CAPACITY))
    {

    }

    public Storage(string name, int capacity)
    {
		GameSerializer.RegisterController(name, this, true);
		_capacity = _initialCapacity = capacity;
		_name = name;
    }

	public void AwakeForceMode()
	{
		_forceAwaken = true;
	}

    public static void Init()
    {
		silo = new Storage("Silo");
        barn = new Storage("Barn");
        fishingStorage = new Storage("Fisherman");
        // The fishing storage starts with three BlueLure items.
        fishingStorage.AddProduct(typeof(BlueLure), 3);
        collectibles = new Storage("CollectiblesStorage", Int32.MaxValue);
        // Seeds every type listed on the Collectibles sheet with a count of zero, so each key
        // exists while the total stays zero.
        PutItemsFromSheet("Collectibles", collectibles, 0);
        decorationsStorage = new Storage("DecorationsStorage", Int32.MaxValue);
        decorationsStorage.AddProduct(typeof(DefaultGate), 1);
    }

    static public Storage ForType(Type type)
    {
        // Checks run in this order, so a type matching several bases goes to the first match;
        // unmatched types fall back to the barn.
        if (typeof(SiloProduct).IsAssignableFrom(type))
            return silo;

        if (typeof(CollectibleItem).IsAssignableFrom(type))
            return collectibles;

        if (typeof(BarnProduct).IsAssignableFrom(type))
            return barn;

        if (typeof(Decoration).IsAssignableFrom(type))
            return decorationsStorage;

        if (typeof(Lure).IsAssignableFrom(type) || typeof(FishingNetProduct).IsAssignableFrom(type))
            return fishingStorage;

        return barn;
    }

	static public bool Add(ProductCount productCount)
	{
		return productCount != null && Add(productCount.type, productCount.count);
	}

    public bool HasItem(Type type)
    {
        if (_map.ContainsKey(type) && _map[type] > 0)
            return true;
        return false;
    }

    static public bool Add(Type type)
    {
        return Add(type, 1);
    }

    static public bool Add(Type type, int count)
    {
        return ForType(type).AddProduct(type, count);
    }

    static public bool IsFreeSpaceFor(ProductCount pc)
	{
		return IsFreeSpaceFor(pc.type, pc.count);
	}

	static public bool IsFreeSpaceFor(Type type, int count)
    {
        return ForType(type).FreeSpaceFor(type, count);
    }

    static public int GetCount(Type type)
    {
        return ForType(type).Count(type);
    }

    static public bool Remove(Type type)
    {
        return Remove(type, 1);
    }

    static public bool Remove(Type type, int count)
    {
        return ForType(type).RemoveProduct(type, count);
    }

    public static bool CanAdd(Type type, int count)
    {
        Storage storage = ForType(type);
        // Same test as FreeSpaceFor, made on the storage chosen by ForType.
        return storage.count + count <= storage.capacity;
    }

    public static T GetProduct<T>(Type type)
    {
        return (T) Activator.CreateInstance(type);
    }

	public static T GetProduct<T>()
	{
		return (T) Activator.CreateInstance(typeof(T));
	}

    public static List<T> GetProducts<T>()
    {
        return GetProducts<T>(typeof(T));
    }

    /// <summary>
    /// Builds a fresh instance for each key in the routed storage that is assignable to t,
    /// including keys whose count is zero, so the result lists known types, not held amounts.
    /// </summary>
    public static List<T> GetProducts<T>(Type t, Func<T, bool> filter = null)
    {
        List<T> products = new List<T>();
        Storage storage = ForType(t);
        foreach (var kvp in storage._map)
        {
            if (t.IsAssignableFrom(kvp.Key))
            {
                T obj = GetProduct<T>(kvp.Key);
                if (filter == null || filter(obj))
                    products.Add(obj);
            }
        }
        return products;
    }

    public static Dictionary<Type, int> GetProducts(Type t)
    {
        // Returns the storage's own dictionary, so changes made through it bypass _totalCount.
        return ForType(t)._map;
    }

    public void IncreaseCapacityBy(int amount)
    {
        _capacity += amount;
    }

    void EnsureType(Type type)
    {
        if (!_map.ContainsKey(type))
            _map[type] = 0;
    }

    public bool AddProduct(Type type)
    {
        return AddProduct(type, 1);
    }

    public bool AddProduct(Type type, int count)
    {
        // Example: a count of 45 against a capacity of 50 accepts 5 but refuses 6, unless force
        // mode is on.
        if (_totalCount + count <= _capacity || _forceAwaken)
        {
			_forceAwaken = false;
            Increment(type, count);
            return true;
        }
        return false;
    }

	public void AddMetadata(Type type, Metadata metadata)
	{
		if (_metadata.ContainsKey(type))
		{
			// Flags accumulate: WAITING_FOR_REVEAL (1) then WAITING_FOR_COLLECT (2) gives 3.
			_metadata[type] |= metadata;
		}
		else
		{
			_metadata[type] = metadata;
		}
		Events.Trigger(GameEvent.Type.PRODUCT_METADATA_CHANGED, type);
	}

	public void RemoveMetadata(Type type, Metadata metadata)
	{
		if (_metadata.ContainsKey(type))
		{
			// Clears only the given bits and drops the entry once none remain; nothing is raised
			// for an unknown type.
			_metadata[type] &= ~metadata;
			if (_metadata[type] == Metadata.NONE)
			{
				_metadata.Remove(type);
			}
			Events.Trigger(GameEvent.Type.PRODUCT_METADATA_CHANGED, type);
		}
	}

	public Metadata GetMetadata(Type type)
	{
		return _metadata.ContainsKey(type) ? _metadata[type] : Metadata.NONE;
	}

	public int GetMetadataCount(Type type, Metadata metadata)
	{
		// Counts entries whose type derives from type and that share at least one bit with
		// metadata.
		return _metadata.Count(kvp => type.IsAssignableFrom(kvp.Key) && (kvp.Value & metadata) != 0);
	}

	public bool HasMetadata(Type type, Metadata metadata)
	{
		// True only when every requested bit is set.
		return (GetMetadata(type) & metadata) == metadata;
	}

    public bool FreeSpaceFor(Type type, int count)
    {
        if (_totalCount + count <= _capacity)
            return true;
        return false;
    }

    public static void PutItemsFromSheet(string sheetName, Storage storage, int amount)
    {
        Dictionary<string, object> siloContent = GameController.parameters.GetSheet(sheetName);
        foreach (string typeName in siloContent.Keys)
            storage.Increment(Type.GetType(typeName), amount);
    }

    void Increment(Type type, int count)
    {
        EnsureType(type);
        _map[type] += count;
        _totalCount += count;
    }

    public bool RemoveProduct(Type type)
    {
        return RemoveProduct(type, 1);
    }
    
    public bool RemoveProduct(Type type, int count)
    {
    	return RemoveProduct(type, count, false);
    }

    public bool RemoveProduct(Type type, int count, bool force)
    {
        int c = Count(type);
        if (c > 0)
        {
            // Asking for more than is held removes what is there: holding 2 and removing 5 removes
            // 2 and still returns true.
            if (count > c)
                count = c;

            _map[type] -= count;
            _totalCount -= count;

            // Without force the key stays in _map with a zero count.
            if (force && _map[type] == 0)
                _map.Remove(type);

            if (typeof(Product).IsAssignableFrom(type))
				Events.Trigger(GameEvent.Type.PRODUCT_REMOVED, new ProductCount(type, -count));
			return true;
        }
        return false;
    }

    public int Count(Type type)
    {
        int pc = 0;
        // TryGetValue leaves pc at 0 for an unknown type.
        _map.TryGetValue(type, out pc);
        return pc;
    }

    public IEnumerable<KeyValuePair<Type, int>> GetItems()
    {
        return _map.OrderByDescending(x => x.Value);
    }

    public int capacity { get { return _capacity; } }
    public string name { get { return _name; } }
    public int count { get { return _totalCount; } }
    public float fill { get { return (float) _totalCount / (float) _capacity; } }

    #region serialize
    public void WriteState(ES2Writer writer)
    {
        writer.Write(_capacity);
        writer.Write(_map.Count);
        foreach (var kvp in _map)
        {
            // Only the short type Name is written; ReadState resolves it with Type.GetType.
            writer.Write(kvp.Key.Name);
            writer.Write(kvp.Value);
        }
        writer.Write(_metadata.Count);
        foreach (var kvp in _metadata)
        {
            writer.Write(kvp.Key.Name);
            writer.Write((int)kvp.Value);
        }
    }

    public void ReadState(StateReader reader)
    {
        _capacity = reader.Read<int>();
        _map.Clear();
        // Collectible keys are reseeded at zero before loading, so types missing from the save
        // still exist.
        if (this == collectibles)
            PutItemsFromSheet("Collectibles", collectibles, 0);
        _totalCount = 0;
        int size = reader.Read<int>();

	    int version = reader.version;
	    bool isBarn = _name == "Barn";
        for (int i = 0; i < size; ++i)
        {
            Type type = Type.GetType(reader.Read<string>());
            int count = reader.Read<int>();

	        // Saves before version 1017 drop non-Product types from the barn.
	        if (version < 1017 && isBarn && !typeof(Product).IsAssignableFrom(type))
		        continue;

	        // Saves before 1019 turn barn ConstructionResource entries into replacements through
	        // GiveNewTools instead of loading them.
	        if (version < 1019 && isBarn && typeof(ConstructionResource).IsAssignableFrom(type))
		        GiveNewTools(type, count);
	        else
		        Increment(type, count);
        }

        // Reads the metadata entry count through ReadAfterVersion with 109 and a fallback of 0.
        int metadataSize = reader.ReadAfterVersion(109, 0);
        for (int i = 0; i < metadataSize; ++i)
		{
			Type type = Type.GetType(reader.Read<string>());
			_metadata[type] = (Metadata) reader.Read<int>();
		}

        // Only when running version 1255 on an older save is the fishing storage capacity set to
        // 20, replacing the saved value.
        if (GameController.GetVersionNumber() == 1255 && reader.version < 1255 && _name == "Fisherman")
        {
            _capacity = 20;
        }
    }
    #endregion

    private void GiveNewTools(Type removedItemType, int count)
    {
        if (typeof(Stone) == removedItemType)
        {
            AwakeForceMode();
            // count / 3 is integer division before rounding, so 10 Stone gives 3 Bricks. The force
            // flag is set on this storage, so it only lifts the capacity check when Add routes
            // Bricks back here.
            Add(new ProductCount(typeof(Bricks), Mathf.RoundToInt(count / 3)));
        }
        else if (typeof(Wood) == removedItemType)
        {
            AwakeForceMode();
            Add(new ProductCount(typeof(Boards), Mathf.RoundToInt(count / 3)));
        }

    }
}
