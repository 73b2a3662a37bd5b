/*
 * Forwards integer animation-event values to subscribers of onEvent.
 */
using System;
using UnityEngine;

public class AnimatorEventListener : MonoBehaviour
{
    public event Action<int> onEvent = delegate (int a) { };

    public void OnAnimatorEvent(int value)
    {
        onEvent(value);
    }
}
