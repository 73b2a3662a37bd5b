/*
 * Holds one promo guy event, built either from a parameter sheet row or from saved state. The row
 * constructor reads the id, the item types and the discount. It bases the start on the decorations
 * or chests start day, depending on whether the id begins with "decorations_", at
 * EVENT_START_HOUR. The end time is the start plus the duration in hours. Two events match when
 * their ids are equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class PromoGuyEvent : TimedEvent, SerializableObject {

	private string _id;
	private List<Type> _items;
	private int _discount;
	private int _duration; // in hours

	public PromoGuyEvent(Dictionary<string, object> data) : base("PromoGuy") {
		_id = (string) data[Params.ID];
		_items = new List<Type>();
		Dictionary<string, object> items = (Dictionary<string, object>) data[Params.ITEMS];
		foreach (var key in items.Keys) {
			_items.Add(Type.GetType(key));
		}
		_discount = Convert.ToInt32(data[Params.DISCOUNT]);
		_startTime =  IsDecorationsPromo() 
			? Utils.GetDateTimeForLast(PromoGuyEventController.PROMO_DECOR_DAY_START)
			: Utils.GetDateTimeForLast(PromoGuyEventController.PROMO_CHESTS_DAY_START);
		// The date is rebuilt with the hour set to EVENT_START_HOUR and minutes and seconds set to
		// zero. Example: a duration of 48 ends the event two days later at the same hour.
		_startTime = new DateTime(_startTime.Year, _startTime.Month, _startTime.Day, PromoGuyEventController.EVENT_START_HOUR, 0, 0);
		_duration = Convert.ToInt32(data[Params.DURATION]);
		_endTime = _startTime.AddHours(_duration);
	}

	/// <summary>
	/// The base receives an empty name; every field, including the base state, comes from
	/// ReadState.
	/// </summary>
	public PromoGuyEvent(StateReader reader) : base(string.Empty) {
		ReadState(reader);
	}

	public override string GetDescription() {
		return "Promo Guy Event Description";
	}

	public override string GetTitle() {
		return "Promo Guy Event Title";
	}

	public void End() {
		// Moving the end time to now makes the event count as over from this moment.
		_endTime = Utils.CurrentTime();
	}

	public override bool Matches(TimedEvent other) {
		if (other is PromoGuyEvent) {
			PromoGuyEvent pge = (PromoGuyEvent) other;
			if (_id == pge.id) {
				return true;
			}
		}
		return false;
	}

	public bool IsDecorationsPromo() {
		return _id.StartsWith("decorations_");
	}

	public List<Type> items {
		get { return _items; }
	}

	public int discount {
		get { return _discount; }
	}

	public string id {
		get { return _id; }
	}

	/// <summary>
	/// Items are written as a count followed by each type's full name. ReadState reads them in the
	/// same order and resolves the names with Type.GetType.
	/// </summary>
	public override void WriteState(ES2Writer writer) {
		base.WriteState(writer);
		writer.Write(_id);
		writer.Write(_duration);
		writer.Write(_discount);
		writer.Write(_items.Count);
		foreach (Type type in _items) {
			writer.Write(type.ToString());
		}
	}

	public override void ReadState(StateReader reader) {
		base.ReadState(reader);
		_id = reader.Read<string>();
		_duration = reader.Read<int>();
		_discount = reader.Read<int>();
		int count = reader.Read<int>();
		_items = new List<Type>();
		for (int i = 0; i < count; i++) {
			_items.Add(Type.GetType(reader.Read<string>()));
		}
	}
}
