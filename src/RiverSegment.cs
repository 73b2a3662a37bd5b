/*
 * One river audio object follows the most recently visible segment. A newly visible segment takes
 * the previous segment's single child, or else creates a new AudioSource child if a river sound is
 * defined.
 */
using UnityEngine;

public class RiverSegment : MonoBehaviour {
    static RiverSegment _recent;

    private void OnBecameVisible()
    {
        if (_recent != null && _recent.transform.childCount == 1)
        {
            // Shift existing audio src to the new segment
            _recent.transform.GetChild(0).SetParent(transform, false);
        }
        else if (SoundManager.instance.GetSoundData("river") != null)
        {
            var src = new GameObject();
            src.name = "RiverSound";
            src.AddComponent<AudioSource>();
            src.transform.SetParent(transform, false);
        }
        _recent = this;
    }
}
