/*
 * A floating speech bubble shown over a farm visitor. ApplyObject expects a FarmVisitor and fills
 * in the person's name in upper case, their love level on the relation bar, and an animated random
 * phrase. GetAnchor pins the bubble to the visitor's model.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisitorBubble : FloatingBubble
{
    private Text _visitorName;
    private ToggleBar _relation;
    private TextSpeechAnimator _text;

    protected override void Awake()
    {
        base.Awake();
        _visitorName = transform.Find("Bubble/Name").GetComponent<Text>();
        _relation = this.GetComponentInChildren<ToggleBar>();
        _text = GetComponentInChildren<TextSpeechAnimator>();
    }

    protected override void ApplyObject(object obj)
    {
        base.ApplyObject(obj);
        FarmVisitor visitor = obj as FarmVisitor;
        _visitorName.text = visitor.person.visitorName.ToUpper();
        _relation.SetLevel(visitor.person.love);
        _text.Animate(visitor.person.randomPhrase);
    }

    protected override Transform GetAnchor(object obj)
    {
        return (obj as FarmVisitor).visitorModel.transform;
    }

}
