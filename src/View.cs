/*
 * Base for views bound to an object. Show binds the object, activates the view, optionally
 * reparents it and calls ApplyObject, but only when the view is not already showing; Recreate
 * rebinds without that check. While enabled, a view whose UpdateSelf returns true runs a coroutine
 * that waits one frame and then calls LazyUpdate every half second until the view is disabled.
 */
using UnityEngine;

public abstract class View : Handler {
    protected object _object;
    Coroutine _refreshRoutine;

    public System.Type type { get; set; }

    public object contextObject {
        get {
            return _object;
        }
    }

    protected abstract void ApplyObject(object obj);
    
    protected virtual bool UpdateSelf() {
        return true;
    }

    protected void StartLazyUpdate() {
        // Stops any running routine first, so repeated enables never leave two refresh loops
        // running.
        StopLazyUpdate();
        _refreshRoutine = StartCoroutine(UpdateLately());
    }

    protected void StopLazyUpdate() {
        if(_refreshRoutine != null) {
            StopCoroutine(_refreshRoutine);
            _refreshRoutine = null;
        }
    }

    protected System.Collections.IEnumerator UpdateLately() {
        // The first LazyUpdate is deferred by one frame, after which one WaitForSeconds instance
        // is reused for each half-second pause.
        yield return null;
        WaitForSeconds wait = new WaitForSeconds(.5f);
        while(true) {
            LazyUpdate();
            yield return wait;
        }
    }

    public virtual View Show(object obj, Transform parent) {
        // When the view is already showing, obj and parent are ignored and the current binding
        // stays; Recreate changes the object instead.
        if(!IsShowing()) {            
            _object = obj;            
            gameObject.SetActive(true);
            if(parent != null) {
                transform.SetParent(parent, false);
            }
            ApplyObject(obj);
        }
        return this;
    }

    public void Recreate() {
        Recreate(_object);
    }

    public void Recreate(object obj) {
        _object = obj;
        ApplyObject(obj);
    }
        
    protected virtual void OnEnable() {
        if(UpdateSelf()) {
            StartLazyUpdate();
        }
    }
    
    protected virtual void OnDisable() {
        StopLazyUpdate();
    }
        
    public virtual bool IsShowing() {
        // A view with no parent counts as not showing, even when it is active.
        return gameObject.activeSelf && gameObject.activeInHierarchy && !IsDestroyed() && transform.parent != null;
    }
  
    public bool IsDestroyed() {
        // Relies on Unity's overloaded equality, under which a destroyed object compares equal to
        // null.
        return Equals(null);
    }
    
    protected virtual void LazyUpdate() { }
    
    protected virtual void RemoveChildren(Transform container) {
        // Returns every child of the container to the pool.
        foreach(Transform child in container) {
			ObjectPool.Dispose(child.gameObject);
        }
    }
}
