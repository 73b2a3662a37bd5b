/*
 * In edit and play mode, gives the river material a supported shader from WaterController and
 * passes it the time since level load each frame as _WaterTime.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WaterHelper : MonoBehaviour {

    private Material material;

	void Start() {
        var renderer = GetComponentInChildren<MeshRenderer>();
        // This is the shared material, so the shader swap and time value reach every renderer that
        // uses it.
        material = renderer.sharedMaterial;
        if (!material.shader.isSupported)
        {
            material.shader = WaterController.instance.GetRiverShader();
        }
    }
	
	void Update() {
        if (material != null) {
            material.SetFloat("_WaterTime", Time.timeSinceLevelLoad);
        }
    }
}
