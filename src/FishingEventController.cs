/*
 * Global event controller for fishing competitions. It fetches the next event from the backend,
 * wraps it in a FishingEvent, scores it with a FishingEventStrategy, and restores saved
 * FishingEvent state. The next start date falls on the weekday set by FISHING_EVENT_START_DAY.
 */
using System;

public class FishingEventController : GlobalEventController
{
    protected override void FindNextEvent(System.Action<TimedEvent> callback)
    {
        Backend.instance.GetFishingEvent(data =>
        {
            callback(new FishingEvent(data));
        });
    }

    protected override EventControllerStrategy CreateControllerStrategy(TimedEvent e)
    {
        return new FishingEventStrategy();
    }
	
    protected override TimedEvent Deserialize(StateReader reader, Type type)
    {
        if (type.Equals(typeof(FishingEvent)))
        {
            return new FishingEvent(reader);
        }
        return base.Deserialize(reader, type);
    }

    public override EventsBoard GetEventsBoard()
    {
        return GameController.fishingEventsBoard;
    }

    public override DateTime nextEventStartTime
    {
        get
        {
            // The integer parameter is cast to DayOfWeek, so 0 means Sunday and 6 means Saturday.
            DayOfWeek start = (DayOfWeek) Params.GetGeneralGameParam<int>("FISHING_EVENT_START_DAY");
            return GetNextEventDate(start);
        }
    }

    protected override void OnResetState()
    {
        base.OnResetState();
        _initialized = false;
    }
}
