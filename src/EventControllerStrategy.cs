/// <summary>
/// What a timed global event does while it starts, stays active, expires or is replaced; backend
/// reachability is passed on too.
/// </summary>
public interface EventControllerStrategy : BackendObserver {
	void OnEventStarted(TimedEvent ev);
	void OnEventStillActive(TimedEvent ev);
	void OnEventExpired(TimedEvent ev);
	void OnFinish();
}
