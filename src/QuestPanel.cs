/*
 * Shows one daily quest and its reward in a panel. Awake caches the child views by path and wires
 * the skip, claim, info and intro buttons once; ApplyObject then fills those views from the given
 * Quest and the Person found by the quest's category name. Trading quests show one item with its
 * stock count against the target, while other quests get one row per task. The claim button sends
 * the player to the quest, sells or claims, depending on completion and on whether the quest can
 * be started. ApplyObject must run before either button handler, because both handlers read the
 * quest and person it stores.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class QuestPanel : Panel
{
    /// <summary>
    /// Set by ApplyObject and read later by the click handlers, so each click acts on the quest
    /// applied most recently.
    /// </summary>
    Quest quest;

    TextSpeechAnimator intro;
    Button questDescriptionButton;
    Transform sellPanel;
    Transform tasksPanel;
    Transform rewardsPanel;
    CheckableButton bonusRewardButton;
    CheckableButton personButton;
    CheckableButton saleTaskItemButton;
    Button cancelQuestButton;
    public Button _claimRewardButton;
    Text claimButtonText;
    Text farmVisitorName;
    ToggleBar hearts;

    Person person;

    protected override void Awake()
    {
        base.Awake();

        sellPanel = transform.Find("Wrapper/SellPanel");
        tasksPanel = transform.Find("Wrapper/TasksPanel");
        rewardsPanel = transform.Find("Wrapper/Rewards/Main");
        bonusRewardButton = transform.Find("Wrapper/Rewards/Extra").GetComponent<CheckableButton>();
        personButton = transform.Find("Wrapper/Intro/Person").GetComponent<CheckableButton>();
        saleTaskItemButton = transform.Find("Wrapper/SellPanel/Item").GetComponent<CheckableButton>();
        Button infoButton = transform.Find("Wrapper/InfoButton").GetComponent<Button>();
        intro = transform.Find("Wrapper/Intro").GetComponent<TextSpeechAnimator>();
        questDescriptionButton = intro.GetComponentInChildren<Button>();
        farmVisitorName = transform.Find("Wrapper/Intro/Person/VisitorName").GetComponent<Text>();
        hearts = transform.Find("Wrapper/Intro/Person/Hearts").GetComponent<ToggleBar>();
        cancelQuestButton = transform.Find("Wrapper/Buttons/DismissQuestButton").GetComponent<Button>();
        cancelQuestButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("UI.Skip");
        _claimRewardButton = transform.Find("Wrapper/Buttons/ClaimRewardButton").GetComponent<Button>();
        claimButtonText = _claimRewardButton.GetComponentInChildren<Text>();

        // These listeners are registered only once. The handlers read the fields when the button
        // is clicked, not when they are registered.
        Utils.SetListener(cancelQuestButton.onClick, CancelQuestAndClose);
        Utils.SetListener(_claimRewardButton.onClick, ClaimRewardAndClose);
        Utils.SetListener(questDescriptionButton.onClick, intro.Rush);
        Utils.SetListener(infoButton.onClick, () =>
        {
            UIController.instance.ShowRelationshipBonusHintPanel(this, false);
        });
    }

    protected override void ApplyObject(object obj)
    {
        SetTitle(Utils.GetLocalized("UI.Quest"));

        // obj must be a Quest, because the next line dereferences the result of the cast.
        quest = obj as Quest;
        person = GameController.instance.persons[quest.categoryName];

        farmVisitorName.text = person.visitorName;
        // The extra reward slot is shown only when the person's love has reached VISITOR_LOVE_MAX.
        bonusRewardButton.gameObject.SetActive(person.love >= Values.VISITOR_LOVE_MAX);
        bonusRewardButton.onTooltip = b => Tooltip.ShowWithCustomView(b.transform as RectTransform,
            Utils.GetLocalized("Panel.Relation.Title"), Prefabs.UI_RELATION_BONUS_TOOLTIP_VIEW,
            null, v => v.transform.Find("Text").GetComponent<Text>().text = Utils.GetLocalized("Panel.Relation.Description"));
        personButton.onTooltip = b => Tooltip.ShowWithCustomView(b.transform as RectTransform,
            Utils.GetLocalized("Panel.Relation.Title"), Prefabs.UI_RELATION_BONUS_TOOLTIP_VIEW,
            null, v => v.transform.Find("Text").GetComponent<Text>().text = Utils.GetLocalized("Panel.Relation.Person"));
        hearts.SetLevel(person.love);

        intro.sprites = new List<Sprite>();
        intro.sprites.Add(UIController.GetSprite(quest.categoryName + "0"));
        intro.sprites.Add(UIController.GetSprite(quest.categoryName + "1"));
        intro.image.sprite = intro.sprites[0];
        if (quest.shown)
            intro.text.text = quest.dynamicDescription;
        else
            intro.Animate(quest.dynamicDescription);
        bool isTradingQuest = quest.isTradingQuest;
        bool questCanBeStarted = GameController.dailyQuests.CanGoToQuest(quest);
        sellPanel.gameObject.SetActive(isTradingQuest);
        tasksPanel.gameObject.SetActive(!isTradingQuest);
        // Label choice: a quest that can be started and is not completed shows "Go". Otherwise a
        // trading quest shows "Sell" and any other quest shows "Claim". For example, a completed
        // trading quest shows "Sell".
        if (questCanBeStarted && !quest.IsCompleted())
            claimButtonText.text = Utils.GetLocalized("UI.Go");
        else if (isTradingQuest)
            claimButtonText.text = Utils.GetLocalized("UI.Sell");
        else
            claimButtonText.text = Utils.GetLocalized("UI.Claim");

        //tasks
        if (isTradingQuest)
        {
            Type targetType = quest.tasks[0].type;
            UIController.DisplaySprite(targetType, sellPanel.transform.Find("Item").GetComponent<Image>());
            sellPanel.transform.Find("Quantity").GetComponent<Text>().text = string.Format("{0}/{1}", Storage.GetCount(quest.tasks[0].type), quest.tasks[0].target);
            saleTaskItemButton.onTooltip = b => Tooltip.Show(b.transform as RectTransform, Product.GetName(targetType),
                Product.GetDescription(targetType), null);
        }
        else
        {
            // Task rows are the tasksPanel children, matched to tasks by index. The panel needs at
            // least DAILY_QUESTS_MAX children, and rows past the task count are hidden by the next
            // loop.
            for (int i = 0; i < quest.tasks.Count; i++)
            {
                Task task = quest.tasks[i];
                Transform taskView = tasksPanel.GetChild(i);
                taskView.gameObject.SetActive(true);
                taskView.Find("Text").GetComponent<Text>().text = task.shortDescription;
                taskView.Find("Checkmark").gameObject.SetActive(task.completed);
                taskView.Find("Progress").GetComponent<Text>().text = task.progressText;
            }
            for (int i = quest.tasks.Count; i < Quests.DAILY_QUESTS_MAX; i++)
            {
                tasksPanel.GetChild(i).gameObject.SetActive(false);
            }
        }

        var rewardViews = new PrefabInstanceCreator(rewardsPanel, "Prefabs/UI/DailyQuests/DailyQuestReward", true);
        List<ProductCount> rewards = quest.reward.items;
        // The loop runs over the larger of the existing view count and the reward count, but it
        // fills only indices below rewards.Count. With 3 old views and 2 rewards, it fills views 0
        // and 1, and RemoveUnused then deals with the third.
        int maxItemsVisible = Math.Max(rewardsPanel.childCount, rewards.Count);
        for (int i = 0; i < maxItemsVisible; i++)
        {
            if (i < rewards.Count)
            {
                ProductCount reward = rewards[i];
                rewardViews.GetInstance(i, t =>
                {
                    UIController.DisplaySprite(reward.type, t.GetComponentInChildren<Image>());
                    // The bonus is added to the base count for display. A count of 5 with a bonus
                    // of 2 shows "7" in the bonus colour.
                    int bonus = GameController.bonuses.GetBonusTypeCount(reward.type, typeof(Quest), quest);
                    SetRewardValue(t.GetComponentInChildren<Text>(), reward.count, bonus);
                });
            }
        }
        rewardViews.RemoveUnused();

        cancelQuestButton.gameObject.SetActive(!quest.isPrioritized);
        // Skip is disabled for prioritized quests and for completed quests that are not trading
        // quests.
        cancelQuestButton.interactable = (!quest.IsCompleted() || quest.isTradingQuest) && !quest.isPrioritized;
        _claimRewardButton.interactable = quest.IsCompleted() || questCanBeStarted;
        _claimRewardButton.GetComponent<ButtonTransitionAnimator>().SetPulseEnabled(_claimRewardButton.interactable);

        quest.shown = true;
    }

    void SetRewardValue(Text textView, int value, int bonus)
    {
        textView.text = (value + bonus).ToString();
        textView.color = bonus == 0 ? Colors.TEXT_DEFAULT_LIGHT : Colors.BONUS;
    }

    void ClaimRewardAndClose()
    {
        // For an incomplete quest, the click opens the quest instead of claiming it. Either way,
        // the panel is dismissed afterwards.
        if (!quest.IsCompleted())
        {
            GameController.dailyQuests.GoToQuest(quest);
        }
        else if (_claimRewardButton.interactable && quest.reward.active)
        {
            // The button is disabled before finalizing, so a second click that reaches this branch
            // fails the interactable check and cannot finalize twice.
            _claimRewardButton.interactable = false;
            GameController.dailyQuests.FinalizeQuest(quest);

            // The hearts are set to the love value that OnLove(1) is about to produce, so the bar
            // already shows the increment.
            hearts.SetLevel(person.love + 1);
            person.OnLove(1);
            // The hint panel is triggered only for the tutorial quest whose third of three tasks
            // is FARM_RENAMED. It is scheduled on UIController two seconds later.
            if (quest.isTutorial && quest.tasks.Count() == 3 && quest.tasks[2].action == GameEvent.Type.FARM_RENAMED)
            {
                UIController.instance.Invoke(() => UIController.instance.ShowRelationshipBonusHintPanel(null, true), 2f);
            }
        }

        Dismiss();
    }

    /// <summary>
    /// Moving the camera does not close this panel.
    /// </summary>
    protected override bool DismissOnCameraMove()
    {
        return false;
    }

    void CancelQuestAndClose()
    {
        // The panel closes only when CancelQuest returns true; otherwise it stays open. The
        // analytics label is the first task's action with "ITEM_SOLD" removed.
        if (GameController.dailyQuests.CancelQuest(quest))
        {
            hearts.SetLevel(person.love);
            MyGameAnalytics.LogDesign("QUEST_CANCELLED", quest.tasks[0].action.ToString().Replace("ITEM_SOLD", string.Empty));
            Dismiss();
        }
    }
}
