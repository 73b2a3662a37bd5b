/*
 * Base for production buildings whose finished recipes pile up waiting to be collected. Each
 * finalized recipe goes into a QueuedSpawner, and only the head is shown, as a pooled product
 * object under a spawn point. That spawn point sits on a pooled ground prefab that is loaded once
 * per building. Clicking collects the shown product and lets the spawner show the next one. The
 * waiting recipes are saved by product type name ahead of the base state and are read back in the
 * same order.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class QueuedProductionBuilding : ProductionBuilding
{
  private static readonly float SPAWN_SIZE = 0.5f;

  private QueuedSpawner<Recipe> _spawner;
  private Transform _product;
  protected GameObject _ground;
  protected Transform _spawnPoint;
  private ParticleSystem _spawnPointParticles;
  private int _pricePerSlot;

  protected override void Awake()
  {
    base.Awake();
    // Spawn is handed to the spawner as its callback for showing a recipe.
    _spawner = new QueuedSpawner<Recipe>(Spawn);
  }

  protected override void InitRemoteProperties()
  {
    base.InitRemoteProperties();

    // Read from remote parameters. GetNextProductionSlotPrice multiplies it by the current slot
    // count.
    _pricePerSlot = Params.GetGeneralGameParam<int>("PRODUCTION_PRICE_PER_SLOT");
  }

  protected virtual void SetupGround()
  {
    // The ground loads asynchronously, so _spawnPoint stays null until this callback runs, and
    // LayoutProduct waits for it. SetParent with false keeps the prefab's local offsets relative
    // to the building.
    ObjectPool.GetObjectAsync(GetPavingPrefab(), (o) =>
    {
      _ground = o;
      _ground.transform.SetParent(transform, false);
      OnSpawnPointCreated(_ground.transform.Find("SpawnPoint"));
    });
  }

  protected virtual string GetPavingPrefab()
  {
    return "Prefabs/Buildings/Paving";
  }

  public virtual int GetNextProductionSlotPrice()
  {
    // The price grows with the slot count. For example, 10 per slot with 3 regular slots gives 30
    // for the next one. The expander slot is not counted.
    int slotsCount = ((QueuedProductionController)_productionController).GetNonExpanderSlotsCount();
    return _pricePerSlot * slotsCount;
  }

  protected override void OnModelChanged(GameObject model)
  {
    base.OnModelChanged(model);

    _product = model.transform.Find("Model/Product");

    // Models without a Model/Product child use the model root held in _model as the point that
    // products jump from.
    if (_product == null)
    {
      _product = _model.transform;
    }

    // The ground is created once per building. Later model changes keep it and its spawn point.
    if (_ground == null)
    {
      SetupGround();
    }
  }

  public override void OnGiftBoxOpen()
  {
    base.OnGiftBoxOpen();
    // Counts every repaired queued production building in the game. The hint appears only when the
    // count is exactly 2.
    var repairedProductionBuildings = GameController.buildings.Where(b => b is QueuedProductionBuilding && b.IsRepaired()).Count();
    if (repairedProductionBuildings == 2)
    {
      UIController.instance.ShowBuildingsHintPanel(null, true);
    }
  }

  protected virtual void OnSpawnPointCreated(Transform spawnPoint)
  {
    // Products are parented under the SpawnPoint's Product child. Particles come from the first
    // ParticleSystem found under SpawnPoint.
    _spawnPoint = spawnPoint.Find("Product");
    _spawnPointParticles = spawnPoint.GetComponentInChildren<ParticleSystem>();
  }

  public override Type GetPanelType()
  {
    return typeof(QueuedProductionBuildingPanel);
  }

  public override string GetPanelPrefab()
  {
    return Prefabs.UI_QUEUED_PRODUCTION_BUILDING_PANEL;
  }

  public new QueuedProductionController productionController
  {
    get { return base.productionController as QueuedProductionController; }
  }

  public int waitingToCollectCount
  {
    get { return _spawner.count; }
  }

  public int productsWaitingToCollect
  {
    // Counts units rather than entries. For example, two waiting recipes of quantity 3 and 1 give
    // 4.
    get { return _spawner.queue.Sum(r => r.quantity); }
  }

  public override void OnProductionFinalized(Recipe result)
  {
    base.OnProductionFinalized(result);
    _spawner.Add(result);
    // Only the first waiting recipe is shown at a time. Later ones stay in the spawner until a
    // collect calls SpawnNext.
    if (_spawner.count == 1)
    {
      _spawner.SpawnHead();
    }
  }

  private void Spawn(Recipe recipe)
  {
    ObjectPool.GetObjectAsync("Prefabs/Products/" + recipe.product.type.Name, (GameObject obj) =>
    {
      LayoutProduct(recipe, obj, true);
    });
  }

  private void LayoutProduct(Recipe recipe, GameObject obj, bool animate)
  {
    // RunWhen holds the layout until _spawnPoint exists. This covers products that arrive before
    // the async ground load finishes or after Dispose has cleared it.
    RunWhen(() =>
    {
      obj.transform.SetParent(_spawnPoint, false);
      if (_spawnPointParticles)
      {
        if (!_spawnPointParticles.gameObject.activeSelf)
        {
          _spawnPointParticles.gameObject.SetActive(true);
        }
        _spawnPointParticles.Play();
      }

      var product = Utils.GetOrAddComponent<ProductComponent>(obj);
      product.producedStuff = recipe;

      if (animate)
      {
        // The product starts at the model's product point. After 0.2 seconds it jumps to the spawn
        // point, while the animator plays Collect.
        obj.transform.position = _product.position;
        Invoke(() =>
        {
          new JumpTransformer(obj.transform, _spawnPoint.position).Run();
        }, 0.2f);

        _animator.SetTrigger("Collect");
      }
    }, () => _spawnPoint != null, 0f);
  }

  public override bool OnClick(PointerEventData eventData)
  {
    // While Fire1 is held, a click shows a product of the first recipe directly, without adding it
    // to the spawner.
    if (Input.GetButton("Fire1"))
    {
      Spawn(Utils.ToList(this.GetRecipes())[0]);
      return true;
    }
    else if (_spawner.count > 0)
    {
      if (_spawnPoint != null && _spawnPoint.childCount > 0)
      {
        // The last child of the spawn point is taken as the shown product, and the queue advances
        // only when Collect succeeds. While the spawner has items, the click is consumed either
        // way.
        var product = _spawnPoint.GetChild(_spawnPoint.childCount - 1).GetComponent<ProductComponent>();
        if (product.Collect())
        {
          ReorderCollectionQueue();
        }
      }
      else if (_spawnPoint != null)
      {
        Debug.LogError("Product component in spawner, but not in spawn point");
      }

      return true;
    }

    return base.OnClick(eventData);
  }

  private void ReorderCollectionQueue()
  {
    var taken = _spawner.SpawnNext();
    // When SpawnNext has nothing left to show, the spawn point particles stop.
    if (!taken && _spawnPointParticles)
    {
      _spawnPointParticles.Stop();
    }
  }

  public override void Dispose()
  {
    base.Dispose();

    if (_ground != null)
    {
      ObjectPool.Dispose(_ground);
      // Clearing _spawnPoint makes any later LayoutProduct wait until a new ground supplies one.
      _spawnPoint = null;
      _ground = null;
    }
  }

  private void ClearSpawnPoint()
  {
    if (_spawnPoint != null)
    {
      // Returns the shown product to the pool before the waiting recipes are dropped.
      if (_spawnPoint.childCount > 0)
      {
        ObjectPool.Dispose(_spawnPoint.GetChild(0).gameObject);
      }
    }

    _spawner.queue.Clear();
    if (_spawnPointParticles)
    {
      _spawnPointParticles.Stop();
    }
  }

  public override void WriteState(ES2Writer writer)
  {
    // Layout is a count, then one product type name per waiting recipe, then the base state.
    // ReadState reads in this same order.
    writer.Write(_spawner.count);

    if (_spawner.count > 0)
    {
      Utils.ForEach(_spawner.queue, r => writer.Write(r.product.type.Name));
    }

    base.WriteState(writer);
  }

  protected override void OnResetState()
  {
    base.OnResetState();
    ClearSpawnPoint();
  }

  public override void ReadState(StateReader reader)
  {
    var spawnerQueueCount = reader.Read<int>();
    if (spawnerQueueCount > 0)
    {
      for (int i = 0; i < spawnerQueueCount; i++)
      {
        // Each saved name is resolved with Type.GetType and mapped back to its recipe through
        // RecipesManager.
        var type = Type.GetType(reader.Read<string>());
        _spawner.Add(RecipesManager.GetRecipe(type));
      }

      // After loading, only the head is shown, the same as OnProductionFinalized does for a first
      // item.
      _spawner.SpawnHead();
    }

    base.ReadState(reader);
  }
}
