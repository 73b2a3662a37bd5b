/*
 * Turns a press and release on this UI element into camera moves: on release the camera focuses on
 * the ground point under the press position, and a drag longer than half a centimetre also zooms
 * by an amount that grows with its length.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraGestures : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    Vector3 _down;

    public void OnPointerDown(PointerEventData eventData)
    {
        _down = eventData.position;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Vector3 up = eventData.position;
        Vector3 targetWorld = Utils.PointToGround(_down);

        CameraController camera = CameraController.instance;

        camera.FocusOnTarget(targetWorld);

        Vector3 delta = up - _down;

        if (delta.magnitude > Utils.CmToPx(0.5f))
        {
            if (delta.y > 0)
            {
                // Example: a drag half as long as screenMagnitude changes currentZoom by 2.5,
                // raising it for upward drags and lowering it for downward ones.
                camera.ZoomTo(camera.currentZoom + delta.magnitude / camera.screenMagnitude * 5);
            }
            else
            {
                camera.ZoomTo(camera.currentZoom - delta.magnitude / camera.screenMagnitude * 5);
            }
        }
    }
}
