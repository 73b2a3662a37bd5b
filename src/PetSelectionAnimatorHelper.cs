/*
 * An animator callback helper for pet models. It supplies default value frequencies per parameter
 * and, on click, fires three triggers.
 */
using UnityEngine;

public class PetSelectionAnimatorHelper : MonoBehaviour, StateMachineCallback
{
    [SerializeField]
    Animator _animator;

    public float GetDefaultValueFrequency(string parameterName)
    {
        switch (parameterName)
        {
            // Pose gets 0, IsMoving gets 1, and every other parameter falls back to 0.4.
            case "Pose": return 0;
            case "IsMoving": return 1;
        }
        return 0.4f;
    }

    public void OnParemeterValueChanged(string parameterName)
    {
        
    }

    public void OnClick(){

        // Nothing happens when no animator has been assigned.
        if (_animator) {
            _animator.SetTrigger("Interrupt");
            _animator.SetTrigger("Jump");
            _animator.SetTrigger("Speak");
        }
    }
}
