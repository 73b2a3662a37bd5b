/*
 * Holds an animal's four needs (fun, health, fed, energy) as values from 0 to 1. The property
 * setters clamp to that range, but SetTo writes all four without clamping. Only the four backing
 * fields carry SerializeField, so attention is not saved with them.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimalState
{
    [SerializeField]
    private float _fun = 1.0f;
    [SerializeField]
    private float _health = 1.0f;
    [SerializeField]
    private float _fed = 1.0f;
    [SerializeField]
    private float _energy = 1.0f;

    public void SetTo(float value)
    {
        _fun = value;
        _health = value;
        _fed = value;
        _energy = value;
    }

    public float fed {
        get
        {
            return _fed;
        }
        set
        {
            _fed = Mathf.Clamp(value, 0.0f, 1.0f);
        }
    }
    public float health
    {
        get
        {
            return _health;
        }
        set
        {
            _health = Mathf.Clamp(value, 0.0f, 1.0f);
        }
    }
    public float energy
    {
        get
        {
            return _energy;
        }
        set
        {
            _energy = Mathf.Clamp(value, 0.0f, 1.0f);
        }
    }
    public float fun
    {
        get
        {
            return _fun;
        }
        set
        {
            _fun = Mathf.Clamp(value, 0.0f, 1.0f);
        }
    }

    public float average
    {
        get
        {
            // Gives equal weight to each need. For example, 1, 0.5, 0.5 and 0 average to 0.5.
            return (_fed + _health + _energy + _fun) / 4.0f;
        }
    }

    public bool attention
    {
        get; set;
    }
}
