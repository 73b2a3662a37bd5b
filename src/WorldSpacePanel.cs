/*
 * A panel shown on the 3D canvas; its screen rect comes from its container, and its free space is
 * the full-height strip to the right of that width.
 */
using UnityEngine;

public abstract class WorldSpacePanel : Panel {
    public override Panel Show(object obj, Panel parent, bool hideParent, bool dimmed = false) {
        return Show(obj, parent, hideParent, UIController.canvas3D, dimmed);
    }
    
    public override Rect GetScreenRect() {
        return Utils.GetScreenRect(GetContainer());
    }

    public override Rect GetScreenFreeSpace() {
        float occupiedWidth = GetScreenRect().width;
        // With a 400-pixel-wide panel on a 1920-pixel screen, the free rect starts at x 400 and is
        // 1520 wide.
        return new Rect(occupiedWidth, 0, Screen.width - occupiedWidth, Screen.height);
    }
}
