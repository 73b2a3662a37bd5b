/*
 * Bursts of colored particles from child particle systems, fired six times over 2.2 seconds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Fireworks : MonoBehaviour
{
    private List<ParticleSystem> _particles;

    private void Start()
    {
        _particles = GetComponentsInChildren<ParticleSystem>().OfType<ParticleSystem>().ToList();
    }

    public void Fire()
    {
        SoundManager.instance.Play("fireworks");
        Invoke("EmitParticles", 0);
        Invoke("EmitParticles", 0.6f);
        Invoke("EmitParticles", 0.9f);
        Invoke("EmitParticles", 1.5f);
        Invoke("EmitParticles", 1.6f);
        Invoke("EmitParticles", 2.2f);
    }

    private void EmitParticles()
    {
        // Each burst uses a randomly chosen system and removes it from the list, so systems are
        // not reused until all have fired and the list is rebuilt from the children.
        if (_particles.Count <= 0)
        {
            _particles = GetComponentsInChildren<ParticleSystem>().OfType<ParticleSystem>().ToList();
        }

        int departureIndex = Random.Range(0, _particles.Count);
        ParticleSystem particle = _particles[departureIndex];
        particle.GetComponent<Renderer>().material.color = Utils.GetCheerfulColor();
        particle.Emit(50);
        _particles.RemoveAt(departureIndex);
    }
}
