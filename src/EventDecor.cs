/*
 * A decoration component that Town collects and toggles as a group; it caches its child Animator
 * on Awake.
 */
using UnityEngine;


public class EventDecor : MonoBehaviour
{
    private Animator _animator;

    protected void Awake()
    {
        _animator = GetComponentInChildren<Animator>();
    }

}
