/*
 * Holds items in FIFO order and passes them to a spawner callback. SpawnHead spawns the current
 * head without removing it, and SpawnNext drops that head before spawning the next one, so each
 * item stays queued until its successor is requested.
 */
using System;
using System.Collections.Generic;

public class QueuedSpawner<T>
{
    private Action<T> _spawner;
    private Queue<T> _queue = new Queue<T>();

    public QueuedSpawner(Action<T> spawner)
    {
        _spawner = spawner;
    }

    public void Add(T item)
    {
        _queue.Enqueue(item);
    }

    public bool SpawnHead()
    {
        if (_queue.Count > 0)
        {
            _spawner(_queue.Peek());
            return true;
        }
        return false;
    }

    public bool SpawnNext()
    {
        // This needs a non-empty queue, because Queue.Dequeue throws InvalidOperationException
        // when empty.
        _queue.Dequeue();
        return SpawnHead();
    }

    public Queue<T> queue
    {
        get
        {
            return this._queue;
        }
    }

    public int count
    {
        get
        {
            return _queue.Count;
        }
    }
}
