/*
 * Fires the Focus trigger on a child Animator when the object is clicked. With
 * enableAnimatorOnDemand set, Awake switches the animator off, and each click turns it on for the
 * trigger and hands DisableAnimator to Invoke to switch it off again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickReaction : ClickableComponent
{
    Animator _animator;

    public bool enableAnimatorOnDemand;

    protected override void Awake()
    {
        base.Awake();

        _animator = GetComponentInChildren<Animator>();

        if (_animator)
        {
            MeshRenderer renderer = _animator.GetComponentInChildren<MeshRenderer>();

            if (renderer != null)
            {
                // In on-demand mode the culler's visibleValue is set false along with the
                // animator, so both start in the switched-off state.
                var culler = AnimatorCullFix.Attach(renderer, _animator);

                if (enableAnimatorOnDemand)
                {
                    culler.visibleValue = false;
                    _animator.enabled = false;
                }
            }   
        }
    }

    public override bool OnClick(PointerEventData eventData)
    {
        OnClickReaction();

        return true;
    }

    public void OnClickReaction()
    {
        if (_animator)
        {
            if (enableAnimatorOnDemand)
            {
                _animator.enabled = true;

                Invoke(DisableAnimator, 1f);
            }

            _animator.SetTrigger("Focus");
        }
    }

    void DisableAnimator()
    {
        // The animator may be destroyed before the delayed call runs; Unity's bool check on the
        // object returns false then.
        if (_animator)
        {
            _animator.enabled = false;
        }
    }
}
