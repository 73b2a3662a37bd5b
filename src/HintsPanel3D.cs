/*
 * Shows a HintsPanel on UIController.canvas3D. Its screen rect is its container's, and the free
 * space is the rest of the screen to the right of that width.
 */
using UnityEngine;

public class HintsPanel3D : HintsPanel
{
    public override Panel Show(object obj, Panel parent, bool hideParent, bool dimmed = false)
    {
        return Show(obj, parent, hideParent, UIController.canvas3D, dimmed);
    }

    public override Rect GetScreenRect()
    {
        RectTransform container = GetContainer();
        return Utils.GetScreenRect(container, null);
    }

    public override Rect GetScreenFreeSpace()
    {
        float widthOffset = GetScreenRect().width;
        // On a screen 1920 wide with a container 600 wide, the free space starts at x 600 and is
        // 1320 wide at full height.
        return new Rect(widthOffset, 0f, Screen.width - widthOffset, Screen.height);
    }
}
