/*
 * Starts this object's particle system whenever the component is enabled, in both edit and play
 * mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParticleAutoEmiter : MonoBehaviour
{
    private void OnEnable()
    {
        GetComponent<ParticleSystem>().Play();
    }
}
