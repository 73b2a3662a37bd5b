/*
 * Base animator behaviour that randomly writes either a parameter's default or a non-default
 * value. The flags _isMachineSwitch and _switchOnExit select exactly one of four enter or exit
 * hooks. A StateMachineCallback on the animator's parents can supply the default probability for
 * each parameter and is told after each change. A stub built from the inspector value stands in
 * when none is found or when _useDefaults is set. Subclasses define what default and non-default
 * mean.
 */
using System;
using UnityEngine;

public abstract class RandomParameterSwitch : StateMachineBehaviour
{
    #region Variables
    #region Inspector exposed.

    [SerializeField] protected string _parameterName = "Behaviour";

    /// <summary>
    /// Probability of choosing the default, also used when the callback returns a value outside 0
    /// to 1.
    /// </summary>
    [SerializeField, Range(0f, 1f)] protected float _defaultValueFrequency;

    [SerializeField] private bool _isMachineSwitch = false;
    [SerializeField] private bool _switchOnExit = false;

    [SerializeField] private bool _useDefaults = false;

    #endregion

    protected Animator _animator;
    private StateMachineCallback _callback;

    #endregion

    #region Dependency and lifecycle.

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        base.OnStateMachineEnter(animator, stateMachinePathHash);

        if (_isMachineSwitch && !_switchOnExit)
        {
            OnEnter(animator);
        }
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        if (!_isMachineSwitch && !_switchOnExit)
        {
            OnEnter(animator);
        }
    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
    {
        base.OnStateMachineExit(animator, stateMachinePathHash);

        if (_isMachineSwitch && _switchOnExit)
        {
            OnEnter(animator);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateExit(animator, stateInfo, layerIndex);

        // Like the other hooks, this respects _isMachineSwitch, so an exit switch fires on plain
        // state exits only in state mode.
        if (!_isMachineSwitch && _switchOnExit)
        {
            OnEnter(animator);
        }
    }

    private void OnEnter(Animator animator)
    {
        // Stored so that the subclasses' setters can write to this animator.
        _animator = animator;

        // Resolved once per behaviour instance, then reused for every later switch.
        if (_callback == null)
        {
            _callback = _animator.GetComponentInParent<StateMachineCallback>() as StateMachineCallback;
            if (_callback == null || _useDefaults)
                _callback = new StubCallback() { paramSwitch = this };
        }

        SwitchValue();
    }

    #endregion

    #region Methods

    protected abstract void SetDefault(string parameterName);

    protected abstract void SetNonDefault(string parameterName);

    private void SwitchValue()
    {
        // Example: with a frequency of 0.3, rolls below 0.3 pick the default and all other rolls
        // pick the non-default value.
        if (UnityEngine.Random.value < GetDefaultValueFrequency())
        {
            SetDefault(_parameterName);
        }
        else
        {
            SetNonDefault(_parameterName);
        }

        _callback.OnParemeterValueChanged(_parameterName);
    }

    private float GetDefaultValueFrequency()
    {
        // Values outside 0 to 1, such as -1, fall back to the inspector value.
        float value = _callback.GetDefaultValueFrequency(_parameterName);

        if (value < 0f || value > 1f)
            value = _defaultValueFrequency;

        return value;
    }
    #endregion
    #region Helpers
    private class StubCallback : StateMachineCallback
    {
        public RandomParameterSwitch paramSwitch;
        /// <summary>
        /// The stub returns the inspector frequency and ignores change notifications.
        /// </summary>
        public float GetDefaultValueFrequency(string parameterName) { return paramSwitch._defaultValueFrequency; }
        public void OnParemeterValueChanged(string parameterName) { }
    }
    #endregion
}
