/*
 * Every 0.1 seconds while enabled, moves this object above the camera controller's look-at point.
 * The height is derived from the camera's view angle and field of view, and the work is skipped
 * when the camera has not moved.
 */
using System.Collections;
using UnityEngine;

public class AudioListenerPositionHelper : MonoBehaviour
{
    private Vector3 _cameraPosition;
    private Camera _camera;

    private void OnEnable()
    {
        _camera = Camera.main;

        StartCoroutine(Updater());
    }

    private IEnumerator Updater()
    {
        WaitForSeconds wait = new WaitForSeconds(0.1f);
        // The loop ends when the object is deactivated or this component is disabled, and OnEnable
        // starts it again.
        while (gameObject.activeSelf && enabled)
        {
            CameraController cc = CameraController.instance;
            if (cc != null)
            {
                Vector3 camPosition = cc.transform.position;
                if (camPosition != _cameraPosition)
                {
                    _cameraPosition = camPosition;

                    Vector3 currentLookAt = cc.currentLookAt;
                    float camFovX = _camera.fieldOfView;

                    // Uses the law of sines. angle1 lies between the view direction and straight
                    // down, and angle3 is the triangle's remaining angle. For example, with fov
                    // 60, angle1 30 and distance 10, angle3 is 90 and the height is 10 / 1 × 0.866
                    // = 8.66.
                    float angle1 = Vector3.Angle((currentLookAt - camPosition).normalized, Vector3.down);
                    float angle3 = 180f - camFovX - angle1;
                    float distance = Vector3.Distance(camPosition, currentLookAt);

                    float distanceToListener = distance / Mathf.Sin(angle3 * Mathf.Deg2Rad) * Mathf.Sin(camFovX * Mathf.Deg2Rad);

                    transform.position = currentLookAt + Vector3.up * distanceToListener;
                }
            }

            yield return wait;
        }
    }
}
