/*
 * Dismisses the current panel, if any, on a pointer click; its raycast location check always
 * returns false.
 */
using UnityEngine.EventSystems;

public class EmptyClickHandler : RaycastTarget, IPointerClickHandler {
	public override bool IsRaycastLocationValid(UnityEngine.Vector2 screenPoint, UnityEngine.Camera eventCamera) {
		return false;
	}

	public void OnPointerClick(PointerEventData eventData) {
		if (Panel.current) {
			Panel.current.Dismiss();
		}
	}
}
