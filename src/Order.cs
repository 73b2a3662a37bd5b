/*
 * Holds one delivery order: the products to hand over, the reward, and the destination road whose
 * name also yields the localized title. It can be spent, saved and restored, compared by its
 * products and reward, and its reward collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Order : SerializableObject {

	private string _title;
	private List<ProductCount> _products;
	private Reward _reward;
	private Road _destination;

	public Order() : base() {}

	public Order(List<ProductCount> _products, Reward _reward) {
		this._products = _products;
		this._reward = _reward;
	}
		
	public Order Copy() {
		// The copy shares the same product list instance; only the reward is rebuilt from its
		// items, and title and destination are copied directly without relocalizing.
		Order copy = new Order(this._products, new Reward(this._reward.items));
		copy._title = this._title;
		copy._destination = this._destination;
		return copy;
	}
		
	public void ConsumeOrderProducts() {
		foreach(ProductCount item in _products) {
			item.Spend();
		}
	}

    public void WriteState(ES2Writer writer) {
        writer.Write(_products);
        writer.Write(_reward);
        // A flag precedes the road name so ReadState knows whether a name follows; the title is
        // not written and is rebuilt from the destination on load.
        writer.Write(_destination != null);
        if (_destination != null) {
            writer.Write(_destination.name);
        }
    }

    public void ReadState(StateReader reader) {
        _products = reader.reader.ReadList<ProductCount>();
        _reward = reader.Read<Reward>();
        if (reader.Read<bool>()) {
            // Spaces are stripped from the saved name before the road lookup, and assigning
            // through the property also sets the title.
            string destinationName = reader.Read<string>().Replace(" ", string.Empty);
            destination = GameController.map.GetRoad(destinationName);
        }
    }

    public void CollectReward(Vector3 startPos, bool isWorldPosition = true) {
		reward.Collect(startPos, isWorldPosition, "claimReward");
    }

    public override string ToString() {
		string data = string.Empty;
		data = "Title: " + _title + " Products: ";
		foreach(ProductCount count in _products) {
			data = data + count.type + " count: " + count.count + ", ";	
		}
        data = data + " " + _reward.ToString() + "\n";
        return data;
	}

    public override bool Equals(object obj) {
		if(obj is Order) {
			Order order = obj as Order;
			// Title and destination play no part in equality, while the order of products does.
			return _products.SequenceEqual(order._products) && _reward.Equals(order._reward);
		}
		return false;
	}

    public override int GetHashCode()
    {
		// Summing product hashes ignores their order, so orders that compare equal still hash
		// alike.
		return _products.Sum(p => p.GetHashCode()) + _reward.GetHashCode() * 27;
    }

    public Reward reward {
		get {
			return _reward;
		}
	}

	public List<ProductCount> products {
		get {
			return _products;
		}
	}

	public List<Ingredient> asIngredients {
		get { return _products.Select(p => new Ingredient(p.type, p.count)).ToList(); }
	}

	public bool readyToDeliver {
		get {
			// An order with an empty product list counts as ready.
			return _products.TrueForAll(pc => pc.CanSpend());
		}
	}

	public string title {
		get {
			return _title;
		}
	}

	public int quantityForEveryProduct {
		get {
			return _products != null ? _products [0].count : 0; //считаем что каждый продукт в заказе будет сделан одинаковое кол-во раз
		}
	}

    public Road destination {
        get {
            return _destination;
        }
        set {
            _destination = value;
            _title = Utils.GetLocalized(string.Format("Panel.OrdersBoard.Destination.{0}", value.name));
        }
    }

    
}
