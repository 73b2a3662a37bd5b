/*
 * A farmer's house that starts crops on the city fields under its Fields child when its quest
 * action fires. It reads the first task's product type. Only for an ITEM_SOLD_TO_FARMER task on an
 * EssentialProduct does it start that product's recipe. It uses as many free fields as the quest's
 * total target allows.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class FarmerHouse : CityBuilding
{
    private CityField[] _fields;

    protected override void Awake()
    {
        base.Awake();

        _fields = transform.Find("Fields").GetComponentsInChildren<CityField>();
    }

    public override void DoQuestAction(GameEvent ev)
    {
        base.DoQuestAction(ev);

        Quest quest = ev.GetObject<Quest>();
        System.Type productType = quest.tasks[0].type;
        // The count is capped by the number of fields; for example, a target of 5 with 3 fields
        // uses 3.
        int fieldsCount = Mathf.Min(quest.totalTarget, _fields.Length);
        List<CityField> freeFields = _fields.Where(f => !f.productionController.IsInProduction()).ToList();

        // Don't wait for recipe to be completed. Reset all fields if needed in advance.
        if (fieldsCount > freeFields.Count) {
            _fields.ForEach(f => {
                f.productionController.Reset();
                f.ApplyStage(null);
            });
            // This is recomputed after the reset so the loop below takes fields that are no longer
            // in production.
            freeFields = _fields.Where(f => !f.productionController.IsInProduction()).ToList();
        }

        if (quest.tasks[0].action == GameEvent.Type.ITEM_SOLD_TO_FARMER && typeof(EssentialProduct).IsAssignableFrom(productType)) {
            // Fields are filled in array order, starting with the first free one.
            for (int i = 0; i < fieldsCount; i++) {
                CityField field = freeFields[i];
                field.productionController.StartProduction(RecipesManager.GetRecipe(productType));
            }
        }
    }
}
