/*
 * Shows an alert with one action button, which builder-style setters switch between a plain
 * confirm button, a value button showing a count and icon, and a text button. OnBeforeShow resets
 * the layout to the confirm button with default content hidden, so setters must be called after
 * it. Any of the three buttons records the click and asks the added predicates whether to dismiss.
 * Dismissal clears both callback lists.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertDialog : Dialog 
{
    protected CheckableButton _buttonConfirm;
    protected Button _buttonValue;
    protected CheckableButton _buttonText;

    /// <summary>
    /// Set by whichever action button is clicked and reset in OnBeforeShow; actionClicked exposes
    /// it to tell an action apart from other ways of closing.
    /// </summary>
    bool _buttonClicked;

    Transform _defaultContent;
    Image _defaultImage;
    Text _defaultText;

    event System.Predicate<AlertDialog> _callback;
    event System.Action _closeCallback;

    protected override void Awake()
    {
        base.Awake();
        _buttonConfirm = transform.Find("Wrapper/ConfirmButton").GetComponent<CheckableButton>();
        _buttonValue = transform.Find("Wrapper/ValueButton").GetComponent<Button>();
        _buttonText = transform.Find("Wrapper/TextButton").GetComponent<CheckableButton>();

        Utils.SetListener(_buttonConfirm.onClick, OnButtonClick);
        Utils.SetListener(_buttonValue.onClick, OnButtonClick);
        Utils.SetListener(_buttonText.onClick, OnButtonClick);

        _defaultContent = transform.Find ("Wrapper/Content/Default");
        _defaultImage = _defaultContent.GetComponentInChildren<Image> ();
        _defaultText = _defaultContent.GetComponentInChildren<Text> ();
    }

    void OnButtonClick()
    {
        _buttonClicked = true;
        // Invoking a multicast predicate returns only the last added callback's result, so earlier
        // callbacks cannot veto dismissal. With no callback the dialog dismisses at once.
        if (_callback == null || _callback(this))
        {
            Dismiss();
        }
    }

    protected override void OnCloseClick()
    {
        // Close callbacks run before base close handling, while the dialog is still showing.
        if (_closeCallback != null)
        {
            _closeCallback();
        }

        base.OnCloseClick();
    }

    protected override void OnDismiss()
    {
        base.OnDismiss();
        // Callbacks are added with +=, so without this reset they would pile up and fire again if
        // the same instance is shown later.
        _callback = null;
        _closeCallback = null;
    }

    public override void OnBeforeShow()
    {
        base.OnBeforeShow();
        _buttonClicked = false;
        _defaultImage.gameObject.SetActive(false);
        _defaultText.gameObject.SetActive(false);
        _defaultContent.gameObject.SetActive (false);
        _buttonValue.gameObject.SetActive(false);
        _buttonText.gameObject.SetActive(false);
        _buttonConfirm.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows default sprite;
    /// </summary>
    /// <param name="sprite">Icon</param>
    public AlertDialog SetDefaultImage(Sprite sprite)
    {
        _defaultImage.gameObject.SetActive(true);
        _defaultContent.gameObject.SetActive (true);
        _defaultImage.sprite = sprite;
        return this;
    }

    public AlertDialog SetDefaultText(string text)
    {
        _defaultText.gameObject.SetActive(true);
        _defaultContent.gameObject.SetActive (true);
        _defaultText.text = text;
        return this;
    }

    public AlertDialog SetPositiveButtonText(string text)
    {
        // Calling both this and SetValue leaves both the text and value buttons active; the button
        // property then returns the text button.
        _buttonConfirm.gameObject.SetActive(false);
        _buttonText.gameObject.SetActive(true);
        _buttonText.GetComponentInChildren<Text>().text = text;
        return this;
    }

    public AlertDialog SetValue(ProductCount pc)
    {
        _buttonConfirm.gameObject.SetActive(false);
        _buttonValue.gameObject.SetActive(true);
        _buttonValue.GetComponentInChildren<Text>().text = pc.count.ToString();
        // Expects a child named Icon under the value button to receive the product sprite.
        UIController.DisplaySprite(pc.type, _buttonValue.transform.Find("Icon").GetComponent<Image>());
        return this;
    }

    public override Dialog SetContentView(View view)
    {
        // Calling SetDefaultImage or SetDefaultText after this turns the default content back on
        // beside the custom view.
        _defaultContent.gameObject.SetActive (false);
        return base.SetContentView(view);
    }

    public AlertDialog AddCallback(System.Predicate<AlertDialog> callback)
    {
        _callback += callback;
        return this;
    }

    public AlertDialog AddCloseCallback(System.Action callback)
    {
        _closeCallback += callback;
        return this;
    }

    public Button button
    {
        get
        {
            // Picks the active variant by priority: text, then value, then confirm.
            if (_buttonText.gameObject.activeSelf)
                return _buttonText;
            if (_buttonValue.gameObject.activeSelf)
                return _buttonValue;
            return _buttonConfirm;
        }
    }


    public AlertDialog SetConfirmButtonChecked(bool isChecked)
    {
        _buttonConfirm.isChecked = isChecked;
        return this;
    }

    public AlertDialog SetTextButtonChecked(bool isChecked)
    {
        _buttonText.isChecked = isChecked;
        // A Glow child mirrors the checked state as visible highlight.
        _buttonText.transform.Find("Glow").gameObject.SetActive(isChecked);
        return this;
    }

    public bool actionClicked
    {
        get
        {
            return _buttonClicked;
        }
    }

    protected override bool DismissOnCameraMove()
    {
        return false;
    }

    public override bool IsInterruptingPanel()
    {
        return true;
    }
}
