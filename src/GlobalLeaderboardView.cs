/*
 * Specializes the native leaderboard for total experience: the id comes from PlayerManager, levels
 * are derived from the score, and each EXP_COLLECTED event pushes the current total experience as
 * the player's own score while the view exists.
 */
using UnityEngine;

public class GlobalLeaderboardView : GameCenterLeaderboardView
{
    protected override void Awake()
    {
        base.Awake();
        Events.Register(OnExpCollected, GameEvent.Type.EXP_COLLECTED);
    }

    private void OnDestroy()
    {
        // Pairs with the registration in Awake so a destroyed view receives no more events.
        Events.Unregister(OnExpCollected, GameEvent.Type.EXP_COLLECTED);
    }

    private void OnExpCollected(GameEvent ev)
    {
        OnMyScoreUpdated(GameController.farmLevelController.totalExperience);
    }

    protected override void ApplyObject(object obj)
    {
        base.ApplyObject(obj);
        transform.GetComponentInParent<Panel>().SetTitle(Utils.GetLocalized("Panel.Events.GlobalLeaderboard.Title"));
    }

    protected override string GetLeaderboardId()
    {
        return PlayerManager.GetGlobalLeaderboard();
    }

    protected override int GetLevelFromScore(long score)
    {
        // The int cast keeps only the low 32 bits of a score beyond int range.
        return GameController.farmLevelController.ExperienceToLevel((int)score);
    }
}
