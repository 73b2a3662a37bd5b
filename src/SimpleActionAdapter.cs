/*
 * Pie-slice adapter whose items are sprite names; each item's Icon image shows the named sprite.
 */
using UnityEngine.UI;

public class SimpleActionAdapter : PieSliceAdapter<object> 
{
	public SimpleActionAdapter(params string[] spriteNames) : base(spriteNames)
	{
		decorator = delegate(ListItem li)
		{
			UIController.DisplaySprite((string) li.tagObject, li.GetCachedComponent<Image>("Icon"));
		};
	}
}
