/*
 * Each frame while visible, also in edit mode, sets the object's height to y above the water
 * surface at its x and z.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RiverFloat : RendererVisibilityCallback {
    public float y;
	
	private void Update() {
        if (WaterController.instance != null && isVisible) {
            Vector3 position = transform.position;
            var level = WaterController.instance.GetWaterLevel(position.x, position.z);
            position.y = y + level;
            transform.position = position;
        }
	}
}
