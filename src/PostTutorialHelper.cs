/*
 * While the farm level is 4 to 6 inclusive, this periodically nudges the player by showing cloud
 * icons over fields, animals, the orders board and production buildings that need attention. The
 * repeating cycle starts after the game loads, for the local player only, or when the farm level
 * changes into range. It is cancelled when the level passes 6 or when state resets. Each check is
 * skipped while its own info panel is open.
 */
using UnityEngine;
using System.Linq;


public class PostTutorialHelper : LazyMonoBehaviour
{
    private const int MIN_LEVEL = 4;
    private const int MAX_LEVEL = 6;

    /// <summary>
    /// True only for farm levels 4 through 6, so level 3 or 7 gives false.
    /// </summary>
    public bool canHelp
    {
        get
        {
            int level = GameController.farmLevel;
            return level >= MIN_LEVEL && level <= MAX_LEVEL;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Registered here and unregistered in OnDestroy as a pair, so the handler does not outlive
        // the component.
        Events.Register(OnNewFarmLevel, GameEvent.Type.FARM_LEVEL);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Events.Unregister(OnNewFarmLevel, GameEvent.Type.FARM_LEVEL);
    }

    protected override void OnGamePostLoad()
    {
        base.OnGamePostLoad();
        // The first cycle runs after 5, then it repeats every 10.
        if(canHelp && GameController.playerManager.IsCurrentPlayerMe())
            InvokeRepeating(Cycle, 5f, 10f);
    }
    
    private void OnNewFarmLevel(GameEvent ev)
    {
        if(canHelp)
        {
            InvokeRepeating(Cycle, 5f, 10f);
        }else
        if(GameController.farmLevel > MAX_LEVEL)
        {
            CancelInvoke(Cycle);
        }
    }

    protected override void OnResetState()
    {
        base.OnResetState();
        // OnGamePostLoad or a later level event may start the cycle again.
        CancelInvoke(Cycle);
    }
    
    /// <summary>
    /// The four checks are independent, so one cycle can show up to four cloud messages.
    /// </summary>
    void Cycle()
    {
        CycleFields();
        CycleAnimals();
        CycleOrdersBoard();
        CycleProductionBuildings();
    }
    
    void CycleFields()
    {
        if(Panel.IsShowing<FieldInfoPanel>()) return;
        var fields = GameController.buildings.Where(b => b is Field).Select(b => b as Field);
        // If any field already shows a cloud, no new field prompt is added.
        if(fields.Any(f => f.isShowingGeneralCloudMessage)) return;

        // Idle fields take priority over ready ones, and the return below skips the ready check
        // even when no recipe qualifies.
        var idleField = fields.FirstOrDefault(f => f.productionController.IsIdle());
        if(idleField != null)
        {
            // Only recipes with an unlocked product and ingredients passing CanSpend count; MinT
            // then ranks them by the stored count of each product.
            Recipe targetRecipe = idleField.GetRecipes().Where(r =>
            {
                if(!r.product.product.IsUnlocked()) return false;
                return r.ingredients.TrueForAllNotEmpty(i => i.CanSpend());
            }).MinT(r => Storage.GetCount(r.product.type));

            if(targetRecipe != null)
            {
                idleField.ShowCloudMessage(UIController.GetSprite(targetRecipe.product.type));
            }
            return;
        }
        var readyField = fields.FirstOrDefault(f => f.productionController.IsProductReady());
        if(readyField != null)
        {
            readyField.ShowCloudMessage(UIController.GetSprite("action_collect_plant"));
        }
    }

    void CycleOrdersBoard()
    {
        if(Panel.IsShowing<OrdersBoardPanel>()) return;
        OrdersBoard board = GameController.ordersBoard;
        // No prompt while the board already shows a cloud or the truck is out delivering.
        if(board.isShowingGeneralCloudMessage || board.deliveryTruck.isInDelivery) return;
        // The first slot holding an order marked ready to deliver triggers a green OK cloud.
        OrderSlot readySlot = board.GetOrderSlots().Find(slot => slot.order != null && slot.order.readyToDeliver);
        if(readySlot != null)
        {
            board.ShowCloudMessage(UIController.GetSprite("ok_icon_green"));
        }
    }

    void CycleAnimals()
    {
        if(Panel.IsShowing<AnimalInfoPanel>()) return;
        // Idle producing animals are checked, and the first whose food is unlocked and in stock
        // shows its food icon.
        var animals = GameController.animals.Where(a => a is ProducingAnimal && (a as ProducingAnimal).productionController.IsIdle()).Select(b => b as ProducingAnimal);
        var targetAnimal = animals.FirstOrDefault(a => 
        {
            if(!a.GetFood().IsUnlocked()) return false;
            return Storage.GetCount(a.GetFood().GetType()) > 0;
        });
        if(targetAnimal != null)
        {
            Recipe recipe = RecipesManager.GetRecipe(targetAnimal.GetProductType());
            targetAnimal.ShowCloudMessage(UIController.GetSprite(targetAnimal.GetFood().GetType()));
        }
    }

    void CycleProductionBuildings()
    {
        if(Panel.IsShowing<ProductionBuildingPanel>()) return;
        // Candidates must be repaired, idle queued-production buildings that do not already show a
        // cloud.
        var buildings = GameController.buildings.Where(b => b.IsRepaired() && b is QueuedProductionBuilding && !b.isShowingGeneralCloudMessage && (b as QueuedProductionBuilding).productionController.IsIdle()).Select(b => b as QueuedProductionBuilding);
        var targetBuilding = buildings.FirstOrDefault(b => 
        {
            var recipes = b.GetRecipes();
            return recipes.Any(r => 
            {
                if(!r.product.product.IsUnlocked()) return false;
                return r.ingredients.TrueForAllNotEmpty(i => i.CanSpend());
            });
        });
        if(targetBuilding != null)
        {
            // Same filter as the Any above, so First returns the recipe that made this building
            // qualify.
            Recipe recipe = targetBuilding.GetRecipes().First(r => 
            {
                if(!r.product.product.IsUnlocked()) return false;
                return r.ingredients.TrueForAllNotEmpty(i => i.CanSpend());
            });
            targetBuilding.ShowCloudMessage(UIController.GetSprite(recipe.product.type));
        }
    }


}
