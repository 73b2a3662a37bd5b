/*
 * Image that accepts pointer hits only where the sprite texture's alpha is above zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaskedImage : Image {
    public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) {
        if (!raycastTarget || !enabled) {
            return false;
        }

        RectTransform t = transform as RectTransform;
        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(t, screenPoint, eventCamera, out localPos);

        // Normalizes to 0–1 across the rect. For example, in a 200×100 rect, a point 50 right and
        // 25 up from the corner gives (0.25, 0.25).
        Vector2 relativePos = localPos - t.rect.min;
        relativePos.x /= t.rect.width;
        relativePos.y /= t.rect.height;

        if (relativePos.x > 1f || relativePos.x < 0f || relativePos.y > 1f || relativePos.y < 0f) {
            return false;
        }

        Texture2D tex = sprite.texture;
        // Samples the sprite's whole texture rather than just the sprite's area within it.
        return tex.GetPixel((int)(relativePos.x * tex.width), (int)(relativePos.y * tex.height)).a > 0;
    }
}
