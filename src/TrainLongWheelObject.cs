/*
 * Copies a reference transform's position onto this object whenever UpdatePos is called.
 */
using UnityEngine;

public class TrainLongWheelObject : MonoBehaviour
{
    [SerializeField]
    private Transform _posReferenceObj;

    public void UpdatePos()
    {
        transform.position = _posReferenceObj.position;
    }
}
