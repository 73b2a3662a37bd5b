/*
 * Scrolling panel listing one row per achievement group, drawn from the group's current level.
 * Each refresh rewrites the unlocked-percentage header and scrolls to the first group with a
 * claimable reward. A row shows a progress bar toward the target until the reward is active. After
 * that it shows a claim button, which pays out through the group and rebuilds the list.
 */
using SmartLocalization;
using System.Collections;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class AchievementsInfoPanel : RecyclerListView {

    private Text _counter;

    protected override void Awake() {
        base.Awake();
        _counter = transform.Find("InfoPanel/Completed").GetComponent<Text>();
        Button playGamesButton = transform.Find("InfoPanel/AchievementsButton").GetComponent<Button>();
        // Opens the platform game service's own achievements screen.
        playGamesButton.onClick.SetListener(() => {
            NPBinding.GameServices.ShowAchievementsUI(null);
        });
        UIController.DisplaySprite("play_games", playGamesButton.GetComponent<Image>());
    }

    protected override IEnumerable GetList(object obj) {
        return Achievements.list;
    }

    protected override string GetRowPrefabName() {
        return Prefabs.UI_ACHIEVEMENT_ITEM;
    }

    protected override void ApplyObject(object obj) {
        base.ApplyObject(obj);
        // The localized format receives the percentage, unlocked count and total as its three
        // arguments.
        _counter.text = string.Format(Utils.GetLocalized("Panel.Collectibles.Unlocked"), Achievements.GetPercentUnlocked(), Achievements.GetUnlockedAchievementsCount(), Achievements.GetAchievementsCount());
        GetComponentInParent<Panel>().SetTitle(Utils.GetLocalized("Panel.Achievement.Title"));

        // After the final claim, current is the last level with its reward already deactivated, so
        // finished groups are not scrolled to.
        int firstCompletedIndex = Achievements.list.IndexOf(a => a.current.reward.active);
        if (firstCompletedIndex >= 0) {
            layout.ScrollToPosition(firstCompletedIndex, true);
        }
    }

    protected override void OnCreateRow(ListItem row, object forObject) {
        AchievementGroup group = forObject as AchievementGroup;
        Achievement achievement = group.current;
        ProgressBar pb = row.GetCachedComponent<ProgressBar>("ProgressBar");
        pb.SetFormatter(new ProgressBar.SlashFormatter(pb));
        Button claim = row.GetCachedComponent<Button>("ClaimRewardButton");
        row.GetCachedComponent<Text>("Title").text = string.Format("{0}, {1}", achievement.title, Utils.GetLocalized("UI.Level", group.currentLevel));
        row.GetCachedComponent<Text>("Description").text = achievement.description;
        row.GetCachedComponent<Text>("Gems/Quantity").text = achievement.reward.items[0].count.ToString();
        row.GetCachedComponent<Text>("Experience/Quantity").text = achievement.reward.items[1].count.ToString();
        // Level1 lights after the first claim, Level2 after the second; Level3 uses IsCompleted
        // because currentLevel stops at 3.
        row.GetCachedComponent<Toggle>("LevelPanel/Level1").isOn = group.currentLevel > 1;
        row.GetCachedComponent<Toggle>("LevelPanel/Level2").isOn = group.currentLevel > 2;
        row.GetCachedComponent<Toggle>("LevelPanel/Level3").isOn = group.IsCompleted();

        pb.gameObject.SetActive(!achievement.reward.active);
        claim.gameObject.SetActive(achievement.reward.active);
        claim.GetComponentInChildren<Text>().text = Utils.GetLocalized("Panel.Claim");
        if (achievement.reward.active) {
            // A fresh click event drops listeners left by earlier use of this recycled row before
            // the new one is attached.
            claim.onClick = new UnityEngine.UI.Button.ButtonClickedEvent();
            claim.onClick.SetListener(() => {
                CollectRewardAndRefresh(group);
            });
        }
        else {
            pb.maxValue = achievement.target;
            pb.SetProgress(achievement.counter);
        }
    }

    private void CollectRewardAndRefresh(AchievementGroup achievement) {
        achievement.ClaimReward();
        // Rebuilding shows the group's next level and refreshes the header counts.
        Recreate();
    }

    protected override void UpdateRow(ListItem item) {
        // Recycled rows are redrawn from the group stored in their tag.
        OnCreateRow(item, item.tagObject);
    }

    protected override bool UpdateSelf() {
        return false;
    }
}
