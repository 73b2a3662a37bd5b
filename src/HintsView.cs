/*
 * A view that finds up to three hint Text labels under Hint1 to Hint3/Text in Awake, leaving a
 * field unset when its child is missing; applying an object and dismissal do nothing here.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintsView : View
{
    public Text hint1Text;
    public Text hint2Text;
    public Text hint3Text;

    protected virtual void Awake()
    {
        Transform hint1 = transform.Find("Hint1/Text");
        if (hint1 != null)
            hint1Text = hint1.GetComponentInChildren<Text>();

        Transform hint2 = transform.Find("Hint2/Text");
        if (hint2 != null)
            hint2Text = hint2.GetComponent<Text>();

        Transform hint3 = transform.Find("Hint3/Text");
        if (hint3 != null)
            hint3Text = hint3.GetComponent<Text>();
    }
		
	override protected void ApplyObject(object obj)
	{
	}

    public virtual void OnPanelDismiss()
    {
    }
}
