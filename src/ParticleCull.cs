/*
 * Plays the particle system while the renderer is visible and stops it when the renderer is
 * hidden.
 */
using UnityEngine;

public class ParticleCull : RendererVisibilityCallback
{
    [SerializeField]
    private ParticleSystem _particleSystem;

    void Awake()
    {
        if (_particleSystem == null)
        {
            // With no system assigned, this uses the first particle system found on this object or
            // its children.
            _particleSystem = GetComponentInChildren<ParticleSystem>();
        }
    }

    protected override void OnBecameVisible()
    {
        base.OnBecameVisible();
        if (_particleSystem)
            _particleSystem.Play();
    }

    protected override void OnBecameInvisible()
    {
        base.OnBecameInvisible();

        if (_particleSystem)
            _particleSystem.Stop();
    }

}
