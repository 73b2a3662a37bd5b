/*
 * A static publish/subscribe registry shared by the whole program. Register stores a handler in a
 * per-type hash set for each type it is given, skipping NONE. Trigger wraps the payload in a
 * GameEvent and calls every handler stored for that type. Unregister and UnregisterAll remove
 * handlers, and Reset clears every subscription.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class Events {

	private static Dictionary<GameEvent.Type, HashSet<Action<GameEvent>>> _listeners = new Dictionary<GameEvent.Type, HashSet<Action<GameEvent>>>();
	
	public Events() {}
	
	public static void Reset()
	{
		_listeners.Clear();
	}
	
	public static void Trigger(GameEvent.Type type, object obj = null)
	{
		if (_listeners.ContainsKey(type))
		{
			var ev = new GameEvent(type, obj);
            var list = _listeners[type];
            // The snapshot lets handlers register or unregister during dispatch without breaking
            // the set's enumeration. Calls run from the end of the array, which follows HashSet
            // order, not registration order.
            var copy = list.ToArray();
			for (int i = copy.Length - 1; i >= 0; --i)
			{
				copy[i](ev);
			}
		}
	}
	
	public static void Register(Action<GameEvent> func, params GameEvent.Type[] types)
	{
        foreach (var type in types)
        {
            if (type != GameEvent.Type.NONE)
            {
                HashSet<Action<GameEvent>> actions;
                if (_listeners.ContainsKey(type))
                {
                    actions = _listeners[type];
                }
                else
                {
                    actions = new HashSet<Action<GameEvent>>();
                    _listeners[type] = actions;
                }
                // A HashSet ignores duplicates, so the same delegate instance registered twice is
                // stored once and one Unregister removes it.
                actions.Add(func);
            }
        }
	}
	
	public static void Unregister(Action<GameEvent> func, params GameEvent.Type[] types)
	{
        foreach (var type in types)
        {
            if (_listeners.ContainsKey(type))
            {
                _listeners[type].Remove(func);
            }
        }
	}

    public static void UnregisterAll(params GameEvent.Type[] types)
    {
        foreach (var type in types)
        {
            if (_listeners.ContainsKey(type))
            {
                _listeners.Remove(type);
            }
        }
    }
}
