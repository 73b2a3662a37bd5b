/*
 * A tutorial step that points at a resolved anchor and completes after a game event of one type,
 * matching an object type, arrives a required number of times. Attach registers the handler. Each
 * verified event raises a counter, and the step can also finish early when IsCompleted is true
 * before the count is reached.
 */
using System;
using UnityEngine;

public class EventTriggeredStep : ClickStep
{
    public Predicate<GameEvent> eventVerifier;

    private Func<Transform> _anchorResolver;
    private GameEvent.Type _eventType;
    private int _counter;
    private int _requiredCount;

    public EventTriggeredStep(GameEvent.Type action, Func<Transform> anchorResolver, GameEvent.Type evType, Type objectType, int occurences) : base(action)
    {
        _anchorResolver = anchorResolver;
        _eventType = evType;
        _requiredCount = occurences;

        // Unwraps a ProductCount to its product, then demands the exact runtime type, so
        // subclasses of objectType do not match.
        eventVerifier = (e) =>
        {
            object o = e.GetObject<object>();

            if(o is ProductCount)
            {
                o = (o as ProductCount).product;
            }

            return o.GetType().Equals(objectType);
        };
    }

    protected override void Attach()
    {
        Events.Register(HandleEvent, _eventType);
    }

    protected override Transform GetAnchor()
    {
        return _anchorResolver();
    }

    void HandleEvent(GameEvent ev)
    {
        // With occurences 3, the third verified event completes; because equality is tested, a
        // required count of 0 or less never completes by count.
        if((eventVerifier(ev) && ++_counter == _requiredCount)
            || (_counter < _requiredCount && IsCompleted()))
        {
            // Runs before OnCompleted so subclasses can release their own subscriptions first.
            this.OnEventHandled();

            this.OnCompleted();
            Events.Unregister(HandleEvent, _eventType);
        }
    }

    protected virtual void OnEventHandled()
    {
    }
}
