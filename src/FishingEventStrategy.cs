/// <summary>
/// Scores each catch of a listed species by its mass, scaled to an integer at SCORE_PRECISION
/// decimals. Rewards are shown through a notification on the fishing events board. Indicator setup
/// and score animation do nothing.
/// </summary>
public class FishingEventStrategy : GlobalEventStrategy
{
    protected override void SetupIndicator(bool active)
    {
    }
	
    protected override void HandleEvent(GameEvent ev)
    {
        if (_currentCompetition.CanUpdateScore(ev))
        {
            Fish fish = ev.GetObject<Fish>();
            ReportScore(Utils.FloatToInt(fish.mass, FishingEvent.SCORE_PRECISION), ev);
        }
    }

    protected override void IndicateReward(System.Type rewardType)
    {
        GameController.fishingEventsBoard.ShowNotification();
    }

    protected override void AnimateScore(int score)
    {
    }
}
