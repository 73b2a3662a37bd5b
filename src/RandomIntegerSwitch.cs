/*
 * Integer variant of RandomParameterSwitch. The default writes 0, and otherwise it writes a value
 * from 1 to _maxValue that differs from the previous pick whenever _maxValue exceeds 1.
 */
using System;
using UnityEngine;

public class RandomIntegerSwitch : RandomParameterSwitch
{
    #region Variables
    #region Inspector exposed.

    [SerializeField] private int _maxValue;

    #endregion

    #region Hidden.

    private int _previousValue = 0;

    #endregion

    #endregion

    #region Methods

    protected override void SetDefault(string parameterName)
    {
        _animator.SetInteger(parameterName, 0);
    }

    protected override void SetNonDefault(string parameterName)
    {
        // Range(0, max) excludes max, so adding 1 gives 1 to max. A repeat is bumped by one and
        // wraps around. For example, with max 3, previous 3 and a roll of 3, the value goes 3 to 4
        // to 1.
        int value = UnityEngine.Random.Range(0, _maxValue) + 1;
        if (value == _previousValue)
        {
            value += 1;

            if (value > _maxValue)
                value = 1;
        }

        _previousValue = value;

        _animator.SetInteger(parameterName, value);
    }

    #endregion
}
