/*
 * Base for panels whose content area holds one View prefab per tab. Subclasses name the prefab for
 * each tab and may supply its object, which defaults to the panel's own object. OnTabChanged
 * clears the content and loads the prefab from ObjectPool asynchronously, showing it with the
 * tab's object. When the tab and prefab are unchanged, it instead recreates the existing single
 * child view with the object. ApplyObject selects the current tab or the default one, and Refresh
 * reruns the current tab.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class TabbedPanel : Panel {
    private string _currentTabName;

    [SerializeField]
    protected Transform _contentPanel;
    protected CheckableButtonGroup _tabs;

    protected override void Awake() {
        base.Awake();

        // A serialized content panel takes precedence. Otherwise it is looked up by path, and the
        // title falls back the same way.
        if (_contentPanel == null) {
			_contentPanel = transform.Find("Wrapper/Content");
        }

		_tabs = GetComponent<CheckableButtonGroup>();
		_tabs.ForceAwake();
		_tabs.onTabChanged = OnTabChanged;
		if (_title == null) {
			_title = transform.Find("Wrapper/Header/Title").GetComponentInChildren<Text>();
		}
    }

    protected virtual void OnTabChanged(CheckableButton b, int index) {
        object param = GetObjectForTab(index);
        string prefab = GetContentPrefab(index);

        // Reloads when the index is not the current tab or the prefab differs from the one last
        // loaded for this panel.
        if (currentTab != index || ! prefab.Equals(_currentTabName)) {
			RemoveChildren(_contentPanel.transform);
			ObjectPool.GetObjectAsync<GameObject>(prefab, delegate (GameObject panel) {
					View view = panel.GetComponent<View>();
					view.Show(param, _contentPanel);
					OnContentViewShown(view);
				}, delegate(GameObject panel) {
					// Checked when the load finishes: the view is shown only if the panel is still
					// active and this tab is still current, so a load overtaken by another tab is
					// not shown.
					return gameObject.activeSelf && currentTab == index;
				});
		} else if (_contentPanel.childCount == 1) {
			// reassign object if panel wasn't recreated, but object was changed
			(_contentPanel.GetChild(0).GetComponent<View>()).Recreate(param);
		}
        // Recorded on every call, including ones that only recreate the existing view.
        _currentTabName = prefab;
    }

	protected virtual void OnContentViewShown(View view) {
		// do nothing
	}

    public void ShowTab(int tab) {
        _tabs.SetCurrent(tab, false);
    }

    /// <summary>
    /// A negative current tab means none is selected yet, so the default tab is selected. Otherwise
    /// the current tab is rerun directly so its view receives the new object.
    /// </summary>
    protected override void ApplyObject(object obj) {
        int tab = currentTab >= 0 ? currentTab : GetDefaultTab();
        
        if (tab != currentTab) {
            ShowTab(tab);
        } else {
            OnTabChanged(_tabs.GetButton(currentTab), currentTab);
        }
    }

    protected virtual int GetDefaultTab() {
        return 0;
    }

    public override void Refresh(object obj) {
        OnTabChanged(_tabs.GetButton(_tabs.current), _tabs.current);
    }

    public void SetTabEnabled(int index, bool enabled) {
		_tabs.SetTabEnabled(index, enabled);
    }

    public override void SetTitle(string title) {
        _title.text = title;
    }

    public int currentTab {
        get {
            return _tabs.current;
        }
	}

	protected abstract string GetContentPrefab(int tabIndex);
	
	protected virtual object GetObjectForTab(int tabIndex) {
		return _object;
	}

}
