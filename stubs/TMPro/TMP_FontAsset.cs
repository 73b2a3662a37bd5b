// Stand-in for TextMeshPro (TMPro): TMP_FontAsset, a font asset referenced by text components (holds nothing headless).
using UnityEngine;

namespace TMPro
{
	public class TMP_FontAsset : ScriptableObject
	{
	}
}
