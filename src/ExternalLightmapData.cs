/*
 * PrefabLightmapData subclass whose empty Start override keeps the base Start from running.
 */
using UnityEngine;

[ExecuteInEditMode]
[DisallowMultipleComponent]
public class ExternalLightmapData : PrefabLightmapData
{
#pragma warning disable 649
	[SerializeField]
	private GameObject _externalRenderersContainer;
#pragma warning restore 649

	protected override void Start()
	{
	}
}
