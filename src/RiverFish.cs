/*
 * Fish that jumps every 120 seconds after a serialized initial delay. Each jump plays FishJump,
 * then 0.9 seconds later emits a splash and a sound.
 */
using System;
using UnityEngine;

public class RiverFish : MonoBehaviour
{
    [SerializeField] private float _delay;

    private Animator _fishAnimator;
    private ParticleSystem _waterParticles;

    public void Awake()
    {
        _fishAnimator = GetComponent<Animator>();
        _waterParticles = GetComponentInChildren<ParticleSystem>();

        InvokeRepeating("FishJump", _delay,  120f);
    }

    private void FishJump()
    {
        _fishAnimator.Play("FishJump");

        Invoke("EmitParticles", 0.9f);
    }

    private void EmitParticles()
    {
        // The integer range gives 10 to 39 particles.
        _waterParticles.Emit(UnityEngine.Random.Range(10,40));

        SoundManager.instance.Play("waterSplash", gameObject);
    }
}
