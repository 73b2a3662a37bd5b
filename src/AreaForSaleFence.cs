using UnityEngine;

/// <summary>
/// Fence around a plot for sale. It links only with the other fences of such plots and stays
/// where the plot puts it.
/// </summary>
public class AreaForSaleFence : FenceDecoration
{
	protected override bool MatchesType(Object other)
	{
		return other is AreaForSaleFence;
	}

	public override bool IsMovable()
	{
		return false;
	}
}
