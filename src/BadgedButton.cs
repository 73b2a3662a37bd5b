/*
 * Adds a badge image to a labeled button, with visibility derived from the string assigned to
 * badge. The text "!" always shows the badge; any other value is parsed as an integer and shown
 * only when it is above zero or showZeros is set, and never for null. ShowBadge toggles visibility
 * directly and clears the text.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class BadgedButton : LabeledButton
{
    Image _badge;
    Text _badgeText;

    public bool showZeros { get; set; }

    protected override void Awake()
    {
        base.Awake();
        _badge = transform.Find("Badge").GetComponent<Image>();
        _badgeText = _badge.GetComponentInChildren<Text>(true);
    }

    public void HideBadges()
    {
        badge = null;
    }

    public void ShowBadge(bool show)
    {
        _badge.gameObject.SetActive(show);

        _badgeText.text = null;
    }

    public bool hasBadge
    {
        get
        {
            return _badge.gameObject.activeSelf;
        }
    }

    public string badge
    {
        get
        {
            return _badgeText.text;
        }
        set
        {
            if (_badge == null)
            {
                // Activating the object makes Unity run Awake if it has not run yet, which fills
                // in _badge.
                gameObject.SetActive(true);
            }
            var wasActive = _badge.gameObject.activeSelf;
            if (value == "!")
            {
                _badge.gameObject.SetActive(true);
                _badgeText.text = value;
            }
            else
            {
                int intValue = 0;
                int.TryParse(value, out intValue);
                // "5" shows the badge; "0" or an unparsable value such as "abc" parses as 0, so it
                // shows only when showZeros is set; null hides it.
                _badge.gameObject.SetActive((showZeros || intValue > 0) && value != null);
                _badgeText.text = value;
            }
        }
    }
}
