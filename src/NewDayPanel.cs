/*
 * Shows a new-day screen: the day number as title, the current weather and its bonus, today's and
 * yesterday's calendar cards in the current language, and a row of daily-reward chests. The
 * previous card's animator is frozen when the panel is applied. Once the game has loaded, the
 * daily reward is spawned and the animator is started after a delay of 3. Dismissing the panel
 * cancels both pending calls so neither fires after close.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class NewDayPanel : WorldSpacePanel
{
    private CultureInfo _cultureInfo;
    private Transform _previousCalendarCard;
    private Animator _cardAnimator;
    private Transform _todayCalendarCard;

    private Transform _rewardsContainer;

    protected override void Awake ()
    {
        base.Awake();

        _todayCalendarCard = transform.Find("Wrapper/CalendarCard");
        _previousCalendarCard  = transform.Find("Wrapper/PreviousCalendarCard");
        _cardAnimator = _previousCalendarCard.GetComponent<Animator>();
        // A speed of 0 holds the previous card's animation until `AnimateDelayed` releases it.
        _cardAnimator.speed = 0;

        _rewardsContainer = transform.Find("Wrapper/Rewards");
    }

    protected override void ApplyObject(object obj)
    {
        // The culture must be set before the calendar cards are filled, because they take month
        // and day names from it.
        _cultureInfo = new CultureInfo(Utils.GetCultureInfoCodeFromLanguageCode (GameController.settings.languageCode));

        int currentDay = GameController.dutyController.gameDayNumber;
        SetTitle(Utils.GetLocalized("Panel.FarmersDiary.Day", currentDay).ToUpper());

        WeatherController.WeatherForecast weather = GameController.weatherController.currentForecast;
        UIController.DisplaySprite("Sprites/Weather/Weather" + weather.weatherType, transform.Find("Wrapper/WeatherImage").GetComponent<Image>());
        transform.Find("Wrapper/WeatherType").GetComponent<Text>().text = Utils.GetLocalized("Panel.FarmersDiary.Weather" + weather.weatherType);
        transform.Find("Wrapper/WeatherTemperature").GetComponent<Text>().text = weather.temperatureDisplay;
        {
            string key = string.Format("Panel.FarmersDiary.Weather{0}.Bonus", weather.weatherType);
            transform.Find("Wrapper/WeatherBonus").GetComponent<Text>().text = Utils.GetLocalized(key, GameController.weatherController.percentBonus);
        }

        DateTime today = Utils.CurrentTime();
        FillInCalendarCard(_todayCalendarCard, today);
        FillInCalendarCard(_previousCalendarCard, today.AddDays(-1));

        // Frozen again on every apply, so reshowing the panel restarts the delay.
        _cardAnimator.speed = 0;
        RunWhenGameLoaded(OnGameLoaded);

        FillRewardInfo(_rewardsContainer, currentDay);
    }

    private void FillRewardInfo(Transform container, int currentDay)
    {
        DutyController dc = GameController.dutyController;
        DailyRewards dr = GameController.dailyRewards;
        int currentIndex = dr.currentRewardIndex;

        // Expects children named "Chest0" upward, one per child.
        for (int i = 0; i < container.childCount; i++)
        {
            ListItem chest = container.Find("Chest" + i).GetComponent<ListItem>();
            bool current = currentIndex == i;
            // Chests before the current index get a check. The fail mark is always hidden here.
            bool completed = i < currentIndex;
            bool failed = false;
            chest.GetCachedComponent<Image>("Check").gameObject.SetActive(completed);
            chest.GetCachedComponent<Image>("Fail").gameObject.SetActive(failed);

            chest.GetComponent<TreasureChestImage>().animating = current;

            // The current chest is enlarged to 1.3× and moved to last sibling so it draws over its
            // neighbours.
            chest.transform.localScale = !current ? Vector3.one : Vector3.one * 1.3f;

            if (current)
            {
                chest.transform.SetAsLastSibling();
            }

            // Each chest is labelled relative to today: with day 10 and current index 2, chest 0
            // reads day 8 and chest 4 reads day 12.
            chest.GetCachedComponent<Text>("Day").text = Utils.GetLocalized("Panel.FarmersDiary.Day", currentDay + i - currentIndex);
        }
    }

    protected override void OnDismiss()
    {
        base.OnDismiss();

        // Both pending calls are cancelled so a closed panel neither spawns the reward nor starts
        // the card animation.
        CancelInvoke(OnGameLoaded);
        CancelInvoke(AnimateDelayed);
    }

    private void OnGameLoaded()
    {
        Invoke(AnimateDelayed, 3);

        GameController.dailyRewards.SpawnReward();
    }

    private void AnimateDelayed()
    {
        _cardAnimator.speed = 1;
    }

    private void FillInCalendarCard(Transform calendarCard, DateTime date)
    {
        // Year and weekday are wrapped in middle dots. Weekday and month names come from the
        // panel's culture.
        calendarCard.Find("Year").GetComponent<Text>().text = string.Format("· {0} ·", date.Year);
        calendarCard.Find("DayNumber").GetComponent<Text>().text = date.Day.ToString();
        calendarCard.Find("MonthName").GetComponent<Text>().text = _cultureInfo.DateTimeFormat.GetMonthName(date.Month);
        calendarCard.Find("DayName").GetComponent<Text>().text = string.Format("· {0} ·", _cultureInfo.DateTimeFormat.GetDayName(date.DayOfWeek));
    }
    
    public override bool IsInterruptingPanel()
    {
        return true;
    }
    
    public override bool IsPriorityPanel()
    {
        return true;
    }
}
