/*
 * Standalone panel that puts either the no-event view or the global bonus view into its content
 * area. It remembers the chosen prefab name, so a view is only rebuilt when the choice changes. It
 * passes the controller to the view on every apply.
 */
using UnityEngine;

public class GlobalBonusPanel : Panel {
    
    private View _view;
    private string _viewName;
    private Transform _content;

    public GlobalBonusPanel() {
    }

    protected override void Awake() {
        base.Awake();
        _content = transform.Find("Wrapper/Content");
    }

    protected override void ApplyObject(object obj) {
        TimedEvent currentEvent = (obj as GlobalEventController).currentEvent;
        string viewName;
        // Same no-event condition as EventsPanel uses for its first tab.
        if (currentEvent == null || !currentEvent.started || currentEvent.timeToStart.TotalSeconds > 0) {
            viewName = Prefabs.UI_NO_EVENT_VIEW;
        } 
        else {
            viewName = Prefabs.UI_GLOBAL_BONUS_VIEW;
        }
        // On the first apply, _viewName is still null, so a view is always created.
        if (_viewName != viewName) { //must recreate the view
            if (_content.childCount > 0) { //destroy current
                ObjectPool.Dispose(
                    _content.GetChild(0).gameObject
                );
            }
            GameObject go = ObjectPool.GetObject<GameObject>(viewName);
            _view = go.GetComponent<View>();
            go.SetActive(true);
            // Parents the view without keeping its world position, so it takes the content's
            // layout.
            go.transform.SetParent(_content, false);
            _viewName = viewName;
        }
        SetTitle(Utils.GetLocalized("Panel.Events.Title"));
        // Runs on every apply, even when the existing view is reused.
        _view.Recreate(obj);
    }

}
