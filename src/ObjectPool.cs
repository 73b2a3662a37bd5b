using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Loads prefabs and assets from Resources by path and keeps them. Prefab instances are named
/// after their path; disposing one deactivates it and keeps it for the next request of that path.
/// Asynchronous requests are answered on the next frame, and pendingLoadCount/loadCallback tell
/// the loading sequence when none are left.
/// </summary>
public static class ObjectPool
{
    private class Runner : MonoBehaviour
    {
    }

    private static Runner _runner;
    private static int _pendingLoadCount;
    private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
    private static readonly Dictionary<string, Stack<GameObject>> _free = new Dictionary<string, Stack<GameObject>>();
    private static readonly Dictionary<GameObject, string> _paths = new Dictionary<GameObject, string>();
    private static readonly HashSet<GameObject> _disposed = new HashSet<GameObject>();

    /// <summary>
    /// Called with true when loading starts and with false when the last pending load is done.
    /// </summary>
    public static event Action<bool> loadCallback;

    public static int pendingLoadCount {
        get { return _pendingLoadCount; }
    }

    public static bool isInitialized {
        get { return _runner != null; }
    }

    public static GameObject GetObject(string path)
    {
        return GetObject<GameObject>(path);
    }

    /// <summary>
    /// A GameObject is an instance of the prefab (a disposed one when available); any other type
    /// is the asset itself. Null when the path holds nothing.
    /// </summary>
    public static T GetObject<T>(string path) where T : Object
    {
        if (typeof(T) == typeof(GameObject)) {
            return GetInstance(path) as T;
        }
        return LoadAsset<T>(path);
    }

    public static Coroutine GetObjectAsync(string path, Action<GameObject> callback, Func<GameObject, bool> condition = null)
    {
        return GetObjectAsync<GameObject>(path, callback, condition);
    }

    /// <summary>
    /// Loads on the next frame, then calls back; when the condition no longer holds the object is
    /// disposed instead.
    /// </summary>
    public static Coroutine GetObjectAsync<T>(string path, Action<T> callback, Func<T, bool> condition = null) where T : Object
    {
        BeginLoad();
        return GetRunner().StartCoroutine(LoadAsync(path, callback, condition));
    }

    private static IEnumerator LoadAsync<T>(string path, Action<T> callback, Func<T, bool> condition) where T : Object
    {
        yield return null;
        try {
            T result = GetObject<T>(path);
            if (result != null) {
                if (condition != null && !condition(result)) {
                    Dispose(result as GameObject);
                } else if (callback != null) {
                    callback(result);
                }
            }
        } finally {
            EndLoad();
        }
    }

    /// <summary>
    /// Loads the assets ahead of use; the callback gets each loaded asset.
    /// </summary>
    public static void Preload<T>(Action<T> callback, params string[] paths) where T : Object
    {
        foreach (string path in paths) {
            BeginLoad();
            GetRunner().StartCoroutine(PreloadAsync(path, callback));
        }
    }

    private static IEnumerator PreloadAsync<T>(string path, Action<T> callback) where T : Object
    {
        yield return null;
        try {
            T asset = LoadAsset<T>(path);
            if (asset != null && callback != null) callback(asset);
        } finally {
            EndLoad();
        }
    }

    /// <summary>
    /// Marks an object that was not created by the pool as an instance of path, so disposing it
    /// keeps it for reuse.
    /// </summary>
    public static void Register(string path, GameObject obj)
    {
        if (obj != null && path != null) _paths[obj] = path;
    }

    /// <summary>
    /// Keeps a sprite under its name (its path), so DisposeOrDestroy keeps it too.
    /// </summary>
    public static void Register(Sprite sprite)
    {
        if (sprite != null && !_assets.ContainsKey(sprite.name)) _assets[sprite.name] = sprite;
    }

    /// <summary>
    /// Sprites held by the pool stay loaded; any other sprite is destroyed.
    /// </summary>
    public static void DisposeOrDestroy(Sprite sprite)
    {
        if (sprite == null) return;
        Object kept;
        if (_assets.TryGetValue(sprite.name, out kept) && kept == sprite) return;
        Object.Destroy(sprite);
    }

    public static bool IsDisposed(GameObject obj)
    {
        return obj != null && _disposed.Contains(obj);
    }

    /// <summary>
    /// Returns a pooled object to the pool; an object the pool does not know is destroyed.
    /// </summary>
    public static void Dispose(GameObject obj)
    {
        if (obj == null || _disposed.Contains(obj)) return;
        string path;
        if (!_paths.TryGetValue(obj, out path)) {
            Object.Destroy(obj);
            return;
        }
        obj.SetActive(false);
        obj.transform.SetParent(GetRunner().transform, false);
        _disposed.Add(obj);
        Stack<GameObject> free;
        if (!_free.TryGetValue(path, out free)) {
            _free[path] = free = new Stack<GameObject>();
        }
        free.Push(obj);
    }

    public static void Dispose(GameObject obj, float delay)
    {
        if (delay <= 0) {
            Dispose(obj);
        } else if (obj != null) {
            GetRunner().StartCoroutine(DisposeLater(obj, delay));
        }
    }

    private static IEnumerator DisposeLater(GameObject obj, float delay)
    {
        yield return new WaitForSeconds(delay);
        Dispose(obj);
    }

    public static void DisposeComponent(Component component, float delay = 0)
    {
        if (component != null) Dispose(component.gameObject, delay);
    }

    public static void Dispose(Component component, float delay = 0)
    {
        DisposeComponent(component, delay);
    }

    /// <summary>
    /// Destroys the object for good instead of keeping it.
    /// </summary>
    public static void Destroy(GameObject obj, float delay = 0)
    {
        if (obj == null) return;
        _paths.Remove(obj);
        _disposed.Remove(obj);
        if (delay > 0) {
            Object.Destroy(obj, delay);
        } else {
            Object.Destroy(obj);
        }
    }

    private static GameObject GetInstance(string path)
    {
        GameObject obj = TakeFree(path);
        if (obj == null) {
            GameObject prefab = LoadAsset<GameObject>(path);
            if (prefab == null) return null;
            obj = Object.Instantiate(prefab);
            obj.name = path;
            _paths[obj] = path;
        }
        obj.SetActive(true);
        return obj;
    }

    private static GameObject TakeFree(string path)
    {
        Stack<GameObject> free;
        if (!_free.TryGetValue(path, out free)) return null;
        while (free.Count > 0) {
            GameObject obj = free.Pop();
            if (obj == null) continue;
            _disposed.Remove(obj);
            obj.transform.SetParent(null, false);
            return obj;
        }
        return null;
    }

    private static T LoadAsset<T>(string path) where T : Object
    {
        Object cached;
        if (_assets.TryGetValue(path, out cached) && cached != null && cached is T) {
            return (T)cached;
        }
        T asset = Resources.Load<T>(path);
        if (asset == null) {
            Debug.LogWarningFormat("ObjectPool: nothing at Resources path {0}", path);
            return null;
        }
        _assets[path] = asset;
        return asset;
    }

    private static Runner GetRunner()
    {
        if (_runner == null) {
            GameObject root = new GameObject("ObjectPool");
            Object.DontDestroyOnLoad(root);
            _runner = root.AddComponent<Runner>();
        }
        return _runner;
    }

    private static void BeginLoad()
    {
        if (_pendingLoadCount++ == 0 && loadCallback != null) loadCallback(true);
    }

    private static void EndLoad()
    {
        if (--_pendingLoadCount == 0 && loadCallback != null) loadCallback(false);
    }
}
