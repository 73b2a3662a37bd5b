/*
 * Destroys its object after _delay seconds and removes the BoxCollider one second before that.
 */
using UnityEngine;

public class ObjectDestroyer : MonoBehaviour
{
    public float _delay = 4;

    private void Start()
    {
        Destroy(GetComponent<BoxCollider>(), _delay - 1);
        Destroy(gameObject, _delay);
    }

    public void SetDelay(float delay)
    {
        _delay = delay;
    }
}
