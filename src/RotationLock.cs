/*
 * Once per frame while the object is active, replaces each flagged Euler axis of the rotation with
 * the matching value from _rotationAngle and keeps the other axes as they are. The loop is started
 * by a coroutine in OnEnable.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Rotation Lock
/// </summary>
public class RotationLock : MonoBehaviour 
{
    [SerializeField] private Vector3 _rotationAngle;
    [SerializeField] private bool _x;
    [SerializeField] private bool _y;
    [SerializeField] private bool _z;
    
    void OnEnable () 
    {
        StartCoroutine(Updater());
    }

    IEnumerator Updater()
    {
        // The loop ends once the object is inactive; re-enabling it starts a new coroutine.
        while (gameObject.activeSelf)
        {
            Vector3 angles = transform.eulerAngles;
            Quaternion rotation = Quaternion.Euler(
                _x ? _rotationAngle.x : angles.x,
                _y ? _rotationAngle.y : angles.y,
                _z ? _rotationAngle.z : angles.z);
            transform.rotation = rotation;
            yield return null;
        }
    }
}
