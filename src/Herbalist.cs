/*
 * Herbalist production building offering four syrup and energy drink recipes, with its own spawn
 * point lookup.
 */
using UnityEngine;
using System.Collections.Generic;

public class Herbalist : QueuedProductionBuilding
{
    /// <summary>
    /// Because no base method runs, ProductionBuilding's particle caching and animation start or
    /// stop on model change are skipped for this building.
    /// </summary>
    protected override void OnModelChanged(GameObject model)
    {
        // Избегаем вызова у базового класса, чтобы избежать перезаписи SpawnPoint
        _spawnPoint = model.transform.Find ("SpawnPoint");
    }
    
    public override IEnumerable<Recipe> GetRecipes () {
        var list = new List<Recipe> ();
        list.Add (RecipesManager.GetRecipe (typeof (Sirup)));
        list.Add (RecipesManager.GetRecipe (typeof (HoneySirup)));
        list.Add (RecipesManager.GetRecipe (typeof (EnergyDrink)));
        list.Add (RecipesManager.GetRecipe (typeof (EnergyDrinkBig)));
		return list;
	}
}
