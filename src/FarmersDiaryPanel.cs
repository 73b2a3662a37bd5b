/*
 * Drives a world-space diary panel whose pages live in a `Book`. The book gets its pages from a
 * nested adapter, which loads pooled page prefabs and fills them with player, stats, weather, duty
 * and atlas data. `ApplyObject` builds a fresh adapter, picks the page to open and wires the
 * chapter tabs. From then on, each page change calls back into `OnPageChanged`, which highlights
 * the matching tab. Reward claims and daylight extensions change game state and then either
 * refresh or dismiss the panel, so every page is redrawn from current data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FarmersDiaryPanel : WorldSpacePanel
{
    private AdsPoint _adsPoint;

    private Book _book;
    /// <summary>
    /// Recreated on every `ApplyObject`, so the page count and lock rules are read again each time
    /// the panel is shown.
    /// </summary>
    private FarmersDiaryAdapter _bookAdapter;
    /// <summary>
    /// Invoked from `OnDismiss` only when non-null.
    /// </summary>
    private Action onCloseAction;

    /// <summary>
    /// Tab buttons found under "Wrapper" in hierarchy order. Their array index is the chapter index
    /// passed to `OnChangeChapter`, and `LockTab` expects at least three of them.
    /// </summary>
    private CheckableButton[] _checkableButtons;

    /// <summary>
    /// Raised with the new farm name after the rename has been applied.
    /// </summary>
    public event Action<string> onEditEnd = o => { };
    /// <summary>
    /// Raised with the collected reward only when `CollectReward` succeeds.
    /// </summary>
    public event Action<Reward> onRewardColletced = o => { };

    /// <summary>
    /// Chapter indices returned by `PageToChapter` and compared with tab indices in
    /// `RefreshButtons`. `COVER` (-1) matches no tab, so every tab is unchecked.
    /// </summary>
    public const int COVER = -1;
    public const int PLAYER_CHAPTER = 0;
    public const int WEATHER_CHAPTER = 1;
    public const int ATLAS_CHAPTER = 2;

    protected override void Awake()
    {
        base.Awake();

        _book = GetComponentInChildren<Book>();
        _checkableButtons = transform.Find("Wrapper").GetComponentsInChildren<CheckableButton>();
    }

    protected override void ApplyObject(object obj)
    {
        LockTabs();

        // A new adapter instance per apply, so the page count reflects the current duty-unlock
        // state.
        _bookAdapter = new FarmersDiaryAdapter(this);
        _book.SetAdapter(_bookAdapter);
        // Removing before adding keeps exactly one subscription when the panel is applied
        // repeatedly.
        _book.onCurrentPageChanged -= OnPageChanged;
        _book.onCurrentPageChanged += OnPageChanged;

        int currentPage = _book.currentPage;

        // Page choice order: an explicit page number passed as `obj` wins. Next, a pending reward
        // or HUD badge forces page 3. Otherwise a book still on page 0 (cover) is moved to page 1,
        // and any other page is kept.
        if (obj != null)
        {
            currentPage = (int) obj;
        }
        else if (GameController.dutyController.HasReward() || UIController.hud.farmersDiaryButton.hasBadge)
        {
            currentPage = 3;
        }
        else if (currentPage == 0)
        {
            currentPage = 1;
        }

        _book.OpenPage(currentPage);

        for (int i = 0; i < _checkableButtons.Length; i++)
        {
            // Copied into a per-iteration local so each tab's listener captures its own chapter
            // rather than the final loop value.
            int chapter = i;
            Utils.SetListener(_checkableButtons[i].onClick, () => OnChangeChapter(chapter));
        }

        // The badge is recomputed from the reward state after the page is chosen, because the
        // badge itself was one of the inputs to that choice.
        UIController.hud.SetFarmersDiaryBadgeActive(GameController.dutyController.HasReward());
    }

    public void OnChangeChapter(int index)
    {
        // Chapters start on odd pages: chapter 0 opens page 1, chapter 1 opens page 3, and chapter
        // 2 opens page 5. `PageToChapter` maps each of these back to the same chapter.
        int newPage = 1 + index * 2;
        // Skipping the call when the book is already on that page avoids reopening it.
        if (_book.currentPage != newPage)
        {
            _book.OpenPage(newPage);
        }
    }

    private void OnPageChanged(int pageNumber)
    {
        int index = PageToChapter(pageNumber);
        RefreshButtons(index);
    }

    /// <summary>
    /// Indexed by the adapter's page number. Entries 4–7 share the atlas prefab, and `PrepareView`
    /// maps them to atlas pages 0–3.
    /// </summary>
    private readonly static string[] PAGES =
    {
        Prefabs.UI_FARMERS_DIARY_PLAYER_PAGE,
        Prefabs.UI_FARMERS_DIARY_STATS_PAGE,
        Prefabs.UI_FARMERS_DIARY_WEATHER_PAGE,
        Prefabs.UI_FARMERS_DIARY_DUTIES_PAGE,
        Prefabs.UI_FARMERS_DIARY_ATLAS_PAGE,
        Prefabs.UI_FARMERS_DIARY_ATLAS_PAGE,
        Prefabs.UI_FARMERS_DIARY_ATLAS_PAGE,
        Prefabs.UI_FARMERS_DIARY_ATLAS_PAGE
    };

    /// <summary>
    /// Page ranges: 0 → cover, 1–2 → player, 3–4 → weather, 5–8 → atlas, and anything higher →
    /// cover again.
    /// </summary>
    private int PageToChapter(int page)
    {
        if (page == 0)
        {
            return COVER;
        }
        else if (page <= 2)
        {
            return PLAYER_CHAPTER;
        }
        else if (page <= 4)
        {
            return WEATHER_CHAPTER;
        }
        else if (page <= 8)
        {
            return ATLAS_CHAPTER;
        }
        else
        {
            return COVER;
        }
    }

    /// <summary>
    /// The checked tab is moved to last sibling and unchecked tabs to first sibling. In Unity UI
    /// later siblings draw on top, so the selected tab overlaps its neighbours.
    /// </summary>
    private void RefreshButtons(int index)
    {
        for (int i = 0; i < _checkableButtons.Length; i++)
        {
            _checkableButtons[i].isChecked = (i == index);
            if (i == index)
            {
                _checkableButtons[i].transform.SetAsLastSibling();
            }
            else
            {
                _checkableButtons[i].transform.SetAsFirstSibling();
            }
        }
    }

    protected override void OnDismiss()
    {
        base.OnDismiss();

        // The book is closed before the optional close callback runs.
        _book.OnClose();

        if (onCloseAction != null)
        {
            onCloseAction();
        }
    }

    /// <summary>
    /// Returns the first `InputField` under the first visible sheet, so the player page must be the
    /// visible one for this to be the farm-name field.
    /// </summary>
    public InputField GetFarmNameInputField()
    {
        RectTransform firstVisibleSheet = _book.GetFirstVisibleSheet();
        return firstVisibleSheet.GetComponentInChildren<InputField>();
    }

    /// <summary>
    /// Same lookup as above, but for the first `Button`, which is the avatar button only when the
    /// player page is showing.
    /// </summary>
    public Button GetAvatarButton()
    {
        RectTransform firstVisibleSheet = _book.GetFirstVisibleSheet();
        return firstVisibleSheet.GetComponentInChildren<Button>();
    }

    /// <summary>
    /// Returns null when book page 4 isn't available or no reward qualifies. Otherwise it takes the
    /// lowest index whose reward is still active and falls within the completed-duty count, and
    /// finds "DailyRewardItem{i}" under the first child of "Content".
    /// </summary>
    public Button GetFirstActiveRewardButton()
    {
        RectTransform dutiesSheet = _book.GetPage(4);
        if (dutiesSheet != null)
        {
            DutyController dc = GameController.dutyController;
            List<Reward> rewards = dc.rewards;
            int completedCount = dc.GetCompletedCount();
            for (int i = 0; i < rewards.Count; i++)
            {
                if (rewards[i].active && i < completedCount)
                {
                    return dutiesSheet
                        .Find("Content").GetChild(0)
                        .Find("DailyRewardItem" + i).GetComponent<Button>();
                }
            }
        }
        return null;
    }

    public void OnFarmNameEditEnd(string s)
    {
        // The farm is renamed before listeners are notified, so handlers see the new name.
        GameController.instance.RenameFarm(s);
        onEditEnd(s);
    }

    public Book book
    {
        get { return _book; }
    }

    private void LockTabs()
    {
        // Tabs 1 and 2 share one rule: they are disabled and show their "Image" child instead of
        // "Icon" until duties are unlocked. Tab 0 is never locked.
        bool unlocked = GameController.dutyController.DutiesUnlocked();
        LockTab(1, unlocked);
        LockTab(2, unlocked);
    }

    private void LockTab(int index, bool unlocked)
    {
        _checkableButtons[index].interactable = unlocked;
        _checkableButtons[index].transform.Find("Icon").gameObject.SetActive(unlocked);
        _checkableButtons[index].transform.Find("Image").gameObject.SetActive(!unlocked);
    }

    /// <summary>
    /// Supplies the book's page count, cover pages and page views, and fills each view from game
    /// controllers every time the book prepares it.
    /// </summary>
    private class FarmersDiaryAdapter : Book.BookAdapter
    {
        private FarmersDiaryPanel _panel;
        private ListItem _cachedView;

        public FarmersDiaryAdapter(FarmersDiaryPanel panel)
        {
            _panel = panel;
        }

        /// <summary>
        /// Only the first two pages exist before duties unlock. After that, all eight `PAGES`
        /// entries are available.
        /// </summary>
        public override int GetCount()
        {
            if (!GameController.dutyController.DutiesUnlocked())
            {
                return 2;
            }
            return PAGES.Length;
        }

        public override bool IsPageLocked(int page)
        {
            // Page 2 is reported locked only while achievements are hidden.
            if (!GameController.showAchievements && page == 2)
            {
                return true;
            }

            return false;
        }

        public override void OnSheetContentLayout(RectTransform sheetContent)
        {
            base.OnSheetContentLayout(sheetContent);
        }

        public override UnityEngine.GameObject GetFrontPage()
        {
            GameObject cover = ObjectPool.GetObject<GameObject>(Prefabs.UI_FARMERS_DIARY_FRONT);
            cover.transform.Find("Title/Text").GetComponent<Text>().text = Utils.GetLocalized("Panel.FarmersDiary.Name");
            return cover;
        }

        public override UnityEngine.GameObject GetBackPage()
        {
            // The back cover reuses the front-cover prefab, and `PrepareBackPage` then turns it
            // into a back cover.
            return GetFrontPage();
        }

        public override void PrepareFrontPage(RectTransform page)
        {
            page.Find("Title").gameObject.SetActive(true);
            page.Find("Photo").gameObject.SetActive(true);
            page.localScale = Vector3.one;
        }

        public override void PrepareBackPage(RectTransform page)
        {
            // A scale of -1 on x mirrors the reused cover so it reads as the back. Title and photo
            // are hidden, and `PrepareFrontPage` restores both plus normal scale when the object
            // serves as a front again.
            page.localScale = new Vector3(-1, 1, 1);
            page.Find("Title").gameObject.SetActive(false);
            page.Find("Photo").gameObject.SetActive(false);
        }

        protected override ListItem CreateView(int pageNumber)
        {
            // Page number indexes `PAGES` directly, so it must stay below `GetCount()`.
            return ObjectPool.GetObject<GameObject>(PAGES[pageNumber]).GetComponent<ListItem>();
        }

        protected override void PrepareView(int pageNumber, ListItem cachedView)
        {
            _cachedView = cachedView;

            // Dispatch by page number: 0–3 are fixed pages, and 4 and up become atlas page
            // `pageNumber - 4` (page 6 shows atlas page 2).
            if (pageNumber == 0)
            {
                DisplayPlayerPage(cachedView);
            }
            else if (pageNumber == 1)
            {
                DisplayStatsPage(cachedView);
            }
            else if (pageNumber == 2)
            {
                DisplayTodayPage(cachedView);
            }
            else if (pageNumber == 3)
            {
                DisplayDuties(cachedView);
            }
            else if (pageNumber >= 4)
            {
                DisplayAtlas(pageNumber - 4, cachedView);
            }
        }

        private void DisplayPlayerPage(ListItem cachedView)
        {
            InputField farmNameField = cachedView.GetCachedComponent<InputField>("Name");
            farmNameField.text = GameController.farmName;
            // Names are capped at 21 characters.
            farmNameField.characterLimit = 21;
            // The field may be prepared more than once, so old listeners are cleared before adding
            // the rename handler to avoid renaming several times per edit.
            farmNameField.onEndEdit.RemoveAllListeners();
            farmNameField.onEndEdit.AddListener(_panel.OnFarmNameEditEnd);
            cachedView.GetCachedComponent<Text>("Name/Placeholder").text = Utils.GetLocalized("Panel.Gate.EnterText");

            PlayerManager playerManager = GameController.playerManager;
            playerManager.DisplayPicture(cachedView.GetCachedComponent<Image>("Avatar/Image"));
            // After an avatar change the picture is redrawn into the same image, because the page
            // isn't rebuilt.
            Utils.SetListener(cachedView.GetCachedComponent<Button>("Avatar").onClick, () =>
            {
                playerManager.ChangeAvatar();
                playerManager.DisplayPicture(cachedView.GetCachedComponent<Image>("Avatar/Image"));
            });

            // Logs the current avatar index each time this page is prepared.
            MyGameAnalytics.LogDesign("AVATAR", playerManager.player.avatarIndex.ToString());
        }

        private void DisplayStatsPage(ListItem cachedView)
        {
            cachedView.GetCachedComponent<Text>("AchievementsLabel").text = Utils.FormatHeaderText("Panel.Achievement.Title");
            ProgressBar achievementsProgress = cachedView.GetCachedComponent<ProgressBar>("AchievementsProgress");
            // Each bar shows "progress/max" text, and its max is set before its progress.
            achievementsProgress.SetFormatter(new ProgressBar.SlashFormatter(achievementsProgress));
            achievementsProgress.maxValue = Achievements.GetAchievementsCount();
            achievementsProgress.SetProgress(Achievements.GetProgress());

            cachedView.GetCachedComponent<Text>("CardsLabel").text = Utils.FormatHeaderText("Panel.Collectibles.Title");
            // Each collectible category gets its own bar showing unlocked count over total count.
            RefreshUnlockedCount(Storage.GetProducts<BuildingCollectible>(), cachedView.GetCachedComponent<ProgressBar>("BuildingsProgress"));
            RefreshUnlockedCount(Storage.GetProducts<Hat>(), cachedView.GetCachedComponent<ProgressBar>("HatsProgress"));
            RefreshUnlockedCount(Storage.GetProducts<Glasses>(), cachedView.GetCachedComponent<ProgressBar>("GlassesProgress"));
            RefreshUnlockedCount(Storage.GetProducts<Toy>(), cachedView.GetCachedComponent<ProgressBar>("ToysProgress"));
        }

        private void DisplayTodayPage(ListItem cachedView)
        {
            WeatherController.WeatherForecast weather = GameController.weatherController.currentForecast;
            DutyController dc = GameController.dutyController;

            cachedView.GetCachedComponent<Text>("DayLabel").text = string.Format("· {0} ·", Utils.GetLocalized("Panel.FarmersDiary.Day", dc.gameDayNumber).ToUpper());

            bool dutiesActive = dc.AreDutiesActive();
            ProgressBar daylight = cachedView.GetCachedComponent<ProgressBar>("ProgressBar");
            // The formatter lambda captures `dutiesActive` at prepare time. It shows time left
            // until daylight ends, or a "day finished" text once duties are over, in which case
            // the bar is pinned full at 1.
            daylight.SetFormatter(new ProgressBar.ExternalFormatter(p => dutiesActive ? Utils.FormatCompact(dc.GetTimeToDaylightEnd()) : Utils.GetLocalized("Panel.FarmersDiary.DayFinished")));
            daylight.SetProgress(dutiesActive ? dc.GetDaytimeProgress() : 1f);
            // The threshold callback converts current daytime progress to a truncated whole
            // percent, so 0.456 becomes 45.
            daylight.PaintTresholds(Prefabs.UI_FARMERS_DIARY_DAYTIME_TRESHOLD, 1, (t, index) => { int percent = (int) (dc.GetDaytimeProgress() * 100); return percent; });

            // The rush button appears only while daytime can be extended. Its price and
            // `ExtendDaylight` handler are reassigned on each prepare.
            if (dc.CanExtendDaytime())
            {
                cachedView.GetCachedComponent<RushButton>("RushButton").gameObject.SetActive(true);
                cachedView.GetCachedComponent<RushButton>("RushButton").onRush = price => ExtendDaylight(price);
                cachedView.GetCachedComponent<RushButton>("RushButton").rushPriceAmount = dc.GetDaytimeExtendPrice();
            }
            else
            {
                cachedView.GetCachedComponent<RushButton>("RushButton").gameObject.SetActive(false);
            }

            cachedView.GetCachedComponent<Text>("WeatherLabel").text = Utils.FormatHeaderText("Panel.FarmersDiary.WeatherLabel");
            UIController.DisplaySprite("Sprites/Weather/Weather" + weather.weatherType, cachedView.GetCachedComponent<Image>("WeatherImage"));
            cachedView.GetCachedComponent<Text>("WeatherType").text = Utils.GetLocalized("Panel.FarmersDiary.Weather" + weather.weatherType);
            cachedView.GetCachedComponent<Text>("WeatherTemperature").text = weather.temperatureDisplay;
            cachedView.GetCachedComponent<Text>("WeatherBonusLabel").text = Utils.GetLocalized("Panel.FarmersDiary.Bonus");
            {
                // The bonus text key is built from the weather type, and the controller's percent
                // bonus is passed as its format argument.
                string key = string.Format("Panel.FarmersDiary.Weather{0}.Bonus", weather.weatherType);
                cachedView.GetCachedComponent<Text>("WeatherBonusDescription").text = Utils.GetLocalized(key, GameController.weatherController.percentBonus);
            }
        }

        private void DisplayDuties(ListItem cachedView)
        {
            DutyController dc = GameController.dutyController;
            int completedDuties = dc.GetCompletedCount();
            List<Duty> todaysDuties = dc.todaysDuties;

            cachedView.GetCachedComponent<Text>("TodaysDutiesLabel").text = Utils.FormatHeaderText("Panel.FarmersDiary.TodaysDuties");
            cachedView.GetCachedComponent<Text>("RewardLabel").text = Utils.FormatHeaderText("UI.Rewards");

            // Daylight ended?
            bool dutiesState = dc.AreDutiesActive();

            // Hide dutiesState structure if ended
            cachedView.GetCachedComponent<Transform>("Duties").gameObject.SetActive(dutiesState);
            // "Duties" and "Summary" are mutually exclusive: the task list shows while duties are
            // active, and the completed-count summary with rating shows after.
            cachedView.GetCachedComponent<Transform>("Summary").gameObject.SetActive(!dutiesState);

            if (dutiesState)
            {
                // Basic / Additional
                cachedView.GetCachedComponent<Text>("Duties/BasicTasksLabel").text = Utils.FormatHeaderText("Panel.FarmersDiary.BasicTasks");
                cachedView.GetCachedComponent<Text>("Duties/AdditionalTasksLabel").text = Utils.FormatHeaderText("Panel.FarmersDiary.AdditionalTasks");
                // The first three tasks are always shown. The additional-tasks label and Task3
                // appear with four or more duties, and Task4 with five or more.
                cachedView.GetCachedComponent<Text>("Duties/AdditionalTasksLabel").gameObject.SetActive(todaysDuties.Count > 3);
                cachedView.GetCachedComponent<Transform>("Duties/Task3").gameObject.SetActive(todaysDuties.Count > 3);
                cachedView.GetCachedComponent<Transform>("Duties/Task4").gameObject.SetActive(todaysDuties.Count > 4);

                cachedView.GetCachedComponent<Text>("RewardLabel").text = Utils.FormatHeaderText("UI.Rewards");

                for (int i = 0; i < todaysDuties.Count; i++)
                {
                    FillTaskData(cachedView, i);
                }
            }
            else
            {
                // The summary bar shows completed duties over today's total, for example 3/5.
                ProgressBar dp = cachedView.GetCachedComponent<ProgressBar>("Summary/TasksProgress");
                dp.SetFormatter(new ProgressBar.SlashFormatter(dp));
                dp.maxValue = todaysDuties.Count;
                dp.SetProgress(completedDuties);

                cachedView.GetCachedComponent<Text>("Summary/RatingStamp/RatingLabel").text = Utils.GetLocalized("Panel.FarmersDiary.Rating").ToUpper();
                cachedView.GetCachedComponent<Text>("Summary/RatingStamp/DailyRating").text = GameController.dutyController.rating;
            }

            // Reward items are filled in both states, so rewards stay claimable after daylight
            // ends.
            for (int i = 0; i < GameController.dutyController.rewards.Count; i++)
            {
                FillRewardData(cachedView, i, completedDuties);
            }
        }

        private void DisplayAtlas(int page, ListItem cachedView)
        {
            cachedView.GetCachedComponent<Text>("FarmersAtlasLabel").text = Utils.FormatHeaderText("Panel.FarmersDiary.FarmersAtlas");

            // The `page` argument indexes the atlas pages, which go from 0 to 3 for adapter pages
            // 4 to 7.
            FarmerAtlas.Page atlasPage = GameController.farmerAtlas.pages[page];
            ProgressBar progressBar = cachedView.GetCachedComponent<ProgressBar>("OverallProgress");
            progressBar.SetFormatter(new ProgressBar.SlashFormatter(progressBar));
            progressBar.maxValue = atlasPage.items.Count;
            progressBar.SetProgress(atlasPage.collected);

            cachedView.GetCachedComponent<Text>("ItemsLabel").text = Utils.FormatHeaderText(atlasPage.labelKey);

            // Slots under the scroll content are fetched by index, and `RemoveUnused` afterwards
            // clears any left over from a longer item list.
            PrefabInstanceCreator atlasItems =
                new PrefabInstanceCreator(cachedView.GetCachedComponent<Transform>("ScrollView/Viewport/Content"), Prefabs.UI_FARMERS_DIARY_ATLAS_ITEM, true);
            List<FarmerAtlas.Item> items = atlasPage.items;
            for (int i = 0; i < items.Count; i++)
            {
                // A per-iteration local, so the setup callback sees this item even if it runs
                // later.
                FarmerAtlas.Item atlasItem = items[i];
                atlasItems.GetInstance(i, (t) =>
                {
                    UIController.DisplaySprite(atlasItem.type, t.GetComponentInChildren<Image>());
                    if (atlasItem.IsUnlocked())
                    {
                        t.GetComponentInChildren<Image>().color = Colors.NORMAL;
                        t.GetComponentInChildren<Shadow>().enabled = true;
                    }
                    else
                    {
                        // Locked items are tinted and lose shadow and outline. The unlocked branch
                        // turns the shadow back on.
                        t.GetComponentInChildren<Image>().color = Colors.LOCKED;
                        t.GetComponentInChildren<Shadow>().enabled = false;
                        t.GetComponentInChildren<Outline>().enabled = false;
                    }
                });
            }
            atlasItems.RemoveUnused();
        }

        private void RefreshUnlockedCount<T>(List<T> list, ProgressBar progressBar) where T : CollectibleProduct
        {
            // Counts unlocked products. An empty list gives a 0/0 bar.
            int unlocked = list.Where(cp => cp.IsUnlocked()).Count();
            progressBar.SetFormatter(new ProgressBar.SlashFormatter(progressBar));
            progressBar.maxValue = list.Count;
            progressBar.SetProgress(unlocked);
        }

        public override bool CanReuseView(ListItem view, int position)
        {
            // Returns false for every view and position.
            return false;
        }

        private void ExtendDaylight(ProductCount price)
        {
            // Daytime is extended before the spend is logged, and then the whole panel is
            // refreshed so the bar and rush button show the new state.
            GameController.dutyController.ExtendDaytime();
            MyGameAnalytics.LogResourceSpend(price, MyGameAnalytics.RESOURCE_FLOW_WAY.DaylightExtend, price.count.ToString());

            _panel.Refresh();
        }

        private void ClaimDutyReward(int index)
        {
            // Only the player's own farm can claim rewards. Otherwise a toast is shown and nothing
            // changes.
            if (!GameController.playerManager.IsCurrentPlayerMe())
            {
                UIController.ShowToastMessage(Utils.GetLocalized("UI.GoBackToFarm"));
                return;
            }
            DutyController dc = GameController.dutyController;
            // Nothing happens if collection fails. On success the event fires first, then the
            // panel either closes or refreshes.
            if (dc.CollectReward(index))
            {
                _panel.onRewardColletced(GameController.dutyController.rewards[index]);
                // Claiming the reward whose index equals the last duty index closes the panel:
                // with five duties, claiming reward 4 dismisses, and claiming reward 2 refreshes.
                if (index == dc.todaysDuties.Count - 1)
                {
                    _panel.Dismiss();
                }
                else
                {
                    _panel.Refresh();
                }
            }
        }

        private void FillTaskData(ListItem cachedView, int index)
        {
            Duty duty = GameController.dutyController.todaysDuties[index];
            // Widgets are looked up as "Duties/Task{index}", so each duty index needs a matching
            // task node in the page layout.
            string key = "Duties/Task" + index;
            // The frame and checkmark are opposites: an unchecked frame while the duty is pending,
            // a checkmark once it is completed.
            cachedView.GetCachedComponent<Image>(key + "/Frame").gameObject.SetActive(!duty.IsCompleted());
            cachedView.GetCachedComponent<Image>(key + "/Checkmark").gameObject.SetActive(duty.IsCompleted());
            cachedView.GetCachedComponent<Text>(key + "/Text").text = duty.GetDescription();

            ProgressBar dutyProgress = cachedView.GetCachedComponent<ProgressBar>(key + "/Progress");
            dutyProgress.SetFormatter(new ProgressBar.SlashFormatter(dutyProgress));
            dutyProgress.maxValue = duty.GetTarget();
            dutyProgress.SetProgress(duty.GetProgress());
        }

        private void FillRewardData(ListItem cachedView, int index, int completedDuties)
        {
            Reward reward = GameController.dutyController.rewards[index];
            string key = "DailyRewardItem" + index;
            // Reward i counts as completed once more than i duties are done. With 2 completed
            // duties, rewards 0 and 1 are completed and reward 2 is not.
            bool completed = index < completedDuties;
            // True for a completed reward that is still active, which drives the animation and
            // glow below. An inactive reward counts as `invalid` and gets a checkmark with its
            // count hidden.
            bool claimed = completed && reward.active;
            bool invalid = !reward.active;

            var treasureBtnAnimator = cachedView.GetCachedComponent<ButtonTransitionAnimator>(key);
            // The button is enabled for every completed reward, whether or not it is still active.
            treasureBtnAnimator.button.interactable = completed;

            var avatar = cachedView.GetCachedComponent<Image>(key + "/Avatar");
            Animation itemAnimation = avatar.GetComponent<Animation>();
            if (itemAnimation != null)
            {
                if (claimed)
                {
                    itemAnimation.Play();
                }
                else
                {
                    // When not animating, the clip is sampled at time 0 before stopping, so the
                    // avatar returns to its starting pose instead of freezing mid-animation.
                    itemAnimation.clip.SampleAnimation(avatar.gameObject, 0);
                    itemAnimation.Stop();
                }
            }

            // Only the first item of a reward is displayed.
            Type type = reward.items[0].type;
            GameObject bubbleGlow = cachedView.GetCachedComponent<Transform>(key + "/Glow").gameObject;
            if (typeof(TreasureChestProduct).IsAssignableFrom(type))
            {
                // Chest rewards show a chest image built from the chest type under the avatar,
                // with the plain avatar image hidden. The chest copies the button's disabled
                // colour and never shows the bubble glow.
                type = (reward.items[0].product as TreasureChestProduct).GetChestType();

                avatar.enabled = false;
                var chestImage = TreasureChest.SetImage(type, avatar.transform);
                chestImage.disabledColor = treasureBtnAnimator.button.colors.disabledColor;
                chestImage.animating = claimed;
                chestImage.interactable = completed;
                bubbleGlow.SetActive(false);
            }
            else
            {
                bubbleGlow.SetActive(claimed);
                UIController.DisplaySprite(type, avatar);
            }

            Text count = cachedView.GetCachedComponent<Text>(key + "/Count");
            count.text = reward.items[0].count.ToString();
            count.gameObject.SetActive(!invalid);

            cachedView.GetCachedComponent<Image>(key + "/Checkmark").gameObject.SetActive(invalid);
            // The listener is replaced on each fill and captures this reward index.
            Utils.SetListener(cachedView.GetCachedComponent<Button>(key).onClick, () => ClaimDutyReward(index));
        }
    }
}
