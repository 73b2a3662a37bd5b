using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On-screen wheel turned by dragging around its centre, up to MAX_ANGLE either way; released, it
/// springs back to the middle. onTurn gets the angle scaled to the vehicle's wheel range, clockwise
/// positive.
/// </summary>
public class SteeringWheel : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    const float MAX_ANGLE = 120f;
    const float RETURN_SPEED = 360f;

    public Func<float, float> onTurn;

    float _angle;
    float _lastPointerAngle;
    bool _held;

    public void OnPointerDown(PointerEventData eventData)
    {
        _held = true;
        _lastPointerAngle = GetPointerAngle(eventData.position);
    }

    public void OnDrag(PointerEventData eventData)
    {
        float pointerAngle = GetPointerAngle(eventData.position);
        // Pointer angles grow counter-clockwise, so the clockwise turn is last minus current.
        float delta = Mathf.DeltaAngle(pointerAngle, _lastPointerAngle);
        _lastPointerAngle = pointerAngle;
        SetAngle(Mathf.Clamp(_angle + delta, -MAX_ANGLE, MAX_ANGLE));
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _held = false;
    }

    void Update()
    {
        if (!_held && _angle != 0f)
        {
            SetAngle(Mathf.MoveTowards(_angle, 0f, RETURN_SPEED * Time.deltaTime));
        }
    }

    void OnDisable()
    {
        _held = false;
        if (_angle != 0f)
        {
            SetAngle(0f);
        }
    }

    float GetPointerAngle(Vector2 screenPosition)
    {
        Vector2 direction = screenPosition - Utils.GetScreenRect(transform as RectTransform).center;
        return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
    }

    void SetAngle(float angle)
    {
        _angle = angle;
        transform.localEulerAngles = new Vector3(0f, 0f, -angle);
        if (onTurn != null)
        {
            onTurn(angle / MAX_ANGLE * ControlledVehicle.MAX_WHEEL_TURN_ANGLE);
        }
    }
}
