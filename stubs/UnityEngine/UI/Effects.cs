// Stand-in for the Unity engine (UnityEngine.UI): Shadow and Outline effects (components that can be switched on and off; headless, nothing is drawn) and LayoutRebuilder (no layout groups exist, so a rebuild has nothing to do).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Shadow : UIBehaviour
	{
	}

	public class Outline : Shadow
	{
	}

	public class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
		}

		public static void MarkLayoutForRebuild(RectTransform rect)
		{
		}
	}
}
