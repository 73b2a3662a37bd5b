/*
 * Shows the active in-app sale: its title, description, a discount badge and a countdown that is
 * refreshed on each LazyUpdate. Opening the view marks the sale as shown and hides the HUD sale
 * button.
 */
using UnityEngine;
using UnityEngine.UI;

public class IAPSaleView : View
{
    Text _label;
    Text _message;
    Text _percentOff;
    Text _timeLeft;
    
    IAPSale _sale;

    public void Awake()
    {
        _label = transform.Find ("Label").GetComponent<Text>();
        _message = transform.Find ("Text").GetComponent<Text>();
        _percentOff = transform.Find("Badge/Text").GetComponent<Text>();
        _timeLeft = transform.Find("TimeLeft").GetComponent<Text>();
    }
    
    protected override void ApplyObject(object obj)
    {
        _sale = GameController.store.saleManager.activeSale;
        _sale.shown = true;

        _label.text = _sale.GetTitle ();
        _message.text = _sale.GetDescription ();
        _percentOff.text = string.Format ("-{0}%", _sale.priceDropPercent);

        UIController.instance.ShowIAPSaleButton(false);

        _timeLeft.text = Utils.FormatLong(_sale.timeLeft);
    }

    protected override void LazyUpdate()
    {
        base.LazyUpdate();
        // The guard covers updates that run before ApplyObject has set the sale.
        if(_sale != null)
            _timeLeft.text = Utils.FormatLong(_sale.timeLeft);
    }
}
