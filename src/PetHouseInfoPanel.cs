/*
 * Floating panel for a pet house with a single call action; dropping that action onto the panel
 * makes the house call its pets and closes the panel.
 */
using UnityEngine;

public class PetHouseInfoPanel : FloatingPanel {
	private PetHouse _petHouse;

	protected override void ApplyObject(object obj) {
		_petHouse = obj as PetHouse;
		base.ApplyObject(obj);
	}

	protected override Transform CreateContentView() {
		return null;
	}

	protected override bool IsPointerOnFocusedObject(Vector3 location) {
		var collider = focusedObject.mainCollider;
		var ray = Camera.main.ScreenPointToRay(location);
		RaycastHit hit;
		// Hit-tests the focused object's main collider along the main camera's ray, up to the
		// camera's far clip distance.
		return collider.Raycast(ray, out hit, Camera.main.farClipPlane);
	}

	protected override bool OnFrameEnter(DragObject item) {
		_petHouse.CallPet();
		// The item is marked as dropped before the panel is dismissed.
		item.dropResult = DragObject.DropResult.DROPPED;
		if (IsShowing()) Dismiss();
		return false;
	}

	protected override RecyclerAdapter GetAdapter(int category) {
		return new SimpleActionAdapter(new[]{"action_call_pet"});
	}
}
