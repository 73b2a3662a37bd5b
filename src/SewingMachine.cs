/*
 * Clothing production building whose fabric material scrolls while producing.
 * StartProductionAnimations sets the shader's _SpeedY to 25 and StopProductionAnimations sets it
 * to 0. On model load it caches the fabric renderer and places two roll boxes at a fixed local
 * height. It offers four recipes and three level cards.
 */
using System.Collections.Generic;
using UnityEngine;

public class SewingMachine : QueuedProductionBuilding
{
  private MeshRenderer _fabric;

  protected override void OnModelChanged(GameObject model)
  {
    // Looked up before base.OnModelChanged. The two animation overrides skip the material when the
    // renderer is missing.
    _fabric = model.transform.Find("Model/Machine/Material").GetComponent<MeshRenderer>();
    base.OnModelChanged(model);

    var box = model.transform.Find("Model/Box/Roll1/default");
    if (box != null)
    {
      var boxOrigin = box.localPosition;
      // Only y changes, and x and z keep the model's values. Roll2 below gets the same height.
      box.localPosition = new Vector3(boxOrigin.x, -0.742f, boxOrigin.z);
    }

    box = model.transform.Find("Model/Box/Roll2/default");
    if (box != null)
    {
      var boxOrigin = box.localPosition;
      box.localPosition = new Vector3(boxOrigin.x, -0.742f, boxOrigin.z);
    }
  }

  public override void StartProductionAnimations()
  {
    base.StartProductionAnimations();

    if (_fabric)
    {
      _fabric.material.SetFloat("_SpeedY", 25);
    }
  }

  public override void StopProductionAnimations()
  {
    base.StopProductionAnimations();

    if (_fabric)
    {
      _fabric.material.SetFloat("_SpeedY", 0);
    }
  }

  public override IEnumerable<Recipe> GetRecipes()
  {
    return new[] {
            RecipesManager.GetRecipe<RedSlippers>(),
            RecipesManager.GetRecipe<PurpleTshirt>(),
            RecipesManager.GetRecipe<RedDress>(),
            RecipesManager.GetRecipe<PurpleHat>()
        };
  }

  public override List<BuildingCollectible> GetCollectibleCards()
  {
    List<BuildingCollectible> list = new List<BuildingCollectible>();
    list.Add(new SewingMachineLevel1Card());
    list.Add(new SewingMachineLevel2Card());
    list.Add(new SewingMachineLevel3Card());
    return list;
  }
}
