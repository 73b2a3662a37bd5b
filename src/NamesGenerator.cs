/*
 * Picks a random display name for an animal from a fixed list, chosen by the animal's runtime
 * type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NamesGenerator
{
    private static string[] _chickenNames = new[] { "Cziken", "Grzesiek", "Jajcarz", "Jajcarka" };
    private static string[] _cowsNames = new[] { "Helenka", "Mućka", "Krasula", "Jałówka" };
    private static string[] _pigsNames = new[] { "Chrumcia", "Buba", "Huba", "Napoleon" };
    private static string[] _beesNames = new[] { "Pszczółka", "Maja", "Gucio" };
    private static string[] _sheepNames = new[] { "Meeeeee" };
    private static string[] _goatNames = new[] { "Beeeeee" };
    private static string[] _dogsNames = new[] { "Filipek" };
    private static string[] _catsNames = new[] { "Rocky" };

    /// <summary>
    /// Maps the eight animal types to their name lists; GetForAnimal works only for these exact
    /// types.
    /// </summary>
    private static Dictionary<Type, string[]> _animalsNamesDict = new Dictionary<Type, string[]>()
    {
        { typeof(Chicken), _chickenNames },
        { typeof(Cow), _cowsNames },
        { typeof(Dog), _dogsNames },
        { typeof(Pig), _pigsNames },
        { typeof(Sheep), _sheepNames },
        { typeof(Goat), _goatNames },
        { typeof(Cat), _catsNames },
        { typeof(Bee), _beesNames },
    };

    public static string GetForAnimal(Type type)
    {
        string[] names;
        // The type must be one of the dictionary keys, because the list found here is passed
        // straight on.
        _animalsNamesDict.TryGetValue(type, out names);

        return GetRandomFromSet(names);
    }

    static string GetRandomFromSet(string[] set)
    {
        // The integer overload of Range excludes the upper bound, so a four-name list yields an
        // index from 0 to 3, and a one-name list always returns its only name.
        var index = UnityEngine.Random.Range(0, set.Length);
        return set[index];
    }
}
