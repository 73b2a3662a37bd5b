/*
 * Shared base for global events. It adds the triggering game event kind to the timed event's dates
 * and saves that kind as an integer after the base state.
 */
using SmartLocalization;
using UnityEngine;

public abstract class GlobalEventBase : TimedEvent {

	private GameEvent.Type _action;

	public GlobalEventBase(string name, GlobalEventInfo ev) : base(name, Utils.ParseDateUtc(ev.startDate), Utils.ParseDateUtc(ev.endDate)) {
		// Enum.Parse throws if the backend's event type is not a member name.
		_action = (GameEvent.Type)System.Enum.Parse(typeof(GameEvent.Type), ev.eventType);
	}

	public GlobalEventBase(StateReader reader) : base(string.Empty) {
		ReadState(reader);
	}

	public override void ReadState (StateReader reader) {
		base.ReadState(reader);
		_action = (GameEvent.Type)reader.Read<int>();
	}

	public override void WriteState (ES2Writer writer) {
		base.WriteState(writer);
		writer.Write<int>((int)_action);
	}

	public GameEvent.Type action {
		get { return _action; }
	}
}
