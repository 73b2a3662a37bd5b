/*
 * A panel step that points at a button's Background child and completes on production events
 * instead of the click. It counts verified rush and finish events separately and completes when
 * either count reaches occurences. With occurences 2, one rush plus one finish does not complete,
 * but two rushes do. OnClick is empty, so a click alone never completes the step.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RushStep<T> : PanelClickStep<T> where T : Panel
{
    public Func<GameEvent, bool> eventVerifier;
    public GameEvent.Type rushEvent = GameEvent.Type.PRODUCTION_RUSHED;
    public GameEvent.Type finishEvent = GameEvent.Type.PRODUCTION_FINISHED;

    private Type _objectType;
    private int _occurences;
    private int _rushCount;
    private int _finishCount;

    public RushStep(GameEvent.Type action, Func<T, Button> anchorResolver, int occurences, Type objectType) : base(action, anchorResolver)
    {
        _occurences = occurences;
        _objectType = objectType;

        eventVerifier = (ev) =>
        {
           // Matches when the product of the production controller's current recipe has a type
           // equal to objectType.
           return ev.GetObject<ProductionController>().currentRecipe.product.type.Equals(_objectType);
        };
    }

    protected override void Attach()
    {
        Events.Register(HandleEvent, finishEvent, rushEvent);
        base.Attach();
    }

    protected override Transform GetAnchor()
    {
        Transform anchor = base.GetAnchor();

        if (anchor != null)
        {
            // Uses the Background child when the button has one, otherwise the button itself.
            Transform t = anchor.Find("Background");

            if (t != null)
            {
                anchor = t;
            }
        }

        return anchor;
    }

    protected override void OnClick()
    {
    }

    void HandleEvent(GameEvent ev)
    {
        // Events are counted only when a verifier is set and accepts them.
        if(eventVerifier != null && eventVerifier(ev))
        {
            if (ev.type == finishEvent)
            {
                _finishCount++;
            }
            else if (ev.type == rushEvent)
            {
                _rushCount++;
            }

            if (_rushCount >= _occurences || _finishCount >= _occurences)
            {
                Events.Unregister(HandleEvent, finishEvent, rushEvent);
                OnCompleted();
            }
        }
    }
}
