/*
 * Caches a value fetched by an asynchronous loader callback and serves it from the cache until its
 * lifetime in seconds runs out.
 */
using System;

public class AsyncDataLoader<T>
{
    private DateTime _validTime;
    private int _lifeTime;
    private T _data;
    private Action<Action<T>> _loader;

    public AsyncDataLoader(Action<Action<T>> loader, int lifetime)
    {
        _loader = loader;
        _lifeTime = lifetime;
    }

    public void GetData(Action<T> callback)
    {
        if (IsDataValid())
        {
            callback(_data);
        }
        else
        {
            _loader(delegate (T data)
            {
                _data = data;
                // Expiry is reset on every load; a lifetime of 60 keeps data valid for 60 seconds
                // after the loader delivers it.
                _validTime = Utils.CurrentTimeUtc().AddSeconds(_lifeTime);

                callback(data);
            });
        }
    }

    public bool IsDataValid()
    {
        return _data != null && Utils.CurrentTimeUtc() < _validTime;
    }
}
