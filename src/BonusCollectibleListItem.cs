/*
 * A collectible list row that adds nothing of its own: Decorate only forwards its arguments to the
 * base CollectibleListItem.
 */
using UnityEngine;
using UnityEngine.UI;


public class BonusCollectibleListItem : CollectibleListItem 
{
	public BonusCollectibleListItem() {} 	

	public override void Decorate( CollectibleProduct cp, bool revealed = false, bool animateProgress = false)
	{
		base.Decorate(cp, revealed, animateProgress);
	}
}
