/*
 * An immutable pair of a numeric id and its display text, set once by the constructor.
 */
using UnityEngine;

public class ContextMenuItem
{
    int _id;
    string _text;

    public ContextMenuItem(int id, string text)
    {
        _id = id;
        _text = text;
    }

    public int id
    {
        get
        {
            return _id;
        }
    }

    public string text
    {
        get
        {
            return _text;
        }
    }
}
