/*
 * Loom production building whose fabric meshes scroll while producing, driven by the _SpeedY
 * shader value on their materials.
 */
using UnityEngine;
using System.Collections.Generic;

public class Loom : QueuedProductionBuilding
{
    /// <summary>
    /// Holds the Fabric and Fabric1 renderers of the current model; both slots stay null until the
    /// first model change, which is why the loops skip nulls.
    /// </summary>
    private MeshRenderer[] _fabric = new MeshRenderer[2];
    
    protected override void OnModelChanged (GameObject model)
    {
        // Filled before base.OnModelChanged so the production animation calls made by
        // ProductionBuilding.OnModelChanged can already reach the fabric.
        _fabric[0] = model.transform.Find ("Model/Fabric").GetComponent<MeshRenderer>();
        _fabric[1] = model.transform.Find ("Model/Fabric1").GetComponent<MeshRenderer>();

        base.OnModelChanged(model);
    }
    
    public override IEnumerable<Recipe> GetRecipes () {
        var list = new List<Recipe> ();
        list.Add (RecipesManager.GetRecipe (typeof (Sweater)));
        list.Add (RecipesManager.GetRecipe (typeof (RedWoolyCap)));
        list.Add (RecipesManager.GetRecipe (typeof (RedSweater)));
        list.Add (RecipesManager.GetRecipe (typeof (CottonFabric)));
        list.Add (RecipesManager.GetRecipe (typeof (RedGloves)));
        return list;
	}


    public override List<BuildingCollectible> GetCollectibleCards()
    {
        var result = new List<BuildingCollectible>();
        result.Add(new LoomLevel1Card());
        result.Add(new LoomLevel2Card());
        result.Add(new LoomLevel3Card());
        return result;
    }


    public override void StartProductionAnimations ()
    {
        base.StartProductionAnimations();

        foreach(var fabric in _fabric)
        {
            if (fabric != null)
            {
                // Reading material gives each renderer its own material instance, so only this
                // loom's fabric scrolls; speed is 2 while producing and 0 when stopped.
                fabric.material.SetFloat("_SpeedY", 2.0f);
            }
        }
    }
    
    public override void StopProductionAnimations()
    {
        base.StopProductionAnimations();
        foreach (var fabric in _fabric)
        {
            if (fabric != null)
            {
                fabric.material.SetFloat("_SpeedY", 0.0f);
            }
        }
    }
}
