/// <summary>
/// Events board that unlocks together with the boat. It uses the boat's minimum farm level, counts
/// as unlocked once the boat is repaired, and checks again on building repairs. A click while
/// locked shows a toast with either the level requirement or a hint to repair the boat.
/// </summary>
public class FishingEventsBoard : EventsBoard
{
    public override int GetFarmMinLevel()
    {
        return GameController.boat.GetFarmMinLevel();
    }

    public override bool IsUnlocked()
    {
        return GameController.boat.IsRepaired();
    }

    protected override GameEvent.Type[] GetUnlockCheckEvents()
    {
        return new [] { GameEvent.Type.REPAIR_BUILDING };
    }

    protected override void OnClickWhenLocked()
    {
        if (GameController.farmLevel < GetFarmMinLevel())
        {
            UIController.ShowToastMessage(Utils.GetLocalized("UI.BuildingUnlocksAtLevel", Utils.GetLocalized("Building.FishingEventsBoard"), GetFarmMinLevel()));
        }
        else
        {
            UIController.ShowToastMessage(Utils.GetLocalized("UI.RepairBoatFirst"));
        }
    }
}
