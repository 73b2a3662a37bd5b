using Xunit;

/// <summary>
/// Daily duties counted from the game events their templates listen to.
/// </summary>
public class DutyTests : GameWorld
{
    [Fact]
    public void FirstDutiesCompleteFromTheirEventsAndTheDayIsRatedA()
    {
        DutyController duties = GameControllerObject(DutyController.MIN_LEVEL).AddComponent<DutyController>();
        // As DutyController.OnGameLoaded does once the farm has reached the duty level.
        duties.RefreshDaylightStatus();
        Assert.True(duties.AreDutiesActive());
        Assert.Equal(5, duties.todaysDuties.Count);
        Duty petCare = duties.todaysDuties.Find(d => d.template is PetCareDuty);
        Duty experience = duties.todaysDuties.Find(d => d.template is ExperienceDuty);

        // Pet.cs fires PET_CARE with the pet; Experience.Collect fires EXP_COLLECTED with the amount.
        for (int i = 0; i < petCare.GetTarget() - 1; i++)
            Events.Trigger(GameEvent.Type.PET_CARE, null);
        Assert.False(petCare.IsCompleted());
        Events.Trigger(GameEvent.Type.PET_CARE, null);
        Assert.True(petCare.IsCompleted());
        Events.Trigger(GameEvent.Type.PET_CARE, null);
        Assert.Equal(petCare.GetTarget(), petCare.GetCounter());

        Events.Trigger(GameEvent.Type.EXP_COLLECTED, experience.GetTarget() - 1);
        Assert.False(experience.IsCompleted());
        Events.Trigger(GameEvent.Type.EXP_COLLECTED, 1);
        Assert.True(experience.IsCompleted());
        Assert.False(duties.DutiesCompletedOnDay(1));

        // Harvests, goods put in production and a finished building.
        foreach (Duty d in duties.todaysDuties)
            for (int i = d.GetCounter(); i < d.GetTarget(); i++)
                Events.Trigger(d.action, null);
        Assert.True(duties.DutiesCompleted());
        Assert.True(duties.DutiesCompletedOnDay(1));
        Assert.Equal("A", duties.rating);
    }
}
