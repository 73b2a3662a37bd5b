/*
 * Wagon of the station train that shows or removes a pooled box of goods depending on whether it
 * is marked empty. On Awake it gives itself a static square shadow.
 */
using UnityEngine;

public class TrainWagon : MonoBehaviour
{
    private GameObject _boxes;
    private bool _isEmpty;

    private void Awake()
    {
        Utils.ApplyStaticShadow(transform.Find("Shadow"), Prefabs.SHADOW_SQUARE);
    }

    public void SetEmpty(bool isEmpty)
    {
        _isEmpty = isEmpty;

        if (isEmpty && _boxes != null)
        {
            ObjectPool.Dispose(_boxes);
        }
        else if (!isEmpty)
        {
            // The boxes prefab is loaded asynchronously and attached with SetParent(transform,
            // false), so its local position and rotation are taken relative to the wagon.
            ObjectPool.GetObjectAsync<GameObject>("Prefabs/Buildings/TrainStation/WagonBoxes", (o) =>
            {
                _boxes = o;
                _boxes.transform.SetParent(transform, false);
            },
            (go) => !isEmpty);
        }
    }

    public bool isEmpty
    {
        get
        {
            return _isEmpty;
        }
    }
}
