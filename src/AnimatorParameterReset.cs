/*
 * Animator behaviour that restores one controller parameter to its default when a state or
 * sub-state machine is entered or exited. Inspector flags choose which hooks act, and a chance
 * value makes the reset random. A Callback found on the animator's parents can veto each reset,
 * and a stub that permits everything is used when none exists. The parameter's type decides
 * whether a default bool, float or int is written or a trigger is cleared.
 */
using System;
using UnityEngine;

public class AnimatorParameterReset : StateMachineBehaviour
{
    public interface Callback
    {
        bool CanResetParameter(string parameterName);
    }

    #region Variables
    #region Inspector exposed.

    [SerializeField] private string _parameterName;
    /// <summary>
    /// Hash of _parameterName, computed on the first reset. Zero means it has not been computed
    /// yet.
    /// </summary>
    [NonSerialized] private int _parameterHash;

    [SerializeField] private bool _resetOnEnter = true;
    [SerializeField] private bool _resetOnExit = false;
    /// <summary>
    /// When true, only the state-machine enter and exit hooks reset the parameter.
    /// </summary>
    [SerializeField] private bool _machineOnly = false;

    /// <summary>
    /// Probability that a permitted reset happens. For example, 0.25 resets only when Random.value
    /// is at most 0.25.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float _resetChance = 1f;

    #endregion

    private Callback _callback;

    #endregion

    #region Dependency and lifecycle.

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        base.OnStateMachineEnter(animator, stateMachinePathHash);

        if (_resetOnEnter)
        {
            Reset(animator);
        }
    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        base.OnStateMachineExit(animator, stateMachinePathHash);

        if (_resetOnExit)
        {
            Reset(animator);
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        if (_resetOnEnter && !_machineOnly)
        {
            Reset(animator);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);

        if (_resetOnExit && !_machineOnly)
        {
            Reset(animator);
        }
    }

    #endregion

    #region Methods

    private void Reset(Animator animator)
    {
        if (_callback == null)
		{
            // Looked up once and then cached. StubCallback allows every reset when no parent
            // implements Callback.
            _callback = animator.GetComponentInParent<Callback>();
			if (_callback == null)
			{
				_callback = new StubCallback();
			}
		}

        // Skips the reset when the callback vetoes it, the name is empty, or the random roll
        // exceeds _resetChance.
        if (!_callback.CanResetParameter(_parameterName) || string.IsNullOrEmpty(_parameterName) || UnityEngine.Random.value > _resetChance)
        {
            return;
        }

        if (_parameterHash == 0)
        {
            _parameterHash = Animator.StringToHash(_parameterName);
        }

        // Scans every parameter to find the matching one's type and default. If nothing matches,
        // nothing changes.
        for (int i = 0; i < animator.parameterCount; i++)
        {
            AnimatorControllerParameter parameter = animator.GetParameter(i);

            if (parameter.nameHash == _parameterHash)
            {
                switch (parameter.type)
                {
                    case AnimatorControllerParameterType.Bool:
                        animator.SetBool(_parameterHash, parameter.defaultBool);

                        break;
                    case AnimatorControllerParameterType.Float:
                        animator.SetFloat(_parameterHash, parameter.defaultFloat);

                        break;
                    case AnimatorControllerParameterType.Int:
                        animator.SetInteger(_parameterHash, parameter.defaultInt);

                        break;
                    // Any other type, meaning a trigger, has no stored default, so it is cleared.
                    default:
                        animator.ResetTrigger(_parameterHash);

                        break;
                }
            }
        }
    }
    #endregion
    #region Helpers
    private class StubCallback : Callback
    {
        public bool CanResetParameter(string parameterName) { return true; }
    }
    #endregion
}
