/*
 * Scroll list whose dragging can be switched off at runtime; while it is off, each drag event ends
 * the drag and stops any remaining scroll movement.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class DragObjectList : ScrollRect {
    public bool draggable { get; set; }

    protected override void Awake() {
        base.Awake();
        
        draggable = true;
    }

    public override void OnDrag(PointerEventData eventData) {
        if (draggable) {
            base.OnDrag(eventData);
        } else {
            OnEndDrag(eventData);
            StopMovement();
        }
    }
}
