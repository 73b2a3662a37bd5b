/*
 * Holds the main game HUD. Awake finds each child widget by a fixed hierarchy path, and read-only
 * properties expose those widgets. Groups of widgets are switched on and off for the home farm, a
 * visit to another player, the welcome state and vehicle view. On game initialization the HUD
 * scales its rect offsets on some devices and, on iPhone X, moves button containers whenever the
 * orientation changes. Quest buttons follow the sorted daily quest list, and a waiting quest gets
 * a per-second countdown on the gift button. An attention button can stand in for the farm love
 * button and reports through a callback whether it was tapped, while the whole HUD fades by
 * interpolating its canvas group's alpha.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class HUD : LazyMonoBehaviour
{
	/// <summary>
	/// These accessors return the fields filled in Awake, so they are null until Awake has run; the
	/// settings and social buttons are BadgedButtons handed out as plain Buttons.
	/// </summary>
	public CurrencyIndicator coinsIndicator { get { return _coinsIndicator; } }
    public CurrencyIndicator gemsIndicator { get { return _gemsIndicator; } }
    public LoveIndicator farmLoveIndicator { get { return _farmLoveIndicator; } }
    public BadgedButton shopButton { get { return _shopButton; } }
    public Button settingsButton { get { return _settingsButton; } }
    public Button socialButton { get { return _socialButton; } }
    public BadgedButton farmersDiaryButton { get { return _farmersDiaryButton; } }
    public DailyTaskIndicator dailyTaskIndicator { get { return _dailyTaskIndicator; } }
    public Button homeButton { get { return _homeButton; } }
    public Button offlineButton { get { return _offlineButton; } }
    public Button saveFailButton { get { return _saveFailButton; } }
    public CapacityIndicator capacityIndicator { get { return _capacityIndicator; } }
    public Button attentionButton { get { return _attentionButton; } }
    public Transform debugPanel { get { return _debugPanel; } }
    public Transform farmLevelIndicator { get { return _farmLevelIndicator; } }
    public CompetitionIndicator competitionIndicator { get { return _competitionIndicator; } }
    public BadgedButton[] questButtons { get { return _questButtons; } }
    public GameObject VIPHUD { get { return _VIPHUD; } }
    public Button farmInfoButton { get { return _farmInfoButton; } }
    public Button reportButton { get { return _reportButton; } }
    public BadgedButton farmLoveButton { get { return _farmLoveButton; } }
    public HomeButtonIndicator homeButtonIndicator { get { return _homeButtonIndicator; } }
    public ShopIndicator shopIndicator { get { return _shopIndicator; } }
    public TimeLimitedOfferButton timeLimitedOfferButton { get { return _timeLimitedOfferButton; } }
    public TimeLimitedOfferButton iapSaleButton { get { return _iapSaleButton; } }
    /// <summary>
    /// Exposes the visitor panel's like button, which is stored in _likeButton.
    /// </summary>
    public Button playerLikeButton { get { return _likeButton; } }

    private CanvasGroup _canvasGroup;
    /// <summary>
    /// The fade started by AnimateVisibility; it goes to Utils.StopNull before a new fade replaces
    /// it.
    /// </summary>
    private ValueInterpolator _canvasGroupInterpolator;
    private Transform _farmLevelIndicator;
    private Button _farmLevelButton;
    private CapacityIndicator _capacityIndicator;
    private CurrencyIndicator _coinsIndicator;
    private CurrencyIndicator _gemsIndicator;
    private BadgedButton _farmLoveButton;
    private ButtonTransitionAnimator _farmLoveButtonAnimator;
    private LoveIndicator _farmLoveIndicator;
    private CompetitionIndicator _competitionIndicator;
    private HomeButtonIndicator _homeButtonIndicator;
    private ShopIndicator _shopIndicator;
    private Button _offlineButton;
    private Button _saveFailButton;
    private BadgedButton _shopButton;
    private BadgedButton _socialButton;
    private BadgedButton _settingsButton;
    private BadgedButton _farmersDiaryButton;
    private DailyTaskIndicator _dailyTaskIndicator;
    private Button _attentionButton;
    /// <summary>
    /// Callback of the attention request on screen, if any. It is called once, with true when
    /// tapped or false when replaced or hidden, and then cleared.
    /// </summary>
    private Action<bool> _attentionCallback;
    private bool _attentionActive = false;
    private Transform _farmInfoPanel;
    private Button _farmInfoButton;
    private Button _reportButton;
    private Image _avatar;
    private Text _farmInfoLevel;
    private Text _farmInfoName;
    private Button _homeButton;
    private Transform _debugPanel;
    private TimeLimitedOfferButton _timeLimitedOfferButton;
    private TimeLimitedOfferButton _iapSaleButton;

    private BadgedButton _giftButton;
    private BadgedButton[] _questButtons;
    private RectTransform _questButtonsContainer;
    private RectTransform _promoButtonsContainer;

    private GameObject _VIPHUD;
    /// <summary>
    /// Last state applied by SetWelcomeUIEnabled, so repeated calls with the same value do nothing;
    /// while true, SetSocialButtonEnabled keeps the social button off.
    /// </summary>
    private bool _welcomeUIEnabled = false;
    /// <summary>
    /// Countdown coroutine for the quest shown on the gift button; UpdateQuestButtons stops it
    /// before starting another.
    /// </summary>
    private Coroutine _questButtonTimeUpdater;

    private Text _likeMeter;
    private ParticleSystem _likeEffect;
    private Button _likeButton;

    private Text _bronzeMedals;
    private Text _silverMedals;
    private Text _goldMedals;

    protected override void Awake()
    {
        base.Awake();

        _canvasGroup = GetComponent<CanvasGroup>();
        // Every lookup uses fixed child names; if a child is renamed or missing, Find returns null
        // and the chained GetComponent call throws.
        _farmLevelIndicator = transform.Find("FarmLevelIndicator");
        _farmLevelButton = _farmLevelIndicator.GetComponentInChildren<Button>();
        _capacityIndicator = transform.Find("CapacityIndicator").GetComponent<CapacityIndicator>();
        // Switching on and then off runs the indicator's first activation now while leaving it
        // hidden.
        _capacityIndicator.gameObject.SetActive(true);
        _capacityIndicator.gameObject.SetActive(false);

        _coinsIndicator = transform.Find("CoinsIndicator").GetComponent<CurrencyIndicator>();
        _gemsIndicator = transform.Find("GemsIndicator").GetComponent<CurrencyIndicator>();
        _farmLoveIndicator = transform.Find("FarmLoveIndicator").GetComponent<LoveIndicator>();
        _farmLoveButton = _farmLoveIndicator.transform.GetComponentInChildren<BadgedButton>();
        _farmLoveButtonAnimator = _farmLoveButton.GetComponent<ButtonTransitionAnimator>();
        _competitionIndicator = transform.Find("CompetitionIndicator").GetComponent<CompetitionIndicator>();
        _offlineButton = transform.Find("OfflineButton").GetComponent<Button>();
        _saveFailButton = transform.Find("SaveFailButton").GetComponent<Button>();

        _shopButton = transform.Find("ButtonShop").GetComponent<BadgedButton>();
        _shopIndicator = _shopButton.GetComponent<ShopIndicator>();
        _settingsButton = transform.Find("SettingsButton").GetComponent<BadgedButton>();
        _socialButton = transform.Find("ButtonSocial").GetComponent<BadgedButton>();
        _farmersDiaryButton = transform.Find("ButtonFarmersDiary").GetComponent<BadgedButton>();
	    _dailyTaskIndicator = transform.Find("DailyTaskIndicator").GetComponent<DailyTaskIndicator>();
        _homeButton = transform.Find("ButtonHome").GetComponent<Button>();
        _homeButtonIndicator = _homeButton.GetComponent<HomeButtonIndicator>();

        // The attention button lives under the farm love indicator and takes the love button's
        // place in ShowAttention.
        _attentionButton = transform.Find("FarmLoveIndicator/ButtonAttention").GetComponent<Button>();

        _farmInfoPanel = transform.Find("FarmInfoPanel");
        _farmInfoButton = _farmInfoPanel.Find("SubPanel/InfoButton").GetComponent<Button>();
        _reportButton = _farmInfoPanel.Find("SubPanel/ReportButton").GetComponent<Button>();
        _avatar = _farmInfoPanel.Find("Avatar/Image").GetComponent<Image>();
        _farmInfoLevel = _farmInfoPanel.Find("Avatar/FarmLevel/LevelText").GetComponent<Text>();
        _farmInfoName = _farmInfoPanel.Find("Name").GetComponent<Text>();

        _likeMeter = _farmInfoPanel.Find("SubPanel/LikeMeter/Text").GetComponent<Text>();
        _likeEffect = _farmInfoPanel.Find("SubPanel/LikeMeter/Particles").GetComponent<ParticleSystem>();
        _likeButton = _farmInfoPanel.Find("SubPanel/LikeButton").GetComponent<Button>();
        _likeButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("UI.Like");

        // Level1 feeds the gold count, Level2 silver and Level3 bronze.
        _goldMedals = _farmInfoPanel.Find("MedalsCount/Level1").GetComponent<Text>();
        _silverMedals = _farmInfoPanel.Find("MedalsCount/Level2").GetComponent<Text>();
        _bronzeMedals = _farmInfoPanel.Find("MedalsCount/Level3").GetComponent<Text>();
        _farmInfoPanel.Find("Medals").GetComponent<CheckableButton>().onTooltip = (b) => { Tooltip.Show(b.transform as RectTransform, null, Utils.GetLocalized("Feature.EventsBoard.Events")); };

        _promoButtonsContainer = transform.Find("PromoButtons") as RectTransform;
        _timeLimitedOfferButton = transform.Find("PromoButtons/TimeLimitedOfferButton").GetComponent<TimeLimitedOfferButton>();
        _iapSaleButton = transform.Find("PromoButtons/IAPSaleButton").GetComponent<TimeLimitedOfferButton>();
        _giftButton = transform.Find("PromoButtons/GiftButton").GetComponent<BadgedButton>();

        _questButtonsContainer = transform.Find("QuestButtons") as RectTransform;
        // Passing true includes inactive children, so hidden quest buttons are found; they come in
        // hierarchy order, which is the order UpdateQuestButtons fills them.
        _questButtons = _questButtonsContainer.GetComponentsInChildren<BadgedButton>(true);
        // Same on-and-off activation as the capacity indicator, applied to every quest button.
        Utils.ForEach(_questButtons, b => { b.gameObject.SetActive(true); b.gameObject.SetActive(false); });

        _debugPanel = transform.Find("DebugButtons");
        _debugPanel.gameObject.SetActive(Utils.DEBUG_MODE);
        if (Utils.DEBUG_MODE)
        {
            // Debug-only button: it hides the whole HUD and schedules reactivation after 30
            // through UIController instead of this deactivated object.
            _debugPanel.Find("ButtonHideHud").GetComponent<Button>().onClick.AddListener(
                delegate()
                {
                    gameObject.SetActive(false);
                    UIController.instance.Invoke(() => { gameObject.SetActive(true); }, 30);
                });
        }

        _VIPHUD = transform.Find("VIPHUD").gameObject;
    }

    protected override void OnGameInitialized()
    {
        base.OnGameInitialized();

        // On iPhone X the HUD's inset offsets are doubled, and on wide-screen Android they are
        // multiplied by 1.5. For example, an offsetMin of (20, 10) becomes (40, 20) or (30, 15).
        if (Utils.IsIphoneX())
        {
            var rect = transform as RectTransform;
            rect.offsetMax *= 2;
            rect.offsetMin *= 2;
            // Only iPhone X places the containers for the current orientation now and again on
            // each change; OnDestroy removes the handler.
            ApplyOffsets(InputModule.orientation);
            InputModule.onOrientationChange += ApplyOffsets;
        }
        else if (Utils.IsWideScreenAndroid())
        {
            var rect = transform as RectTransform;
            rect.offsetMax *= 1.5f;
            rect.offsetMin *= 1.5f;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Also runs on devices that never subscribed; removing a handler that was not added leaves
        // the delegate unchanged.
        InputModule.onOrientationChange -= ApplyOffsets;
    }

    protected override void OnGamePostLoad()
    {
        base.OnGamePostLoad();

        // The farm level button gets its listener only after the game has loaded.
        Utils.SetListener(_farmLevelButton.onClick, delegate()
        {
            UIController.instance.ShowUpcomingLevelItems();
        });
    }

    /// <summary>
    /// Moves the quest container, promo container and settings button so they stay inside the
    /// scaled offsets of whichever landscape side the device is turned to.
    /// </summary>
    private void ApplyOffsets(DeviceOrientation orientation)
    {
        var settingsTransform = _settingsButton.transform as RectTransform;
        // Only the two landscape orientations move anything; any other orientation keeps the last
        // positions.
        if (orientation == DeviceOrientation.LandscapeLeft)
        {
            var offmin = (transform as RectTransform).offsetMin;
            // The quest container moves to 19 minus the left offset, so an offsetMin.x of 40 gives
            // -21. The settings x is minus width times pivot, so a width of 100 with pivot 0.5
            // gives -50.
            _questButtonsContainer.anchoredPosition = new Vector2(19 - offmin.x, _questButtonsContainer.anchoredPosition.y);
            _promoButtonsContainer.anchoredPosition = new Vector2(0, _promoButtonsContainer.anchoredPosition.y);
            settingsTransform.anchoredPosition =
                    new Vector2(-settingsTransform.sizeDelta.x * settingsTransform.pivot.x,
                                settingsTransform.anchoredPosition.y);
        }
        else if (orientation == DeviceOrientation.LandscapeRight)
        {
            var offmax = (transform as RectTransform).offsetMax;
            _questButtonsContainer.anchoredPosition = new Vector2(0, _questButtonsContainer.anchoredPosition.y);
            // The promo container and the settings button shift by -19 minus the right offset. For
            // example, an offsetMax.x of -40 puts the promo container at 21 and the settings
            // button at 21 - 50 = -29.
            _promoButtonsContainer.anchoredPosition = new Vector2(-19 - offmax.x, _promoButtonsContainer.anchoredPosition.y);
            settingsTransform.anchoredPosition =
                    new Vector2(-19 - offmax.x - settingsTransform.sizeDelta.x * settingsTransform.pivot.x,
                                settingsTransform.anchoredPosition.y);
        }
    }

    public void ActivateFarmLoveButton(Type chestType)
    {
		// A null chestType keeps whatever icon ChestIcon already holds.
		_farmLoveButton.badge = "!";
	    if (chestType != null)
	    {
	        TreasureChest.SetImage(chestType, _farmLoveButton.transform.Find("ChestIcon"));
	    }
    }

    public void SetSocialButtonBadgesActive(bool active)
    {
        SetBadgeActive(_socialButton, active);
    }

    public void SetFarmersDiaryBadgeActive(bool active)
    {
        SetBadgeActive(_farmersDiaryButton, active);
    }

    void SetBadgeActive(BadgedButton b, bool active)
    {
        // True puts a "!" badge on the button; false calls HideBadges.
        if (active)
        {
            b.badge = "!";
        }
        else
        {
            b.HideBadges();
        }
    }

    public void DeactivateFarmLoveButton()
    {
        _farmLoveButton.HideBadges();
        var chest = _farmLoveButton.transform.Find("ChestIcon");
        // Only the first child of ChestIcon goes back to the pool, and nothing happens when it has
        // no children.
        if (chest.childCount > 0)
            ObjectPool.Dispose(chest.GetChild(0).gameObject, 0);
    }

    public void UpdateCurrencyValues()
    {
        var inventory = GameController.store;
        // The shown amounts subtract what productBank holds: 500 coins in the store with 50 in the
        // bank shows 450.
        _coinsIndicator.SetAmount(inventory.coins - GameController.productBank.GetCount(typeof(Coins)));
        _gemsIndicator.SetAmount(inventory.gems - GameController.productBank.GetCount(typeof(Gems)));
    }

	public void UpdateQuestButtons()
	{
		var quests = GameController.dailyQuests.quests;
		// Sorts the shared quest list in place, so every holder of dailyQuests.quests sees the new
		// order; button i then shows quest i.
		quests.Sort();

	    for (int i = 0; i < _questButtons.Length; i++)
	    {
			var questButton = _questButtons[i];
	        // Button i shows quest i only if that quest exists and is started or waiting. With 2
	        // quests and 3 buttons, button 2 is hidden.
	        if (i < quests.Count && (quests[i].started || quests[i].waitingPriority))
	        {
	            var quest = quests[i];
                if (quest.started)
                {
                    DisplayQuest(questButton, quest);
                }
                else if (quest.waitingPriority)
                {
                    // A waiting quest goes on the gift button and its own slot is hidden. The old
                    // countdown stops first so only one coroutine relabels the gift button. If
                    // several quests are waiting, the last one in sorted order ends up there.
                    if (_questButtonTimeUpdater != null)
                        StopCoroutine(_questButtonTimeUpdater);
                    DisplayQuest(_giftButton, quest, false);
                    _questButtonTimeUpdater = StartCoroutine(QuestButtonUpdater(_giftButton, quest));
                    questButton.gameObject.SetActive(false);
                }
	            else
                {
                    questButton.gameObject.SetActive(false);
                }
	        }
	        else
	        {
	            questButton.gameObject.SetActive(false);
			}
		}
	}

    /// <summary>
    /// Activates the button, shows the badge once the quest is completed and pulses while it needs
    /// attention. The label reads progress over target, such as "3/10". The icon comes from the
    /// category name plus "0" only when decorate is true, so the gift button keeps its own icon.
    /// </summary>
    void DisplayQuest(BadgedButton button, Quest quest, bool decorate = true)
    {
        button.gameObject.SetActive(true);
        button.ShowBadge(quest.IsCompleted());
        button.GetComponent<ButtonTransitionAnimator>().SetPulseEnabled(quest.needsAttention);
        button.label = string.Format("{0}/{1}", quest.totalProgress, quest.totalTarget);
        if (decorate)
            button.icon.sprite = UIController.GetSprite(quest.categoryName + "0");
        // The listener captures this quest, so a tap opens the panel for the quest shown when the
        // listener was set.
        Utils.SetListener(button.onClick, delegate { UIController.instance.ShowQuestPanel(quest); });
    }

    IEnumerator QuestButtonUpdater(BadgedButton button, Quest quest)
    {
        var wait = new WaitForSeconds(1);
        var quests = GameController.dailyQuests.quests;
        // Relabels the button once a second with the time left until start.
        while (quest.waitingPriority && !quest.started)
        {
            button.label = Utils.FormatShort(quest.timeToStart);
            yield return wait;
        }
        // Runs however the loop ended, including when the quest started on its own.
        GameController.dailyQuests.RushQuestActivation(quest);
        button.gameObject.SetActive(false);
    }

    /// <summary>
    /// Here enabled means a special mode is on, so these controls show only when it is false. The
    /// competition indicator also needs an active competition.
    /// </summary>
    private void SetBaseUIEnabled(bool enabled)
    {
        _shopButton.gameObject.SetActive(!enabled);
        _settingsButton.gameObject.SetActive(!enabled);
        _farmLoveIndicator.gameObject.SetActive(!enabled);
        _competitionIndicator.gameObject.SetActive(!enabled && GameController.eventsBoard.hasCompetition);
        _debugPanel.gameObject.SetActive(!enabled);
        SetTimeLimitedOfferButtonVisibility(!enabled);
        SetIAPSaleOfferButtonVisibility(!enabled);
    }

    private void SetTimeLimitedOfferButtonVisibility(bool active)
    {
        // Shown only when requested and a time-limited discount is active.
        _timeLimitedOfferButton.gameObject.SetActive(active && GameController.timeLimitedOffersManager.isDiscountActive);
    }

    private void SetIAPSaleOfferButtonVisibility(bool active)
    {
    }

    public void SetVisitorUIEnabled(Player player, bool enabled)
    {
        // player is read only when enabled is true, so it may be null when leaving visitor mode.
        SetBaseUIEnabled(enabled);
        GameController.farmLevelController.gameObject.SetActive(!enabled);
        _farmInfoPanel.gameObject.SetActive(enabled);
        _homeButton.gameObject.SetActive(enabled);

        // Hides the quest button container through the first button's parent, which needs at least
        // one quest button.
        _questButtons[0].transform.parent.gameObject.SetActive(!enabled);
        if (enabled)
        {
            _farmInfoName.text = player.name;
            _farmInfoLevel.text = player.level.ToString();
            _likeMeter.text = player.likes.ToString();
            _likeButton.gameObject.SetActive(GameController.likesController.CanLike(player));

            GlobalEventMetrics em = GlobalEventMetrics.instance;
            // The three medal counts are all decoded from the single medalScore value.
            _bronzeMedals.text = em.DecodeBronzeMedals(player.medalScore).ToString();
            _silverMedals.text = em.DecodeSilverMedals(player.medalScore).ToString();
            _goldMedals.text = em.DecodeGoldMedals(player.medalScore).ToString();

            GameController.playerManager.DisplayPicture(player, _avatar);

            // Fake friends get no report button.
            _reportButton.gameObject.SetActive(!GameController.playerManager.IsFakeFriend(player));
        }
    }

    public void SetWelcomeUIEnabled(bool enabled)
    {
        if (enabled != _welcomeUIEnabled)
        {
            // The flag is set before SetSocialButtonEnabled runs, so entering welcome mode forces
            // the social button off.
            _welcomeUIEnabled = enabled;
            SetBaseUIEnabled(enabled);
            _coinsIndicator.gameObject.SetActive(!enabled);
            _gemsIndicator.gameObject.SetActive(!enabled);
            _dailyTaskIndicator.gameObject.SetActive(!enabled);
            SetSocialButtonEnabled(!enabled);
            if (enabled)
            {
                // SetSocialButtonEnabled may have just shown the offline button when the server is
                // down; welcome mode hides it again.
                _offlineButton.gameObject.SetActive(false);
            }
        }
    }

    public void SetVehicleUIEnabled(bool enabled)
    {
        SetSocialButtonEnabled(!enabled);
        _shopButton.gameObject.SetActive(!enabled);
        _settingsButton.gameObject.SetActive(!enabled);
        _debugPanel.gameObject.SetActive(!enabled);
        _farmersDiaryButton.gameObject.SetActive(!enabled);
        _dailyTaskIndicator.gameObject.SetActive(!enabled);
        // Hides the quest container the same way visitor mode does, through the first quest
        // button's parent.
        _questButtons[0].transform.parent.gameObject.SetActive(!enabled);        
        SetTimeLimitedOfferButtonVisibility(!enabled);
        SetIAPSaleOfferButtonVisibility(!enabled);

        // Entering vehicle view dismisses any panel that is showing.
        if (enabled && Panel.IsShowing<Panel>())
        {
            Panel.DismissCurrent(true);
        }
    }

    public void SetSocialButtonEnabled(bool enabled)
    {
        // Welcome mode and disabled social features both force the button off.
        if (_welcomeUIEnabled)
            enabled = false;
        if (!GameController.showSocialFeatures)
            enabled = false;
        // With welcome off, social features on and the server down, the social button is hidden
        // and the offline button is shown. The offline button tracks only server availability,
        // whatever enabled says.
        bool serverUp = BackendManager.instance != null && BackendManager.instance.IsServerAvailable();
        if (enabled)
        {
            _socialButton.gameObject.SetActive(serverUp);
        }
        else
            _socialButton.gameObject.SetActive(false);

        _offlineButton.gameObject.SetActive(!serverUp);
    }

    public void SetSocialButtonLocked(bool locked)
    {
        // unlocked is true when the normal color's alpha is below 1, which is the locked look set
        // below, and the colors change only when that differs from the request.
        var unlocked = _socialButton.colors.normalColor.a < 1;
        if (unlocked != locked)
        {
            Color c = Color.white;
            // Locked uses a partly transparent white on both the button's normal color and its
            // Icon image, and shows the Lock child.
            c.a = locked ? 0.705882359f : 1;
            ColorBlock cb = _socialButton.colors;
            cb.normalColor = c;
            _socialButton.colors = cb;
            _socialButton.transform.Find("Icon").GetComponent<Image>().color = c;
            _socialButton.transform.Find("Lock").gameObject.SetActive(locked);
        }
    }

    public void ShowAttention(Sprite icon, float time, Action<bool> callback)
    {
        // A request still pending is told false and its timed hide is canceled before being
        // replaced.
        if (_attentionCallback != null)
        {
            CancelInvoke(HideAttention);
            _attentionCallback(false);
        }
        _attentionCallback = callback;
        _attentionActive = true;
        _attentionButton.transform.Find("Image").GetComponent<Image>().sprite = icon;
        Utils.SetListener(_attentionButton.onClick, delegate()
        {
            // The callback is cleared before HideAttention so that HideAttention does not call it
            // a second time with false.
            _attentionCallback(true);
            _attentionCallback = null;
            CancelInvoke(HideAttention);
            HideAttention();
        });
        _attentionButton.gameObject.SetActive(true);
        _attentionButton.GetComponent<ButtonTransitionAnimator>().SetPulseEnabled(true);
        // The attention button takes the farm love button's place until HideAttention restores it.
        _farmLoveButton.gameObject.SetActive(false);
        // A time of zero or less leaves the button up until it is tapped or hidden.
        if (time > 0)
            Invoke(HideAttention, time);
    }

    public void HideAttention()
    {
        // Hiding without a tap reports false to a pending callback.
        if (_attentionCallback != null)
        {
            _attentionCallback(false);
            _attentionCallback = null;
        }
        _attentionActive = false;
        _attentionButton.gameObject.SetActive(false);
        _farmLoveButton.gameObject.SetActive(true);
    }

    public void OnPlayerLiked(int likeCount)
    {
        _likeMeter.text = likeCount.ToString();
        _likeEffect.Play();
        // The like button stays hidden until the next SetVisitorUIEnabled call checks CanLike
        // again.
        _likeButton.gameObject.SetActive(false);
    }

    public void AnimateVisibility(bool show, float time)
    {
        int targetState = show ? 1 : 0;

        Utils.StopNull(_canvasGroupInterpolator);
        // Fades from the current alpha, so reversing mid-fade continues smoothly from where it is.
        _canvasGroupInterpolator = new ValueInterpolator(new DecelerateInterpolator(), time);
        // interactable changes only when the interpolation ends. A HUD fading in stays
        // non-interactive until it finishes, and one fading out stays interactive until then.
        _canvasGroupInterpolator.onTransformationEnd = delegate { _canvasGroup.interactable = show; };
        _canvasGroupInterpolator.Transform(
            new ValueInterpolator.NumberInterpolation(_canvasGroup.alpha,
                                                      targetState, delegate(float a) { _canvasGroup.alpha = a; }));
    }

    public bool isHidden
    {
        // Exact comparisons hold only at the ends of a fade, so both isHidden and isShowing are
        // false mid-fade.
        get { return _canvasGroup.alpha == 0; }
    }

    public bool isShowing
    {
        get { return _canvasGroup.alpha == 1; }
    }
}
