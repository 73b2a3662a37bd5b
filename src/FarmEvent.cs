using System;

/// <summary>
/// A farm event
/// </summary>
public class FarmEvent : SerializableObject {

	private string _categoryName;
	private bool _started = false;
	private bool _shown = false;
	protected DateTime _startTime;
	protected DateTime _arrivalTime;
	private bool _wasRushed = false;

	/// <summary>
	/// Start time is relative to now, in minutes.
	/// </summary>
	public FarmEvent(string categoryName, float delayMinutes) : this(categoryName, Utils.CurrentTime().AddMinutes(delayMinutes)) { }
	public FarmEvent(string categoryName, DateTime startTime) {
		_categoryName = categoryName;
		_startTime = startTime;
	}

	/// <summary>
	/// Rushing moves the start to now, making the event ongoing at once.
	/// </summary>
	public void OnActivationRushed() {
		_startTime = Utils.CurrentTime();
		_wasRushed = true;
	}

	public virtual void ReadState(StateReader reader) {
		_categoryName = reader.Read<string>();
		_startTime = new DateTime(reader.Read<long>());
		_started = reader.Read<bool>();
		_shown = reader.Read<bool>();
		// Saves older than version 105 lack arrival time: started events count as arrived now,
		// others as arriving in the future.
		_arrivalTime = new DateTime(reader.ReadAfterVersion<long>(105, _started ? Utils.CurrentTime().Ticks : Utils.FUTURE.Ticks));
	}

	public virtual void WriteState(ES2Writer writer) {
		writer.Write(_categoryName);
        writer.Write(_startTime.Ticks);
		writer.Write(_started);
		writer.Write(_shown);
		writer.Write(_arrivalTime.Ticks);
	}

	public bool started {
		get { return _started; }
		set { _started = value; }
	}

	public virtual bool shown {
		get { return _shown; }
		set { _shown = value; }
	}

	public string categoryName {
		get { return _categoryName; }
	}

	public bool wasRushed {
		get { return _wasRushed; }
	}

	public DateTime startTime {
		get { return _startTime; }
		set { _startTime = value; }
	}

	/// <summary>
	/// Returns the amount of time to the start of this event, or zero if the event has started
	/// </summary>
	public TimeSpan timeToStart {
		get {
			DateTime now = Utils.CurrentTime();
			if (now >= _startTime) {
				return TimeSpan.Zero;
			}
			return _startTime - now;
		}
	}

	public virtual bool isOngoing {
		get { return Utils.CurrentTime() >= _startTime; }
	}

	public int secondsToStart {
		get { return (int)timeToStart.TotalSeconds; }
	}

	public DateTime arrivalTime {
		get { return _arrivalTime; }
		set {
			// Set once; later assignments are ignored until it is the default or far-future
			// placeholder value.
			if (_arrivalTime == DateTime.MinValue || _arrivalTime == Utils.FUTURE) { 
				// Establece la hora de llegada para no recalcularla
				_arrivalTime = value;
			}
		}
	}

	public long eventId {
		// Start ticks double as the id, so two events starting at the same instant share one.
		get { return _startTime.Ticks; }
	}

}
