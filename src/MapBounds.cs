using UnityEngine;

/// <summary>
/// Returns objects that enter the map border trigger to the pool.
/// </summary>
public class MapBounds : MonoBehaviour
{
    [SerializeField]
    private LayerMask _ignoreMask;

    /// <summary>
    /// Unity message.
    /// </summary>
    private void OnTriggerEnter(Collider collider)
    {
        // The camera and any object whose layer bit is set in the ignore mask stay; everything
        // else touching the border is handed to the pool.
        if (!collider.CompareTag("MainCamera") && (_ignoreMask & (1 << collider.gameObject.layer)) == 0)
        {
            ObjectPool.Dispose(collider.gameObject, 0f);
        }
    }
}
