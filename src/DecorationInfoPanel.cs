/*
 * Floating panel with only a bottom bar of two buttons that store or rotate the decoration it is
 * applied to. ApplyObject keeps the decoration and hides the rotate button when the decoration
 * cannot rotate. It also starts a per-frame coroutine that keeps the panel pinned to the
 * decoration on screen while the panel is active.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup panel showing a list of available actions for currently selected decorations.
/// </summary>
public class DecorationInfoPanel : FloatingPanel
{
    private Decoration _decoration;

    private Button _buttonStore;
    private Button _buttonRotate;

    protected override Transform CreateContentView()
    {
        // No content for this one, we only have bottom part
        return null;
    }

    protected override Transform CreateBottomContentView()
    {
        Transform t = ObjectPool.GetObject<GameObject>("Prefabs/UI/Floating/DecorationPanelContent").transform;
        _buttonStore = t.Find("ButtonStorage").GetComponent<Button>();
        _buttonRotate = t.Find("ButtonRotate").GetComponent<Button>();

        // The buttons are wired once, when the bottom view is built, and act on whichever
        // decoration was applied last.
        _buttonStore.onClick.SetListener(StoreDecoration);
        _buttonRotate.onClick.SetListener(RotateDecoration);

        return t;
    }

    protected override void ApplyObject(object obj)
    {
        _decoration = obj as Decoration;

        // Relies on CreateBottomContentView having already filled _buttonRotate.
        _buttonRotate.gameObject.SetActive(_decoration.CanRotate());

        base.ApplyObject(obj);
        StartCoroutine(TrackPosition());
    }

    protected override void Focus(object obj, bool positionChanged) { }

    protected override RecyclerAdapter GetAdapter(int category)
    {
        return null;
    }

    private void OnClick(int index, ListItem item)
    {
        if (index == 0)
        {
            StoreDecoration();
        }
        else
        {
            RotateDecoration();
        }
    }

    private void RotateDecoration()
    {
        _decoration.Rotate();
    }

    private void StoreDecoration()
    {
        _decoration.Store();

        Dismiss();
    }

    private IEnumerator TrackPosition()
    {
        while (gameObject.activeSelf)
        {
            // Waits a frame first, then re-anchors the panel and clamps it to the screen.
            yield return null;

            Vector3 anchor = focusedObject.transform.position;
            StickToAnchor(anchor);
            FitOnScreen();
        }
    }
}
