/*
 * A quest visitor that reacts to a prioritized quest based on its first task's action. For pet
 * selection, it spawns the pets prefab at spawnPoint, shifts its model one unit right and listens
 * for PET_CHOSEN. When that event fires, it destroys the spawned object, restores the model's
 * position and stops listening. For a chest quest, it spawns a pet-patron treasure chest if none
 * is present and none has been collected.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class PetPatronVisitor : QuestVisitor
{
    private Quest _petSelectionQuest;

    protected override void ActivateEvent(FarmEvent ev)
    {
        base.ActivateEvent(ev);
        // The event is taken to be a Quest; any other FarmEvent gives null here.
        var quest = ev as Quest;
        var prioritized = quest.isPrioritized;
        if (prioritized)
        {
            if(hasPetSelectionQuest)
                OnPetQuestActivated(quest);
            else if(hasPetChestQuest)
                OnPetChestQuestActivated(quest);
        }
    }

    void OnPetQuestActivated(Quest quest){
        _petSelectionQuest = quest;

        // The prefab loads asynchronously, so both the spawn and the model shift happen later.
        ObjectPool.GetObjectAsync<GameObject>("Prefabs/Animals/PetsToSelect", go => {
            go.transform.SetParent(spawnPoint, false);
            visitorModel.transform.localPosition += Vector3.right;
        });

        Events.Register(OnPetChosen, GameEvent.Type.PET_CHOSEN);
    }

    void OnPetChestQuestActivated(Quest quest){
        if(!GameController.home.HasTreasureChest(typeof(PetPatronChest)) && !PetPatronChest.IsCollected())
            GameController.home.SpawnTreasureChest(typeof(PetPatronChest));
    }

    void OnPetChosen(GameEvent ev){
        // The first child of spawnPoint is taken to be the pets object spawned above.
        ObjectPool.Destroy(spawnPoint.GetChild(0).gameObject);
        visitorModel.transform.localPosition = _visitorPosition;
        Events.Unregister(OnPetChosen, GameEvent.Type.PET_CHOSEN);
    }

    bool hasPetSelectionQuest
    {
        // Both of these properties decide based only on the first task's action.
        get { return _farmEvent != null && quest.tasks[0].action == GameEvent.Type.PET_CHOSEN; }
    }

    bool hasPetChestQuest
    {
        get { return _farmEvent != null && quest.tasks[0].action == GameEvent.Type.TREASURE_CHEST_COLLECTED; }
    }

    public override bool OnClick(PointerEventData eventData)
    {
        var petSelectionQuestActivated = hasPetSelectionQuest;
        // Before the quest has been shown, a click opens the tutorial panel and is reported as
        // handled.
        if (petSelectionQuestActivated && !_farmEvent.shown)
        {
            UIController.instance.ShowTutorialInstructionPanel(quest, quest.tasks[0], null);
            return true;
        }
        return base.OnClick(eventData);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unregistering on destroy covers a visitor removed before any pet is chosen.
        Events.Unregister(OnPetChosen, GameEvent.Type.PET_CHOSEN);
    }
}
