/*
 * Keeps a world-space panel hovering above its object. ApplyObject snaps the panel to its anchor
 * and starts a coroutine that repositions it at the end of every frame while it is active, adding
 * a sine bob. OnDisable stops the coroutine.
 */
using System.Collections;
using UnityEngine;

public class FloatingBubble : WorldSpacePanel
{
    Coroutine _hoverRoutine;

    [SerializeField]
    float _hoverAmplitude = 0.2f;
    
    [SerializeField]
    float _hoverSpeed = 5f;
    
    float _anchorOffset = 1.5f;

    float scaledHoverAmplitude
    {
        get
        {
            return UIController.PixelsToCanvas(Utils.CmToPx(_hoverAmplitude), canvas);
        }
    }

    protected virtual Transform GetAnchor(object contextObject)
    {
        return (contextObject as Component).transform;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (_hoverRoutine != null)
        {
            StopCoroutine(_hoverRoutine);
        }
    }

    IEnumerator TrackPosition()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        yield return wait;

        while (gameObject.activeSelf)
        {
            StickToAnchor();
            yield return wait;
        }
    }

    void StickToAnchor()
    {
        Transform anchor = GetAnchor(_object);
        // A null anchor leaves the bubble where it is for that frame.
        if (anchor != null)
        {
            Vector3 wp = UIController.WorldToCanvasPoint(anchor.position + Vector3.up * _anchorOffset, canvas);
            // With the defaults, the offset swings by ±0.2 cm converted to canvas units, with a
            // period of 2π/5 ≈ 1.26 s.
            wp.y += Mathf.Sin(Time.time * _hoverSpeed) * scaledHoverAmplitude / canvas.scaleFactor;
            transform.position = wp;
        }
    }

    protected override void ApplyObject(object obj)
    {
        StickToAnchor();
        _hoverRoutine = StartCoroutine(TrackPosition());
    }

    public FloatingBubble SetAnchorOffset(float offset)
    {
        _anchorOffset = offset;
        return this;
    }

    public FloatingBubble SetIgnoreGlobalBehaviour(bool ignore)
    {
        ignoreGlobalBehaviour = ignore;
        return this;
    }

    public FloatingBubble SetDismissOutside(bool dismissOutside)
    {
        this.dismissOutside = dismissOutside;
        return this;
    }
}
