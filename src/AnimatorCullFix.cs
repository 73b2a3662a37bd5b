/*
 * Ties an Animator's enabled flag to whether a renderer is visible to a camera. The animator is
 * switched off when the renderer leaves view and set back to visibleValue when it returns. Attach
 * adds or reuses the component on the renderer's object, and Start finds a missing animator and
 * sets its first state.
 */
using System;
using UnityEngine;

public class AnimatorCullFix : RendererVisibilityCallback
{
    public Animator animator;
    /// <summary>
    /// When false, the animator stays disabled even after the renderer becomes visible again.
    /// </summary>
    public bool visibleValue = true;

    public event Action onAnimatorEnabled = delegate
    {
    };

    public static AnimatorCullFix Attach(Renderer renderer, Animator animator)
    {
        AnimatorCullFix fix = renderer.gameObject.GetOrAddComponent<AnimatorCullFix>();
        // Only the first Attach assigns an animator; later calls on the same object return the
        // existing component unchanged.
        if (fix.animator == null)
        {
            fix.animator = animator;
            fix.animator.enabled = renderer.isVisible;
        }
        return fix;
    }

    protected override void Start()
    {
        base.Start();
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        if (_renderer != null && animator != null)
        {
            animator.enabled = _renderer.isVisible;
        }

        if (animator != null)
        {
            animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
        }
    }

    protected override void OnBecameInvisible()
    {
        base.OnBecameInvisible();
        animator.enabled = false;
    }

    protected override void OnBecameVisible()
    {
        base.OnBecameVisible();
        animator.enabled = visibleValue;
        if (animator.enabled)
        {
            onAnimatorEnabled();
        }
    }
}
