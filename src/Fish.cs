/*
 * Base type for caught fish. An instance holds only its mass, while agility, experience, strength,
 * quality and mass limits are read from game parameters under "Fish", keyed by the concrete class
 * name. CreateInstance builds a subclass by reflection and then sets its mass. Equality and
 * hashing use only the concrete type, and ordering uses quality points and then type name, so two
 * fish of one species compare equal whatever they weigh.
 */
using System;
using UnityEngine;

public abstract class Fish : IComparable
{
    protected float _mass;

    protected Fish()
    {
    }

    public static Fish CreateInstance(Type fishType, float mass)
    {
        Fish fish = (Fish) Activator.CreateInstance(fishType);
        fish._mass = mass;
        return fish;
    }

    public float GetAgility()
    {
        return GameController.parameters.GetParam<float>("Fish", GetType().Name, Params.AGILITY);
    }

    public int GetExperience()
    {
        return GameController.parameters.GetParam<int>("Fish", GetType().Name, Params.EXPERIENCE);
    }

    public float GetStrength()
    {
        return GameController.parameters.GetParam<float>("Fish", GetType().Name, Params.STRENGTH);
    }

    private float GetQualityPoints()
    {
        return GameController.parameters.GetParam<float>("Fish", GetType().Name, Params.QUALITY);
    }

    public float GetFrequency(Lure lure)
    {
        // Frequency falls linearly with the quality gap between lure and fish: a gap of 0 gives 1,
        // 0.25 gives 0.5, and 0.5 or more gives 0.
        return 1f - Mathf.Clamp(2f * Mathf.Abs(lure.GetQualityPoints() - GetQualityPoints()), 0f, 1f);
    }

    public float GetMaxMass()
    {
        return GameController.parameters.GetParam<float>("Fish", GetType().Name, Params.MAX_MASS);
    }

    public float GetMinMass()
    {
        return GameController.parameters.GetParam<float>("Fish", GetType().Name, Params.MIN_MASS);
    }

    public FishingRegistry.WeightLevel GetWeightLevel()
    {
        return FishingRegistry.GetWeightLevel(GetType(), _mass);
    }

    public float mass
    {
        get { return _mass; }
    }

    public int CompareTo(object obj)
    {
        Fish fish1 = (Fish) obj;
        int result = GetQualityPoints().CompareTo(fish1.GetQualityPoints());
        if (result == 0)
        {
            // Species with equal quality are ordered by class name.
            result = GetType().Name.CompareTo(obj.GetType().Name);
        }
        return result;
    }

    public override int GetHashCode()
    {
        return GetType().GetHashCode() * 541;
    }

    public override bool Equals(object obj)
    {
        return GetType() == obj.GetType();
    }

    public override string ToString()
    {
        return string.Format("{0}, mass = {1}, maxMass = {2}", GetType().Name, _mass, GetMaxMass());
    }
}
