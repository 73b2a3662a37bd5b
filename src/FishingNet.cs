/*
 * A net placed on the map when thrown into a fishing sector. It runs a catch recipe whose result
 * is a list of randomly drawn products that the player collects one by one. OnFishingNetThrown
 * starts production and places the net. When the product is ready the catch is generated and
 * shuffled, Collect hands out entries until none remain, and then production is finalized and the
 * net disposes itself. The catch list, remaining count and sector index are saved and restored, so
 * a partly collected net survives reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// An instance of FishingNet is placed on user's map once production is finished
/// Net presents some products taken from catch recipes.
/// </summary>
public class FishingNet : ProductionBuilding
{
    [SerializeField]
    private Mesh[] _netMeshes;

    private List<ProductCount> _catch = new List<ProductCount>();
    private int _catchCounter;
    private int _fishingSectorIndex;

    public List<ProductCount> catchResult
    {
        get { return _catch; }
    }

    public int fishingSectorIndex
    {
        get { return _fishingSectorIndex; }
    }

    protected override void OnGameLoaded()
    {
        base.OnGameLoaded();
        // A net with no production running is removed on load.
        if(productionController.IsIdle())
        {
            Dispose();
        }
    }

    protected override void RefreshNotification(GameEvent e)
    {
        if (GameController.playerManager.IsCurrentPlayerMe())
        {
            if (productionController.IsProductReady())
            {
                ShowNotification();
            }
            else
            {
                RemoveNotification();
            }
        }
    }

    public override IEnumerable<Recipe> GetRecipes()
    {
        List<Recipe> recipes = new List<Recipe>();
        recipes.Add(RecipesManager.GetRecipe<RegularNetCatch>());
        recipes.Add(RecipesManager.GetRecipe<ProfessionalNetCatch>());
        recipes.Add(RecipesManager.GetRecipe<MagicNetCatch>());
        return recipes;
    }

    public void OnFishingNetThrown(FishingSector sector, FishingNetProduct net)
    {
        Recipe r = RecipesManager.GetRecipe(net.GetCatchType());
        _productionController.StartProduction(r);
        // Usable state and the sector index are set before the net is placed on the map and
        // thrown.
        _state = State.USABLE;

        _fishingSectorIndex = sector.index;

        OnBeforeMapPlace();
        transform.SetParent(GameController.map.transform);
        OnBuildingReadyToUse();

        _animator.SetTrigger("Throw");
    }

    private void ApplyModelMesh()
    {
        // Index 0, 1 or 2 picks the regular, professional or magic mesh from _netMeshes, so the
        // array needs at least three entries.
        int modelIdx = GetModelIndex();
        GetComponentInChildren<MeshFilter>().sharedMesh = _netMeshes[modelIdx];
    }

    public int GetModelIndex()
    {
        Product p = productionController.currentRecipe.product.product;

        if (p is RegularNetCatch)
        {
            return 0;
        }
        else if(p is ProfessionalNetCatch)
        {
            return 1;
        }
        else
        {
            return 2;
        }
    }

    public string GetNetSpriteName()
    {
        Product p = productionController.currentRecipe.product.product;

        if (p is RegularNetCatch)
        {
            return "RegularNet";
        }
        else if (p is ProfessionalNetCatch)
        {
            return "ProfessionalNet";
        }
        else
        {
            return "MagicNet";
        }
    }

    protected override void PlayFocusSound()
    {
        SoundManager.instance.Play("waterSplash");
    }

    public override void ProductionSound()
    {
        SoundManager.instance.Play("waterSplash");
    }

    protected override bool ShouldAddBuildingGiftBox()
    {
        return false;
    }

    public override bool IsMovable()
    {
        return false;
    }

    public override bool HasMultipleModels()
    {
        return false;
    }

    public override Type GetPanelType()
    {
        return typeof(FishingNetPanel);
    }

    public override string GetPanelPrefab()
    {
        return Prefabs.UI_FISHING_NET_PANEL;
    }

    public override void OnProductionStarted()
    {
        base.OnProductionStarted();

        // model now should match recipe
        ApplyModelMesh();
    }

    public override void OnProductReady(Recipe recipe)
    {
        base.OnProductReady(recipe);

        ShowNotification();

        // When the ready event arrives during loading and ReadState already restored a catch, that
        // catch is kept instead of drawing a new one.
        if(!isGameLoaded && _catch.Count > 0)
        {
            return;
        }

        _catch.Clear();
        foreach (Ingredient ingredient in recipe.ingredients)
        {
            // Each ingredient adds as many slots as its count; a recipe with ingredients of count
            // 2 and 1 gives three slots and a counter of 3.
            for (int i = 0; i < ingredient.count; i++) {
                _catch.Add(GenerateCatchProduct(ingredient));
            }
        }

        Utils.Shuffle(_catch);
        _catchCounter = _catch.Count;
    }

    private ProductCount GenerateCatchProduct(Ingredient ingredient)
    {
        Type type = ingredient.type;
        // An abstract ingredient draws from its abstract type, so any product of that type for the
        // current farm level can be chosen.
        if(ingredient.product is AbstractProduct)
        {
            type = (ingredient.product as AbstractProduct).abstractType;
        }

        List<Product> available = Product.GetProductsForLevel(type, GameController.farmLevel).ToList();
        float chance = available.Sum(p => p.GetDrawChance());
        // Weighted draw: products with draw chances 3 and 1 come up about 75% and 25% of the time.
        Product randomProduct = Utils.RandomWithWeight(available, chance, p => p.GetDrawChance());
        int quantity = 1;
        // Only special products roll their own quantity; all others count 1.
        if(randomProduct is SpecialProduct)
        {
            quantity = (randomProduct as SpecialProduct).GetRandomQuantity();
        }
        return new ProductCount(randomProduct, quantity);
    }

    public bool Collect(int index, Vector3 position)
    {
        // Out-of-range indexes fail, and an already collected slot counts as success without doing
        // anything.
        if (index < 0 || index >= _catch.Count) { return false; }
        if (_catch[index] == null) { return true; }

        if (_catch[index].CollectAndAnimate(position, true))
        {
            // The slot becomes null rather than being removed, so the indexes of the other entries
            // stay valid.
            _catch[index] = null;
            _catchCounter--;

            if (CanFinalize())
            {
                // Collecting the last slot drives the counter to 0, which lets production finalize
                // and, via OnProductionFinalized, dispose the net.
                _productionController.FinalizeProduction();
            }

            return true;
        }
        else
        {
            // A refused collect leaves the slot in place so it can be tried again.
            UIController.instance.ShowStorageFullAlert(_catch[index]);
            return false;
        }
    }

    protected override bool CanFinalize()
    {
        return _catchCounter == 0;
    }

    public override void OnProductionFinalized(Recipe result)
    {
        base.OnProductionFinalized(result);
        Dispose();
    }

    public int GetExperience()
    {
        return _productionController.currentRecipe != null ? _productionController.currentRecipe.product.product.GetExpPoints() : 0;
    }

    public override bool OnClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if(productionController.IsProductReady())
        {
            UIController.instance.ShowNetFishingFinishedPanel(this);
            return true;
        }

        return base.OnClick(eventData);
    }

    #region Save/Load

    protected override void OnResetState()
    {
        base.OnResetState();

        _catch.Clear();
        _catchCounter = 0;
        _fishingSectorIndex = 0;
    }

    public override void ReadState(StateReader reader)
    {
        base.ReadState(reader);

        // Mirrors WriteState: slot count, then a presence flag per slot with the product if
        // present, then the remaining count and sector index.
        int count = reader.Read<int>();
        for (int i = 0; i < count; i++)
        {
            bool read = reader.Read<bool>();
            if (read)
            {
                _catch.Add(reader.Read<ProductCount>());
            }
            else
            {
                _catch.Add(null);
            }
        }

        _catchCounter = reader.Read<int>();
        _fishingSectorIndex = reader.Read<int>();
    }

    public override void WriteState(ES2Writer writer)
    {
        base.WriteState(writer);

        int count = _catch.Count;
        writer.Write(count);

        for (int i = 0; i < count; i++)
        {
            // Collected slots are written as a false flag only, keeping their positions.
            writer.Write(_catch[i] != null);
            if (_catch[i] != null)
            {
                writer.Write(_catch[i]);
            }
        }

        writer.Write(_catchCounter);
        writer.Write(_fishingSectorIndex);
    }

    #endregion
}
