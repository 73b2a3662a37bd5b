using UnityEngine;


// Flag swaying at the top of the Town Hall building in the city
public class TownHallFlag : MonoBehaviour
{
    private TransformInterpolator _flagSwayer;

    private void SwayFlag()
    {
        Vector3 euler = _flagSwayer.transform.localRotation.eulerAngles;
        // Swings between +10 and -10 degrees. Starting from 0 it goes to 10, and after that each
        // call flips the sign.
        euler.z = euler.z != 0 ? -euler.z : 10;
        _flagSwayer.Transform(Quaternion.Euler(euler), 0);
    }
}
