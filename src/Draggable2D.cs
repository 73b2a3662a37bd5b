/*
 * Moves an object with the mouse while a pointer is held on it. OnPointerDown records the parent
 * and the start positions, and Update then adds the mouse's movement since the press to the start
 * position. PutBack lets subclasses restore the recorded parent and position.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public abstract class Draggable2D : MonoBehaviour , IPointerDownHandler , IPointerUpHandler
{
    private Transform _parent = null ;
    private bool _mouseDown = false ;
    private Vector3 _startMousePos ;
    private Vector3 _startPos ;

    public virtual void OnPointerDown( PointerEventData ped ) {
        _parent = transform.parent.transform;
        _mouseDown = true;
        _startPos = transform.position;
        _startMousePos = Input.mousePosition;
    }

    public virtual void OnPointerUp( PointerEventData ped ) {
        _mouseDown = false;
    }

    protected void PutBack() {
        transform.SetParent(_parent,true);
        transform.position = _startPos;
    }
    void Update() {
        if ( _mouseDown ) {
            var mousePos = Input.mousePosition;
            var diff = mousePos - _startMousePos;
            // Example: pressed at mouse (100,50) with the object at (300,200); a mouse at (130,40)
            // puts the object at (330,190).
            var pos = _startPos + diff;
            transform.position = pos;
        }
    }
}
