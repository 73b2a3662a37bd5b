/*
 * Bool variant of RandomParameterSwitch. The default branch sets the parameter to false and the
 * other branch sets it to true.
 */
using UnityEngine;

public class RandomBoolSwitch : RandomParameterSwitch
{
    #region Dependency and lifecycle.

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
    }

    #endregion

    #region Methods

    protected override void SetDefault(string parameterName)
    {
        // The base class assigns _animator only when one of its hooks fires, and until then these
        // setters do nothing.
        if (_animator)
        {
            _animator.SetBool(parameterName, false);
        }
    }

    protected override void SetNonDefault(string parameterName)
    {
        if (_animator)
        {
            _animator.SetBool(parameterName, true);
        }
    }

    #endregion
}
