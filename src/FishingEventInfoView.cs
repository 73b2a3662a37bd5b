/*
 * Info tab for the current fishing competition. It shows the player's total score and one table
 * row per listed species with best mass, colour, sprite and weight-level icon. Static labels are
 * localized once in Awake, and the values are refreshed each time an object is applied.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FishingEventInfoView : CompetitionInfoView
{
    private Transform _fishTable;
    private Text _currentScore;

    protected override void Awake()
    {
        base.Awake();
        _fishTable = transform.Find("Table");
        _currentScore = transform.Find("ActiveInfo/ScoreInfo/Score").GetComponent<Text>();

        transform.Find("ActiveInfo/ScoreInfo/Label").GetComponent<Text>().text = Utils.GetLocalized("UI.YourScore");
        transform.Find("ProgressBar/Label").GetComponent<Text>().text = Utils.GetLocalized("UI.PersonalGoals");
        transform.Find("Intro/Description/Text").GetComponent<Text>().text = Utils.GetLocalized("GlobalEvent.FISH_CAUGHT.Description");
    }

    protected override void ApplyObject(object obj)
    {
        base.ApplyObject(obj);
        FishingEvent fe = fishingEvent;
        _currentScore.text = fe.score.ToString();
        for (int i = 0; i < fe.fishTypeCount; i++)
        {
            DisplayFishScore(i);
        }
    }
    
    private void DisplayFishScore(int index)
    {
        FishingEvent fe = fishingEvent;
        Type fishType = fe.GetFishType(index);
        float mass = fe.GetFishMass(index);

        // Rows are children named "1", "2" and so on, so species index 0 is shown in child "1".
        Transform item = _fishTable.Find("" + (index + 1));
        item.GetComponent<Image>().color = FishingRegistry.GetColorForFish(fishType);
        Text weight = item.Find("Weight").GetComponent<Text>();
        weight.text = Utils.GetLocalizedWeight(mass).ToString("0.00");

        Selectable fish = item.Find("Fish").GetComponent<Selectable>();
        UIController.DisplaySprite(fishType, fish.targetGraphic as Image);

        // A locked species stays visible but is not clickable, and its weight-level icon is
        // hidden.
        bool unlocked = FishingRegistry.instance.IsFishUnlocked(fishType);
        fish.interactable = unlocked;
        Image weightIcon = item.Find("WeightIcon").GetComponent<Image>();
        // The level comes from species and mass, and the icon sprite is "FishWeight" plus the
        // level name.
        FishingRegistry.WeightLevel w = FishingRegistry.GetWeightLevel(fishType, mass);
        UIController.DisplaySprite("FishWeight" + w, weightIcon);
        weightIcon.enabled = unlocked;
    }

    /// <summary>
    /// Chests for this competition spawn at the fishing events board.
    /// </summary>
    protected override MapObject GetChestSpawnTarget()
    {
        return GameController.fishingEventsBoard;
    }

    public FishingEvent fishingEvent
    {
        get { return _currentCompetition as FishingEvent; }
    }
}
