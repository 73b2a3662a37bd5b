/*
 * A warning dialog that lists the ingredients about to be used up and asks for confirmation.
 * ApplyObject installs a formatter that shows each count as "n/n" and hands the object to the
 * embedded IngredientsView. SetCallback returns the dialog so calls can be chained. Confirm
 * dismisses only when a callback is set and returns true; cancel always dismisses, and dismissing
 * clears the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LastIngredientsDialog : Dialog
{

    private IngredientsView _ingredientsView;
    private Predicate<LastIngredientsDialog> _callback;

    protected override void Awake()
    {
        base.Awake();
        _ingredientsView = _container.GetComponentInChildren<IngredientsView>();
        transform.Find("Wrapper/ConfirmButton").GetComponent<Button>().onClick.SetListener(OnConfirm);
        transform.Find("Wrapper/CancelButton").GetComponent<Button>().onClick.SetListener(OnCancel);
        SetTitle(Utils.GetLocalized("UI.Warning"));
    }

    protected override void ApplyObject(object obj)
    {
        base.ApplyObject(obj);
        // The formatter is set before Recreate, because IngredientsView clears it whenever it is
        // disabled.
        _ingredientsView.formatter = Formatter;
        _ingredientsView.text.text = Utils.GetLocalized("Panel.UseLastProduct");
        _ingredientsView.Recreate(obj);
    }

    public LastIngredientsDialog SetCallback(Predicate<LastIngredientsDialog> callback)
    {
        _callback = callback;
        return this;
    }

    string Formatter(Ingredient i)
    {
        // The same count appears on both sides, so 3 becomes "3/3".
        return string.Format("{0}/{0}", i.count);
    }

    void OnConfirm()
    {
        if (_callback != null && _callback(this)) Dismiss();
    }

    void OnCancel()
    {
        Dismiss();
    }

    protected override void OnDismiss()
    {
        base.OnDismiss();
        _callback = null;
    }

}
