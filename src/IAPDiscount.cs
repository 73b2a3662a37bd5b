/*
 * Models a time-limited discount on one store item, built from a config dictionary or from saved
 * state. The item and the reference item named by its baseItemID come from GameController.store,
 * and bonus compares their prices. ReadState must read in the order WriteState writes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class IAPDiscount : TimedEvent, SerializableObject {
    // Attributes
    string _id;
    private VirtualItem _item;
    private VirtualItem _referenceItem;
    private int _duration;
    private int _minLevel;

    public IAPDiscount(Dictionary<string, object> data) : base("IAPDiscount") {
        _id = (string)data[Params.ID];
        SetItems((string)data[Params.IAP_ID]);
        // DATE_START is optional and defaults to now; the end is always start plus DURATION hours,
        // so 48 gives a two-day window.
        _startTime = (data.ContainsKey(Params.DATE_START)) ? Utils.ParseDate((string)data[Params.DATE_START]) : Utils.CurrentTime();
        _duration = Convert.ToInt32(data[Params.DURATION]);
        _endTime = _startTime.AddHours(_duration);
        _minLevel = Convert.ToInt32(data[Params.MIN_FARM_LEVEL]);

    }

    public IAPDiscount(StateReader reader) : base(string.Empty) {
        ReadState(reader);
    }

    public void AdjustStartTime(System.DateTime startTime)
    {
        this.startTime = startTime;
        this._endTime = startTime.AddHours(this._duration);
    }

    public void UpdateItems()
    {
        this._item.UpdateItemsList(_id);
    }

    private void SetItems(string itemID)
    {
        _item = GameController.store.GetItem(itemID);
        _referenceItem = GameController.store.GetItem(_item.baseItemID);
    }

    public void End() {
        _endTime = Utils.CurrentTime();
    }

    /// <summary>
    /// Discounts match only when id and start time both agree, so the same offer run at another
    /// time is a separate event.
    /// </summary>
    public override bool Matches(TimedEvent other) {
        return other is IAPDiscount ? (other as IAPDiscount)._id.Equals(_id) && other.startTime == startTime : false;
    }

    public override string GetTitle() {
        return Utils.GetLocalized($"IAP.{_item.id}.Desc");
    }

    public override string GetDescription() {
        return "Discount";
    }

    #region getters & setters
    public VirtualItem item { get { return _item; } }
    public VirtualItem referenceItem { get { return _referenceItem; } }
    /// <summary>
    /// A price ratio of 0.64 gives (1 - 0.64) * 100 = 36, which is rounded to an int and passed
    /// with 10 to Utils.RoundOff.
    /// </summary>
    public int bonus {
        get {
            float discount = (1 - _item.price / _referenceItem.price) * 100f;
            return Utils.RoundOff(Mathf.RoundToInt(discount), 10);
        }
    }
    public int minLevel { get { return _minLevel; } }
    public string id { get { return _id; } }
    #endregion

    #region Implementation of SerializableObject
    public override void WriteState(ES2Writer writer) {
        base.WriteState(writer);
        writer.Write(_item.id);
        writer.Write(_duration);
        writer.Write(_endTime.Ticks);
        writer.Write(_minLevel);
        writer.Write(_id);
    }

    public override void ReadState(StateReader reader) {
        base.ReadState(reader);
        SetItems(reader.Read<string>());
        _duration = reader.Read<int>();
        _endTime = new System.DateTime(reader.Read<long>());
        // Saves older than version 107 get minLevel 0 and a null id.
        _minLevel = reader.ReadAfterVersion<int>(107, 0);
        _id = reader.ReadAfterVersion<string>(107, null);
        // A failure here is only logged, so loading goes on.
        try {
            UpdateItems();
        }
        catch (Exception) {
            Debug.LogErrorFormat("Unable to update items for special pack {0}. Farm level {1}", _id, GameController.farmLevel);
        }
    }
    #endregion
    
}
