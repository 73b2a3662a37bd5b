/*
 * Base for HUD indicators that react to product counts with an animator clip or a bounce, plus
 * particles and a per-frame update loop. Animate raises onAnimationStart when idle, stops any
 * running animation, lets the subclass apply the count, and plays the effect. It then starts a
 * coroutine that calls UpdateAnimation each frame. The loop runs until StopAnimation clears the
 * flag and raises onAnimationEnd.
 */
using System;
using System.Collections;
using UnityEngine;

public abstract class Indicator : MonoBehaviour
{
    [SerializeField] protected Animator _animator;
    [SerializeField] private Transform _animationTarget;
    private TransformInterpolator _bounceInterpolator;
    private bool _animating;
    private Coroutine _updater;
    [SerializeField] protected ParticleSystem _particles;

    /// <summary>
    /// The events start with empty handlers, so invoking them needs no null check.
    /// </summary>
    public event Action<Indicator> onAnimationStart = a => { };
    public event Action<Indicator> onAnimationEnd = a => { };

    public bool animating
    {
        get { return _animating; }
    }

    public Transform animationTarget
    {
        get { return _animationTarget; }
    }

    protected virtual void Awake()
    {
        if (_animationTarget == null)
        {
            _animationTarget = transform;
        }

        if (_animator == null)
        {
            _animator = _animationTarget.GetComponentInChildren<Animator>();
        }

        if (_particles == null)
        {
            _particles = GetComponentInChildren<ParticleSystem>();
        }
    }

    public void Animate(ProductCount pc)
    {
        if (!CanAnimate())
        {
            return;
        }

        if (!_animating)
        {
            OnAnimationStart();
        }

        // When already animating, this raises onAnimationEnd and ends the old coroutine and bounce
        // before the new count is applied.
        StopAnimation();

        AnimateIndicator(pc);
        // Particles play only for positive counts.
        PlayAnimation(pc.count > 0);

        _animating = true;
        _updater = StartCoroutine(Updater());
    }

    public void PlayAnimation(bool withParticles)
    {
        if (_animator)
        {
            _animator.Play("IncrementValue");
        }
        else
        {
            _bounceInterpolator =
                new TransformInterpolator(_animationTarget, new BounceInterpolator(), 0.3f);
            // Without an Animator, the target is scaled to 1.15 times with a BounceInterpolator
            // over 0.3 seconds.
            _bounceInterpolator.TransformScale(Vector3.one * 1.15f, 0f);
        }

        if (_particles)
        {
            if (withParticles)
            {

                _particles.Play();
            }
        }
    }

    protected virtual bool CanAnimate()
    {
        return gameObject.activeInHierarchy;
    }

    private IEnumerator Updater()
    {
        // Skips one frame, so UpdateAnimation first runs on the frame after Animate.
        yield return null;
        while (_animating)
        {
            UpdateAnimation();
            yield return null;
        }
    }

    public virtual void StopAnimation()
    {
        if (_animating)
        {
            _animating = false;

            if (_updater != null)
            {
                StopCoroutine(_updater);
            }

            if (_bounceInterpolator != null && _bounceInterpolator.isTransforming)
            {
                _bounceInterpolator.Finish();
            }

            onAnimationEnd(this);
        }
    }

    protected virtual void OnAnimationStart()
    {
        onAnimationStart(this);
    }

    public abstract void Reset();

    protected abstract void AnimateIndicator(ProductCount pc);

    protected abstract void UpdateAnimation();
}
