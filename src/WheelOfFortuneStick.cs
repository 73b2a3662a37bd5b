/*
 * Swings the wheel's pointer to a set angle on each tick, then eases it back toward the identity
 * rotation at a rate of five times the frame time.
 */
using UnityEngine;

public class WheelOfFortuneStick : MonoBehaviour
{
    Quaternion _currentRotation;

    void Start()
    {
        _currentRotation = transform.localRotation;
    }

    void Update()
    {
        if (Mathf.Abs(transform.localRotation.z - _currentRotation.z) > Mathf.Epsilon)
            transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.identity, Time.deltaTime * 5);
    }

    public void SetRotation(float rotation)
    {
        transform.localRotation = Quaternion.Euler(0, 0, rotation);
    }
}
