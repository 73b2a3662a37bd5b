using UnityEngine;

/// <summary>
/// Plot of land next to the farm that is bought with land deeds. Buying it removes the plot, its
/// fences with it, and frees the land.
/// </summary>
public class AreaForSale : Obstacle
{
	private ProductCount _price;

	protected override void Awake()
	{
		// A plot for sale lies outside the playable area by nature, so it is kept registered there.
		_ignoreOutOfPlayBounds = true;
		base.Awake();
		CalculatePrice();
	}

	/// <summary>
	/// One deed per 8 square units of the plot, rounded, and at least one. A 10 by 12 plot costs 15.
	/// </summary>
	private void CalculatePrice()
	{
		Utils.PhysicsSyncTransforms();
		Bounds bounds = GetBounds();
		_price = new ProductCount(new LandDeed(), Mathf.Max(1, Mathf.RoundToInt((bounds.size.x * bounds.size.z) / 8f)));
	}

	public override bool IsUnlocked()
	{
		return new LandDeed().IsUnlocked();
	}

	protected override void OnClickWhenLocked()
	{
		UIController.ShowToastMessage(Utils.GetLocalized("UI.BuildingUnlocksAtLevel", Utils.GetLocalized("Panel.AreaForSale.Title"), new LandDeed().GetMinLevel()));
	}

	protected override string GetShadowName()
	{
		return null;
	}

	public override void OnFocusGained()
	{
		base.OnFocusGained();
		ShowHighlight(GetBounds().size);
	}

	public override ProductCount GetPrice()
	{
		return _price;
	}

	public override ProductCount GetResource()
	{
		return new ProductCount(typeof(Experience), Params.GetGeneralGameParam<int>("OBSTACLE_BIG_EXP"));
	}

	public override void DestroyAnimation()
	{
		ShowSparkles();
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.PARTICLES_AREA_FOR_SALE, o =>
		{
			o.transform.position = transform.position;
			o.transform.localScale = GetBounds().size;
			ObjectPool.Dispose(o, 3f);
		});

		Invoke(OnDestroyAnimationEnd, 1f);
	}

	public override void Dispose()
	{
		foreach (AreaForSaleFence fence in GetComponentsInChildren<AreaForSaleFence>())
		{
			fence.Dispose();
		}
		base.Dispose();
	}

	public override string GetPanelPrefab()
	{
		return Prefabs.UI_AREA_FOR_SALE_PANEL;
	}

	public override System.Type GetPanelType()
	{
		return typeof(AreaForSalePanel);
	}
}
