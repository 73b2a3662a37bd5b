/*
 * Holds the shop data for one type: current and base price, price increase factor, minimum farm
 * level and unlocked flag. The setters return this so that Shop can chain them while building an
 * item. Update takes the price, base price, factor and level from a newly built item of the same
 * type, but not the unlocked flag. CanUnlock, CanBuy and ItemLevelReached compare the item with
 * the current farm level, storage and instance limits. Items sort by minimum level, then by type
 * name, and only the unlocked flag is saved.
 */
using UnityEngine;
using System;

public class ShopItem : IComparable, SerializableObject {
    public ShopItem(Type type, int amount, string currency = null) {
        _type = type;
        // The base price keeps the starting amount, which Shop.UpdateItemPrice later scales from.
        SetPrice(amount, currency);
        _basePriceAmount = amount;
    }

    public ShopItem Update(ShopItem other) {
        // Just copy the new price (other attributes shouldn't change)
        // Unless the item type has changed so it's a different instance (attributes may vary then)
        if (_type == other._type) {
            // The unlocked flag is not copied, so an item that was already unlocked or loaded
            // keeps that state.
            _price = other._price;
            _basePriceAmount = other._basePriceAmount;
            _priceIncreaseFactor = other._priceIncreaseFactor;
            _minLevel = other._minLevel;
        }
        return this;
    }

    public ShopItem SetPrice(int amount, string currency = null) {
        // The currency is a type name looked up with Type.GetType; null means Coins.
        _price = new ProductCount(currency != null ? Type.GetType(currency) : typeof(Coins), amount );
        return this;
    }

    public ShopItem SetMinLevel(int minLevel) {
        _minLevel = minLevel;
        // Never locks an item again; a minimum level of 2 or less unlocks it, e.g. SetMinLevel(2)
        // unlocks and SetMinLevel(3) leaves it locked.
        if (!_unlocked) {
            _unlocked = (_minLevel <= 2); // Also check we are not restoring a saved game
        }
        return this;
    }

    public ShopItem SetPriceIncreaseFactor(float factor) {
        _priceIncreaseFactor = factor;
        return this;
    }

    public void Unlock() {
        _unlocked = true;
        // Shop listens for ITEM_UNLOCKED and recounts the badge through UpdateCounter.
        Events.Trigger(GameEvent.Type.ITEM_UNLOCKED, this);
    }

    public bool CanUnlock() {
        // An unlocked item never counts; a locked one does when its level is reached or the player
        // already holds the type in storage.
        return !_unlocked && (ItemLevelReached() || Storage.GetCount(type) > 0);
    }

    public bool CanBuy() {
        return ItemLevelReached() && InstancesLimitManager.CanUse(type);
    }

    public bool ItemLevelReached() {
        return (GameController.farmLevel >= _minLevel);
    }

    public int CompareTo(object obj) {
        // The cast throws InvalidCastException for any object that is not a ShopItem.
        ShopItem other = (ShopItem) obj;

        if (_minLevel > other.minLevel) {
            return 1;
        } else if (_minLevel < other.minLevel) {
            return -1;
        }

        return type.Name.CompareTo(other.type.Name);
    }

    // ----------------------------------------- SAVE & LOAD ------------------------------------------- //
    public void WriteState(ES2Writer writer) {
        // Only the unlocked flag is saved; price data is rebuilt by Shop.InitPrices.
        writer.Write(_unlocked);
    }

    public void ReadState(StateReader reader) {
        _unlocked = reader.Read<bool>();
    }

    private Type _type;
    private ProductCount _price;
    private int _basePriceAmount;
    private float _priceIncreaseFactor;
    private int _minLevel;
    private bool _unlocked = false;

    // ------------------------------------------ GETTERS & SETTERS ----------------------------------- //
    public Type type { get { return _type; } }
    public ProductCount price { get { return _price; } }
    public int minLevel { get { return _minLevel; }}
    public bool unlocked { get { return _unlocked; }}
    public string description { get { return ItemLevelReached() ? Utils.GetTypeDescription(_type)
                                                                : string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.UnlocksAtLevel"), _minLevel); }}
    public string name { get { return Utils.GetTypeName(_type); }}
    public bool hasInstancesToUse { get { return InstancesLimitManager.GetInstancesUsedFor(type)   <
                                                 InstancesLimitManager.GetInstancesLimitFor(type)    ; } }
    public float priceIncreaseFactor { get { return _priceIncreaseFactor; } }
    public int basePriceAmount { get { return _basePriceAmount; } }
}
