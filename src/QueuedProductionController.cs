/*
 * Production controller that keeps a list of slots behind the running recipe: regular slots first,
 * then, while below the maximum size, one expander slot at the end. Starting a recipe while busy
 * fills the first empty slot. Each time a recipe is taken from the head, an empty slot is inserted
 * before the expander, so capacity stays the same. Finalizing is automatic, and on restore the
 * time spent away is replayed through the queue. Saved state lists only the regular slots, and
 * loading adds the expander back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QueuedProductionController : BuildingProductionController
{
  private System.Collections.Generic.List<ProductionSlot> _productionQueue;

  public event System.Action<Recipe> onProductionQueued = (Recipe a) => { };

  public override void Awake()
  {
    base.Awake();
    // For example, a basic size of 3 gives three empty slots and then the expander, four entries
    // in all.
    ResetQueue();
    SetAutoFinalize(true);
  }

  private void ResetQueue()
  {
    _productionQueue = new List<ProductionSlot>(Values.PRODUCTION_QUEUE_BASIC_SIZE);
    for (int i = 0; i < Values.PRODUCTION_QUEUE_BASIC_SIZE; i++)
    {
      _productionQueue.Add(new ProductionSlot());
    }
    _productionQueue.Add(ProductionSlot.Expander());
  }

  public override void StartProduction(Recipe selectedRecipe)
  {
    if (state != State.IDLE)
    {
      AddToProductionQueue(selectedRecipe);
    }
    else
    {
      base.StartProduction(selectedRecipe);
    }
  }

  private void AddToProductionQueue(Recipe recipe)
  {
    // Takes the first slot, in list order, whose recipe is null. The panel checks
    // GetFreeProductionSlotsCount before starting.
    foreach (var item in _productionQueue)
    {
      if (item.recipe == null)
      {
        item.recipe = recipe;
        break;
      }
    }

    OnProductionQueued(recipe);
    Events.Trigger(GameEvent.Type.PRODUCTION_ENQUEUED, this);
  }

  private Recipe PopQueue()
  {
    var result = _productionQueue[0].recipe;

    // An empty head means nothing is queued, so the list is left unchanged and null is returned.
    // Otherwise [A, B, empty, E] becomes [B, empty, empty, E].
    if (result != null)
    {
      _productionQueue.RemoveAt(0);
      AppendProductionSlot();
    }

    return result;
  }

  private void OnProductionQueued(Recipe recipe)
  {
    onProductionQueued(recipe);
    SoundsController.ProductionSound();
  }

  public void IncreaseProductionQueueSize()
  {
    // When the new slot reaches the maximum, the last entry, the expander, is removed first. With
    // a maximum of 5 and 4 regular slots, the list ends with 5 regular slots and no expander.
    if (GetNonExpanderSlotsCount() + 1 == Values.PRODUCTION_QUEUE_MAX_SIZE)
    {
      _productionQueue.RemoveAt(_productionQueue.Count - 1);
    }

    AppendProductionSlot();
  }

  public override Recipe GetNextRecipe()
  {
    return PopQueue();
  }

  protected override void OnProductionFinalized(Recipe result)
  {
    base.OnProductionFinalized(result);
    // An empty head after finalizing means nothing follows, so the SoundsController production
    // animations stop.
    if (_productionQueue[0].recipe == null)
    {
      SoundsController.StopProductionAnimations();
    }
  }

  private void AppendProductionSlot()
  {
    // Inserts at the regular-slot count. That is just before the expander when one is present, and
    // at the end otherwise.
    _productionQueue.Insert(GetNonExpanderSlotsCount(), new ProductionSlot());
  }

  public int GetFreeProductionSlotsCount()
  {
    return _productionQueue.Count(s => s.recipe == null && s.isExpander == false);
  }

  public int GetNonExpanderSlotsCount()
  {
    // Only the last entry is checked, because the expander is always kept at the end.
    if (_productionQueue[_productionQueue.Count - 1].isExpander)
    {
      return _productionQueue.Count - 1;
    }
    return _productionQueue.Count;
  }

  public int GetCapacity()
  {
    return GetNonExpanderSlotsCount();
  }

  public int GetNewProductionSlotPrice()
  {
    return _productionQueue.Count * 2;
  }

  public List<ProductionSlot> productionQueue
  {
    get { return _productionQueue; }
  }

  public List<ProductionSlot> enqueuedSlots
  {
    get
    {
      // Returns the filled slots in queue order. The running recipe does not sit in a slot, so it
      // is not included.
      return _productionQueue.Where(ps => ps.recipe != null).ToList();
    }
  }

  public Recipe lastEnqueuedProduct
  {
    get
    {
      if (enqueuedSlots.Count > 0)
      {
        return enqueuedSlots.Last().recipe;
      }
      return currentRecipe;
    }
  }

  public int productionTimeForWholeQueue
  {
    get
    {
      // Time left on the current recipe, added to the queued total.
      var current = GetSecondsLeft();
      if (enqueuedSlots.Count > 0)
      {
        return enqueuedSlots.Sum(ps => ps.recipe.productionTime) + current;
      }
      return GetSecondsLeft();
    }
  }

  public int queueUsage
  {
    get
    {
      return _productionQueue.Count(s => s.recipe != null);
    }
  }

  public int productsInQueue
  {
    get
    {
      return _productionQueue.Sum(s => s.recipe == null ? 0 : s.recipe.quantity);
    }
  }

  public override void WriteState(ES2Writer writer)
  {
    // The expander is not written. ReadState adds it back when the size is below the maximum.
    var queueSize = GetNonExpanderSlotsCount();
    writer.Write(queueSize);

    for (int i = 0; i < queueSize; i++)
    {
      var item = _productionQueue[i];
      writer.Write(item.recipe != null);
      if (item.recipe != null)
      {
        writer.Write(item.recipe.product.type.Name);
      }
    }

    base.WriteState(writer);
  }

  public override void ReadState(StateReader reader)
  {
    var queueSize = reader.Read<int>();
    _productionQueue.Clear();
    for (int i = 0; i < queueSize; i++)
    {
      var slot = new ProductionSlot();
      var hasRecipe = reader.Read<bool>();
      if (hasRecipe)
      {
        slot.recipe = RecipesManager.GetRecipe(System.Type.GetType(reader.Read<string>()));
      }
      _productionQueue.Add(slot);
    }

    if (queueSize < Values.PRODUCTION_QUEUE_MAX_SIZE)
    {
      _productionQueue.Add(ProductionSlot.Expander());
    }

    base.ReadState(reader);
  }

  public override void RestoreState()
  {
    base.RestoreState();

    // After loading, an idle controller with queued recipes takes the head as its current recipe
    // and catches up through RestoreAfterComeBack.
    if (state == State.IDLE && queueUsage > 0)
    {
      _currentRecipe = PopQueue();
      ApplyBonuses(_currentRecipe);
      RestoreAfterComeBack();

      if (IsInProduction())
      {
        OnProductionStarted();
      }
    }
  }

  protected override void RestoreProductionState()
  {
    // Example: the current recipe takes 60 s and is at progress 0.5 (30 s done), and 100 s passed
    // away. It finalizes, leaving 70 s. A queued 40 s recipe then finalizes, leaving 30 s. A
    // following 50 s recipe becomes current at progress 0.6, and the loop stops.
    var timeDelta = Utils.CurrentTimeSeconds() - lastProgressTime;
    var elapsedProductionTime = productionProgress * currentRecipe.productionTime;
    if (Finalize(currentRecipe, elapsedProductionTime, timeDelta))
    {
      _productionProgress = 0;
      timeDelta -= currentRecipe.productionTime - elapsedProductionTime;
      while (timeDelta > 0)
      {
        var nextRecipe = PopQueue();
        if (nextRecipe == null)
        {
          break;
        }

        ApplyBonuses(nextRecipe);
        if (!Finalize(nextRecipe, 0, timeDelta))
        {
          break;
        }

        timeDelta -= nextRecipe.productionTime;
      }

      if (IsIdle() && queueUsage > 0)
      {
        //start new production, but don't finalize it
        Finalize(PopQueue(), 0, 0);
      }
    }
  }

  private bool Finalize(Recipe recipe, double elapsedProductionTime, double timeDelta)
  {
    // Returns true only when the recipe finished within the time given. Otherwise the recipe
    // becomes current and in progress at the fraction reached, capped at 1, and the previous
    // current recipe is reset.
    if (elapsedProductionTime + timeDelta >= recipe.productionTime)
    {
      FinalizeProduction(recipe);
      return true;
    }
    else
    {
      _productionProgress = Mathf.Min(1f, (float)(elapsedProductionTime + timeDelta) / recipe.productionTime);
      _currentRecipe.Reset();
      _currentRecipe = recipe;
      SetState(State.IN_PROGRESS);
    }

    return false;
  }

  public override void OnReset()
  {
    base.OnReset();
    // Rebuilds the queue at the basic size, dropping any bought slots and queued recipes.
    ResetQueue();
  }
}
