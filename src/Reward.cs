using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class Reward : SerializableObject {

	private bool _active;
	private List<ProductCount> _items = new List<ProductCount>();

	public bool active {
		get {
			return _active;
		}
		set {
			_active = value;
		}
	}

	public List<ProductCount> items {
		get {
			return _items;
		}
	}

	public Reward(params ProductCount[] products) {
		_items.AddRange(products);
	}

	public Reward(IEnumerable<ProductCount> products) {
		_items.AddRange(products);
	}

	public static Reward operator *(Reward reward, int multiplier) {
		Reward retVal = new Reward().SetActive(reward.active);
		foreach (ProductCount pc in reward.items) {
			retVal.Add(new ProductCount(pc.product, pc.count * multiplier));
		}
		return retVal;
	}

	public static Reward operator *(Reward reward, float value) {
		Reward retVal = new Reward().SetActive(reward.active);
		foreach (ProductCount pc in reward.items) {
			retVal.Add(new ProductCount(pc.product, Mathf.RoundToInt(pc.count * value)));
		}
		return retVal;
	}

	public static Reward operator +(Reward reward, Reward other) {
		List<ProductCount> list = new List<ProductCount>(reward.items);
		foreach (ProductCount pc in other.items) {
			ProductCount find = list.Find(i => i.type.Equals(pc.type));
			if (find == null) {
				list.Add(pc);
			} else {
				list[list.IndexOf(find)] = find + pc;
			}
		}
		return new Reward(list).SetActive(reward.active);
	}

	public static Reward FromParams(Dictionary<string, object> param) {
		Reward reward = new Reward();
		if (param != null) {
			foreach (KeyValuePair<string, object> kv in param) {
				reward.Add(new ProductCount(Type.GetType(kv.Key), Utils.Cast<int>(kv.Value)));
			}
		}
		return reward;
	}

	public static Reward GemsAndExp(int gems, int exp) {
		return new Reward().SetGems(gems).SetExperience(exp);
	}

	public static Reward CoinsAndExp(int coins, int exp) {
		return new Reward().SetCoins(coins).SetExperience(exp);
	}

	public static Reward Coins(int coins) {
		return new Reward().SetCoins(coins);
	}

	public static Reward CoinsAndGems(int coins, int gems) {
		return new Reward().SetCoins(coins).SetGems(gems);
	}

	public static Reward Experience(int exp) {
		return new Reward().SetExperience(exp);
	}

	public Reward SetActive(bool active) {
		_active = active;
		return this;
	}

	public Reward SetCoins(int coins) {
		if (coins > 0) {
			_items.Add(new ProductCount(new Coins(), coins));
		}
		return this;
	}

	public Reward SetGems(int gems) {
		if (gems > 0) {
			_items.Add(new ProductCount(new Gems(), gems));
		}
		return this;
	}

	public Reward SetExperience(int exp) {
		if (exp > 0) {
			_items.Add(new ProductCount(new Experience(), exp));
		}
		return this;
	}

	public Reward Increment(ProductCount pc) {
		for (int i = 0; i < _items.Count; i++) {
			if (pc.type.IsAssignableFrom(_items[i].type)) {
				_items[i] = _items[i] + pc;
			}
		}
		return this;
	}

	public bool CanCollect() {
		return items.TrueForAll(pc => pc.CanCollect());
	}

	public int Count<T>() {
		return Count(typeof(T));
	}

	public int Count(Type type) {
		int count = 0;
		foreach (ProductCount pc in _items) {
			if (type.IsAssignableFrom(pc.type)) {
				count += pc.count;
			}
		}
		return count;
	}

	public Reward Add(ProductCount value) {
		if (value.count > 0) {
			_items.Add(value);
		}
		return this;
	}

	public bool Collect() {
		return Collect(Input.mousePosition);
	}

	public bool Collect(Vector3 objectPosition, bool isWorldPoint = false, string soundKey = "claimReward") {
		SoundManager.instance.Play(soundKey);
		foreach (ProductCount pc in _items) {
			if (pc.product.GetAnimationTarget() == null) {
				if (!pc.product.Collect()) {
					return false;
				}
				continue;
			}
			if (!pc.CollectAndAnimate(objectPosition, isWorldPoint)) {
				return false;
			}
		}
		return true;
	}

	public override string ToString() {
		string toString = string.Empty;
		toString = "Active: " + _active + "\nRewards: ";
		foreach (ProductCount item in _items) {
			toString += item.type + " count: " + item.count + ", ";
		}
		return toString;
	}

	public void WriteState(ES2Writer writer) {
		writer.Write(_active);
		writer.Write(_items);
	}

	public void ReadState(StateReader reader) {
		_active = reader.Read<bool>();
		_items = reader.reader.ReadList<ProductCount>();
	}

	public override bool Equals(object obj) {
		return (obj is Reward) && (obj as Reward)._items.SequenceEqual(_items);
	}

	public override int GetHashCode() {
		return _items.Sum(i => i.GetHashCode()) * 11;
	}
}
