/*
 * Production building that accepts up to a fixed number of attached extension buildings, each
 * recorded by its type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Production buildings that can be extended with additional building to increase production.
/// </summary>
public abstract class ExtendableProductionBuilding : QueuedProductionBuilding
{
    protected List<Type> _extensions = new List<Type>();

    protected abstract IEnumerable<Type> GetExtensionBuildings();
    protected abstract int GetMaxExtensions();

    public void Extend(Building building)
    {
        // Extensions fill model slots named by count: the first goes under child "0", the second
        // under "1", and so on.
        building.transform.SetParent(_model.transform.Find(_extensions.Count.ToString()).transform, false);
        _extensions.Add(building.GetType());
    }

    public bool CanExtend(Type type)
    {
        if (_extensions.Count == GetMaxExtensions())
        {
            return false;
        }

        // Has matches when a listed type is the same as type or a base of it, so a subclass of an
        // attached extension is also refused, and only subtypes of the allowed extension types
        // pass.
        if (Has(type, _extensions))
        {
            return false;
        }

        if (Has(type, GetExtensionBuildings()))
        {
            return true;
        }

        return false;
    }

    private bool Has(Type type, IEnumerable<Type> collection)
    {
        foreach (Type t in collection)
        {
            if (t.IsAssignableFrom(type))
            {
                return true;
            }
        }
        return false;
    }
}
