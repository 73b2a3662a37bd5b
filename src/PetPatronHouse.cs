/*
 * A pet patron's house that sells pet supplies through PetShopPanel and spawns rabbits around
 * itself. A quest action for an ITEM_SOLD_TO_PETPATRON task on a Food product spawns rabbits at
 * the house's spawn points, up to MAX_RABBITS in total. Clicking opens the shop once the player
 * owns a pet or a started, prioritized PetPatron quest exists; otherwise the base owner toast is
 * shown.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class PetPatronHouse : CityBuilding
{
    [SerializeField]
    private Transform _spawnPoints;

    /// <summary>
    /// Rabbits spawned for this house; this list is passed to SpawnAndAdd, and its count limits
    /// later spawns.
    /// </summary>
    private List<Rabbit> _rabbits;

    private readonly int MAX_RABBITS = 6;

    protected override void Awake() 
    {
        base.Awake();

        _rabbits = new List<Rabbit>();

        // If the spawn point root isn't set in the inspector, a fixed child path is used instead.
        if (_spawnPoints == null) {
            _spawnPoints = transform.Find("housePetPatroneA/SpawnPoints");
        }
    }

    public override void DoQuestAction(GameEvent ev)
    {
        base.DoQuestAction(ev);

        Quest quest = ev.GetObject<Quest>();

        if (quest.tasks[0].action == GameEvent.Type.ITEM_SOLD_TO_PETPATRON && typeof(Food).IsAssignableFrom(quest.tasks[0].type)) {
            // A random count from 2 to 5 is cut down to the room left under the cap; for example,
            // with 4 rabbits already present at most 2 more spawn.
            int rabbitsNumber = Mathf.Min(MAX_RABBITS - _rabbits.Count, Random.Range(2, MAX_RABBITS));

            for (int i = 0; i < rabbitsNumber; i++) {
                // Rabbit i uses spawn point child i, so the spawn root needs at least as many
                // children as rabbits spawned; each rabbit starts moving once it is created.
                WildLifeController.instance.SpawnAndAdd<Rabbit>(Prefabs.GetAnimalName("Rabbit"), _spawnPoints.GetChild(i).transform, _rabbits, (GameObject obj) => {
                    obj.GetComponent<Rabbit>().movement.StartMoving();
                });
            }
        }
    }

    public override bool OnClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (GameController.pets.Count > 0 || GameController.dailyQuests.quests.Any(quest => quest.isPrioritized && quest.categoryName.Equals("PetPatron") && quest.started)) {
            
            UIController.instance.CreatePanel<PetShopPanel>("Prefabs/UI/ProductShop/PetShopPanel", p => {
                p.Show(this);
                CameraController.instance.FocusOnTarget(transform.position, p.GetScreenFreeSpace(), 1);
            });
            
            return true;
        }

        return base.OnClick(eventData);
    }

    /// <summary>
    /// Every call builds a new list of fresh pet products, which PetShopPanel shows by default.
    /// </summary>
    public List<Product> GetProductsForSale()
    {
        List<Product> sale = new List<Product>();

        sale.Add(new PetCrisps());
        sale.Add(new HealthSirup());
        sale.Add(new EnergyDrink());
        sale.Add(new PetFeedCan());
        sale.Add(new HealthPill());
        sale.Add(new EnergyDrinkBig());
        
	    return sale;
    }

}
