/*
 * Manages a single marker placed under a map object's bounds, with a quad scaled to its footprint.
 * The static _current holds the active marker. Show reuses it or fetches a new one from the pool
 * asynchronously, and in both cases stores the click action and calls the callback at once.
 * Clicking the marker runs the stored action. Disabling or DismissCurrent clears _current.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class MapObjectDropHelper : ClickableComponent {

    // Static singleton instance, which is really just used for showing the dynamic tooltip
    public static MapObjectDropHelper _current;
    private Transform _quad;
    private Action<MapObjectDropHelper> _clickAction = delegate (MapObjectDropHelper a) {
    };

    /// <summary>
    /// Falls back to the center of the current panel's free screen space. If no panel is open, it
    /// uses the screen center.
    /// </summary>
    public static Vector3 GetScreenPoint() {
        if (_current == null) {
            if (Panel.current != null) {
                return Panel.current.GetScreenFreeSpace().center;
            } else {
                return UIController.screenCenter;
            }
        } else {
            return Camera.main.WorldToScreenPoint(_current.transform.position);
        }
    }

    public static void DismissCurrent() {
        if (_current != null) {
            // Hands the object back through ObjectPool with zero delay. _current is cleared here
            // as well as in OnDisable.
            ObjectPool.Dispose(_current.gameObject, 0.0f);
            _current = null;
        }
    }

    public static void ShowAndFocus(Bounds bounds) {
        Show(bounds, delegate (MapObjectDropHelper h) {
            CameraController.instance.FocusOnTarget(h.transform.position, Panel.current.GetScreenFreeSpace(), 1f);
        });
    }

    public static void Show(Bounds bounds, Action<MapObjectDropHelper> callback) {
        // Reuses the active marker, moves and resizes it to the new bounds, and replaces its
        // click action.
        if (_current != null) {
            // The quad takes the bounds' x and z sizes, and the marker sits at the bottom face.
            // For bounds centered at (0, 0.5, 0) with size (2, 1, 3), the scale is (2, 3, 3) and
            // the position is (0, 0, 0).
            _current._quad.transform.localScale = new Vector3(bounds.size.x, bounds.size.z, bounds.size.z);
            _current.transform.position = bounds.center + Vector3.down * bounds.extents.y;
            _current._clickAction = callback;
            callback(_current);
        } else {
            // The marker is not usable until the pool delivers it, so _current stays null until
            // then.
            ObjectPool.GetObjectAsync(Prefabs.MAP_OBJECT_DROP_HELPER, delegate (GameObject go) {

                var helper = go.GetComponent<MapObjectDropHelper>();
                helper._quad.transform.localScale = new Vector3(bounds.size.x, bounds.size.z, bounds.size.z);
                helper.transform.position = bounds.center + Vector3.down * bounds.extents.y;

                helper._clickAction = callback;
                _current = helper;
                callback(helper);
            });
        }
    }

    protected override void Awake() {
        base.Awake();
        _quad = transform.Find("Quad");
    }

    private void OnDisable() {
        // The click action is reset so a pooled instance reused later does not run a stale
        // callback.
        _current = null;
        _clickAction = delegate (MapObjectDropHelper a) {
        };
    }

    public override bool OnClick(PointerEventData eventData) {
        _clickAction(this);
        return true;
    }

    public Bounds GetBounds() {
        // Uses the quad's world position with its local scale as the size.
        return new Bounds(_quad.position, _quad.localScale);
    }
}
