/*
 * View shown while the train is away. It sets the timer and products labels once, shows sprites
 * and tooltips for the upcoming order products, and in LazyUpdate counts down to arrival,
 * dismissing its parent panel when the time runs out.
 */
using SmartLocalization;
using UnityEngine.UI;

public class TrainAwaitView : View {
    private Text _timerLabel;
    private Text _productsLabel;
    private Text _countdown;

    private ListItem[] _listItems;
    private Image[] _itemsImages;

    private void Awake() {
        _timerLabel = transform.Find("TimerLabel").GetComponent<Text>();
        _productsLabel = transform.Find("ProductsLabel").GetComponent<Text>();
        _countdown = transform.Find("Countdown").GetComponent<Text>();
        _listItems = transform.Find("Products").GetComponentsInChildren<ListItem>();
        _itemsImages = transform.Find("Products").GetComponentsInChildren<Image>();

        _timerLabel.text = LanguageManager.Instance.GetTextValue("Panel.Train.TimerLabel");
        _productsLabel.text = LanguageManager.Instance.GetTextValue("Panel.Train.ProductsLabel");
    }

    protected override void ApplyObject(object obj) {
        Train train = (Train) obj;

        for (int i = 0; i < OrdersGenerator.TRAIN_ORDER_PRODUCTS; i++) {
            // Takes the first product of every second order, so item i shows order 2i; with 3
            // products these are orders 0, 2 and 4.
            Product product = train.orders[i * 2].products[0].product;
            UIController.DisplaySprite(product.GetType(), _itemsImages[i]);
            _listItems[i].onTooltip = (li) => {
                // product is declared inside the loop, so each tooltip closure keeps its own
                // product.
                Tooltip.Show(li.tooltipAnchor, product.GetName(), product.GetDescription());
            };
        }
    }

    protected override void LazyUpdate() {
        var trainStation = GameController.trainStation;

        if (trainStation.GetTimeToArrival().TotalSeconds > 0) {
            _countdown.text = Utils.HoursMinutesAndSeconds(trainStation.GetTimeToArrival());
        } else {
            GetComponentInParent<Panel>().Dismiss();
        }
    }
}
