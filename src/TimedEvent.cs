/*
 * Describes an event running in a half-open window from its start time to _endTime, with derived
 * states for ongoing, expired, time until start and time left, and saves _endTime after the base
 * state.
 */
using System;
using UnityEngine;

public abstract class TimedEvent : FarmEvent {
	protected DateTime _endTime;

	public abstract string GetTitle();
	public abstract string GetDescription();

	public TimedEvent(string name) : base(name, 0f) {
	}

	public TimedEvent(string name, DateTime start, DateTime end) : base(name, start) {
		_endTime = end;
	}

	public DateTime endDate { get { return _endTime; } }

	public override bool isOngoing {
		get {
			DateTime now = Utils.CurrentTime();
			// Half-open: the event is ongoing at the start moment but no longer at the end moment.
			return now >= _startTime && now < _endTime;
		}
	}

	public virtual bool expired { get { return Utils.CurrentTime() >= _endTime; } }

	public TimeSpan timeToActivate {
		get {
			DateTime now = Utils.CurrentTime();
			return now >= _startTime ? TimeSpan.Zero : _startTime - now;
		}
	}

	public virtual TimeSpan timeLeft {
		get {
			return isOngoing ? _endTime - Utils.CurrentTime() : TimeSpan.Zero;
		}
	}

	public abstract bool Matches(TimedEvent other);

	public override void WriteState(ES2Writer writer) {
		base.WriteState(writer);
		writer.Write(_endTime.Ticks);
	}

	public override void ReadState(StateReader reader) {
		base.ReadState(reader);
		_endTime = new DateTime(reader.Read<long>());
	}

	/// <summary>
	/// Only the start and end times are compared, so two events with different names but the same
	/// window are equal.
	/// </summary>
	public override bool Equals(object obj) {
		if (obj is TimedEvent) {
			TimedEvent other = obj as TimedEvent;
			return _startTime.Equals(other._startTime) && _endTime.Equals(other._endTime);
		}
		return false;
	}
	public override int GetHashCode() {
		return _startTime.GetHashCode() * 7 + _endTime.GetHashCode() * 21;
	}
}
