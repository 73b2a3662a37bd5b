/*
 * Hands a production cycle's events, bonuses and height queries to the ProductionBuilding on the
 * same GameObject. The building is found in Awake, so it must exist before any production call.
 */
using System;
using UnityEngine;

public class BuildingProductionController : ProductionController
{
	protected ProductionBuilding building;

	protected virtual int GetBuildingLevel()
	{
		return building.currentLevel;
	}

	public virtual void Awake()
	{
		building = GetComponent<ProductionBuilding>();
	}

	public override bool CanProduce()
	{
		return building.CanProduce();
	}

	public override float GetProducingObjectsHeight()
	{
		return building.GetHeight();
	}

	protected override void OnProductionStarted()
	{
		base.OnProductionStarted();
		building.OnProductionStarted();
	}

	protected override void ApplyBonuses(Recipe recipe)
	{
		base.ApplyBonuses(recipe);
		// Recipe bonuses are applied twice, first the building's own set and then the global set,
		// both keyed by the building's concrete type.
		building.bonuses.Apply(building.GetType(), recipe);
		GameController.bonuses.Apply(building.GetType(), recipe);
	}

	public override void OnProgress(float progress)
	{
		building.OnProgress(progress);
	}

	public override void OnProductionReady(Recipe producedGood)
	{
		building.OnProductReady(producedGood);
	}

	protected override void OnProductionFinalized(Recipe result)
	{
		building.OnProductionFinalized(result);
	}

	protected override void OnWaitingToCollect()
	{
	}

	public override float GetProductionSpeedMultiplier()
	{
		// Production is faster only while the disco is running. For example, a productionBonus of
		// 0.5 gives 1.5, and otherwise the speed is 1.
		if ((GameController.instance.discoHummer != null) && GameController.instance.discoHummer.DiscoStarted())
			return 1 + GameController.instance.discoHummer.productionBonus;

		return 1;
	}

	public override TimeSpan GetProductionTime(Recipe recipe)
	{
		// Each Time bonus from either source removes one second. A 60-second recipe with two
		// building bonuses and one global bonus takes 57 seconds.
		int bonusTime = building.bonuses.GetBonusTypeCount<Time>(building.GetType(), recipe) + GameController.bonuses.GetBonusTypeCount<Time>(building.GetType(), recipe);
	    return Utils.TimeSpanFromSeconds(recipe.productionTime - bonusTime);	
	}
}
