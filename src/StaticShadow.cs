/*
 * Turns off shadow receiving on this object's MeshRenderer at Start, replacing any renderer
 * assigned in the inspector with the one returned by GetComponent.
 */
using UnityEngine;

public class StaticShadow : MonoBehaviour
{
    public MeshRenderer meshRenderer;

	private void Start () 
	{
        meshRenderer = GetComponent<MeshRenderer>();
        meshRenderer.receiveShadows = false;
    }
}
