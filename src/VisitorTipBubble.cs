/*
 * Floating speech bubble anchored to a farm visitor's model. Clicking it opens the quest panel for
 * the visitor's farm event, and it dismisses itself when a chosen game event fires. SetText and
 * SetDismissEvent return the bubble, so calls can be chained.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisitorTipBubble : FloatingBubble
{
    private FarmVisitor _visitor;
    private Text _text;
    private GameEvent.Type _dismissEvent;

    protected override void Awake()
    {
        base.Awake();
        _text = transform.Find("Bubble/Text").GetComponent<Text>();
        Utils.SetListener(GetComponentInChildren<Button>().onClick, OnClick);
        dismissOutside = false;
        ignoreGlobalBehaviour = true;
    }

    protected override void ApplyObject(object obj)
    {
        base.ApplyObject(obj);
        _visitor = obj as FarmVisitor;
    }

    protected override Transform GetAnchor(object contextObj)
    {
        // Anchoring to the visitor's model keeps the bubble over it.
        return (contextObj as FarmVisitor).visitorModel.transform;
    }
    
    public VisitorTipBubble SetText(string text)
    {
        _text.text = text;
        return this;
    }

    public VisitorTipBubble SetDismissEvent(GameEvent.Type ev)
    {
        _dismissEvent = ev;
        Events.Register(OnDismissEvent, ev);
        return this;
    }

    public GameEvent.Type dismissEvent
    {
        get { return _dismissEvent; }
    }

    private void OnClick()
    {
        if (_visitor != null && _visitor.farmEvent != null)
        {
            Quest quest = _visitor.farmEvent as Quest;
            UIController.instance.ShowQuestPanel(quest);
        }
    }

    private void OnDismissEvent(GameEvent ev)
    {
        // The handler unregisters itself before dismissing, so only the first such event has an
        // effect.
        Events.Unregister(OnDismissEvent, _dismissEvent);
        Dismiss();
    }
}
