/*
 * A static registry for the town: buildings keyed by citizen category, the current cinema and
 * casino, and the EventDecor children under this object. Assigning a different cinema or casino
 * immediately destroys the previous one's game object, so the properties hold at most one of each.
 */
using System.Collections.Generic;
using UnityEngine;


public class Town : MonoBehaviour
{
    private static Dictionary<string, CityBuilding> _buildings = new Dictionary<string, CityBuilding>();
    private static Cinema _cinema;
    private static Casino _casino;
    private static EventDecor[] _eventDecor;

    public void Awake()
    {
        // Stored in static state, so SetEventDecorActive and eventDecor depend on this Awake
        // having run.
        _eventDecor = GetComponentsInChildren<EventDecor>();
    }

    public static Cinema cinema {
        get { return _cinema; }
        set { 
            if (_cinema != null && _cinema != value) {
                DestroyImmediate(_cinema.gameObject);
            }
            _cinema = value; 
        }
    }

    public static Casino casino {
        get { return _casino; }
        set {
            if (_casino != null && _casino != value) {
                DestroyImmediate(_casino.gameObject);
            }
            _casino = value;
        }
    }

    public static void SetEventDecorActive(bool active)
    {
        foreach (EventDecor i in _eventDecor) {
            i.gameObject.SetActive(active);
        }
    }

    public static void Register(string category, CityBuilding building)
    {
        // A later registration under the same category replaces the earlier building.
        _buildings[category] = building;
    }

    public static CityBuilding GetBuilding(string category)
    {
        // The dictionary indexer throws KeyNotFoundException for a category that was never
        // registered.
        return _buildings[category];
    }

    public static EventDecor[] eventDecor {
        get { return _eventDecor; }
    }

}
