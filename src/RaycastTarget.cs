using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Raycast target helper which can be attached to a simple GameObject to
/// prevent raycasts from passing through a certain point.
/// - must be child object of some UI to work.
/// - if a valid raycast point it will be raycast target, otherwise no.
/// </summary>
public abstract class RaycastTarget : Graphic, ICanvasRaycastFilter {

	/// <summary>
	/// Draws nothing: no material or vertex rebuilds and an empty mesh, yet it still takes part in
	/// raycasting. Subclasses decide which points block.
	/// </summary>
	public override void SetMaterialDirty() {}

	public override void SetVerticesDirty() {}

	public abstract bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera);

	protected override void OnPopulateMesh(VertexHelper vh) {
		vh.Clear();
	}
}
