using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Button that keeps giving input while held: one step on press, then after REPEAT_DELAY a step
/// every REPEAT_INTERVAL, ten at a time once held longer than FAST_AFTER.
/// </summary>
public class TouchInputButton : Button
{
    const float REPEAT_DELAY = 0.4f;
    const float REPEAT_INTERVAL = 0.1f;
    const float FAST_AFTER = 2f;
    const float FAST_STEP = 10f;

    /// <summary>
    /// Called with the size of each step.
    /// </summary>
    public Action<float> onSequentialInput;

    Coroutine _repeat;

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        StopRepeat();
        if (IsInteractable())
        {
            _repeat = StartCoroutine(Repeat());
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        StopRepeat();
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        StopRepeat();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        StopRepeat();
    }

    IEnumerator Repeat()
    {
        Dispatch(1f);
        yield return new WaitForSeconds(REPEAT_DELAY);
        float start = Time.unscaledTime;
        while (true)
        {
            Dispatch(Time.unscaledTime - start > FAST_AFTER ? FAST_STEP : 1f);
            yield return new WaitForSeconds(REPEAT_INTERVAL);
        }
    }

    void Dispatch(float step)
    {
        if (onSequentialInput != null)
        {
            onSequentialInput(step);
        }
    }

    void StopRepeat()
    {
        if (_repeat != null)
        {
            StopCoroutine(_repeat);
            _repeat = null;
        }
    }
}
