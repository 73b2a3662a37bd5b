/*
 * Flies reward items from a point on screen to their HUD targets. AnimateItem converts the start
 * point to a canvas point and queues the item under that point. Only the first item at a point
 * starts an Animator coroutine, which releases one queued item every 0.1 seconds and deletes the
 * queue once it is empty. Each released item gets a pooled ItemImage that rises to a showcase spot
 * and then flies to the product's target, after which a sound plays and the target's Indicator
 * animates. Finished images return to the pool immediately only when no queue is left; otherwise
 * they wait in a list that is emptied when the last queue finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HUDItemAnimator : LazyMonoBehaviour
{

    private Canvas _canvas;
    /// <summary>
    /// Queues are keyed by the exact canvas start position, so items from the same point share one
    /// queue and one coroutine. A key exists only while its coroutine is still releasing items.
    /// </summary>
    private Dictionary<Vector3, Queue<QueuedAnimation>> _queues = new Dictionary<Vector3, Queue<QueuedAnimation>>();
    private float _defaultDelay = 0.1f;

    private List<ItemImage> _waitingForDispose = new List<ItemImage>();

    protected override void OnGameInitialized()
    {
        base.OnGameInitialized();
        _canvas = UIController.canvas;
    }

    public void AnimateReward(Reward reward, Vector3 position, bool isWorldPoint = false, Action<ProductCount, Vector3> showCallback = null)
    {
        foreach (ProductCount pc in reward.items)
        {
            AnimateItem(pc, position, isWorldPoint, showCallback);
        }
    }

    public Vector3 AnimateItem(ProductCount item, Vector3 start, bool isWorldPoint = false, Action<ProductCount, Vector3> showCallback = null)
    {
        Vector3 position = isWorldPoint ? Camera.main.WorldToScreenPoint(start) : start;
        // Depth is cleared so that the same screen point always yields the same key.
        position.z = 0;
        position = UIController.ScreenToCanvasPoint(position, _canvas);

        // This is checked before GetOrCreateQueue adds the key, so only the call that creates the
        // queue starts a coroutine; later calls just append to it.
        var firstItem = !_queues.ContainsKey(position);

        var queue = GetOrCreateQueue(position);
        // The showcase spot depends on how many items are still waiting, and computing it may also
        // move the spots of items already queued.
        var showcasePos = GenerateShowcasePosition(position, queue);
        queue.Enqueue(new QueuedAnimation(item, position, showcasePos, showCallback));

        if (firstItem)
        {
            StartCoroutine(Animator(position, queue));
        }

        // When few items are waiting, a later call can still shift this spot, and FitOnScreen may
        // move it again before the item is shown.
        return showcasePos;
    }

    private Queue<QueuedAnimation> GetOrCreateQueue(Vector3 key)
    {
        Queue<QueuedAnimation> result;
        if (_queues.ContainsKey(key))
        {
            result = _queues[key];
        }
        else
        {
            result = new Queue<QueuedAnimation>();
            _queues[key] = result;
        }
        return result;
    }

    private IEnumerator Animator(Vector3 key, Queue<QueuedAnimation> queue)
    {
        while (queue.Count > 0)
        {
            // The delay comes before each dequeue, so even the first item appears 0.1 seconds
            // late. Items added during the wait are picked up by the same loop.
            yield return new WaitForSeconds(_defaultDelay);
            QueuedAnimation anim = queue.Dequeue();
            StartAnimation(anim);
        }
        _queues.Remove(key);
        if (_queues.Count == 0)
        {
            // This runs only when no other start point still has a queue.
            OnAllAnimationsStarted();
        }
    }

    private void StartAnimation(QueuedAnimation anim)
    {
        ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_ITEM_IMAGE, delegate (GameObject o)
        {
            o.transform.SetParent(_canvas.transform, false);
            o.transform.position = anim.startPosition;
            o.SetActive(true);

            ProductCount item = anim.product;
            Transform animationTarget = item.product.GetAnimationTarget();

            // While another player's farm is being viewed, items other than coins, gems and
            // generic HUD items fly to the home button instead.
            if (!GameController.playerManager.IsCurrentPlayerMe() && AnimateToHomeIndicator(item.product))
            {
                animationTarget = UIController.hud.homeButton.transform;
            }

            Vector3 showcase = FitOnScreen(anim.showcasePosition);

            // The callback receives the position after screen fitting, which can differ from the
            // value AnimateItem returned.
            if(anim.showCallback != null) anim.showCallback(item, showcase);

            ItemImage itemImage = o.GetComponent<ItemImage>();
            itemImage.StartAnimation(item.product, showcase, animationTarget, () => {

                AnimateIndicator(item, animationTarget);
                OnItemAnimationFinished(itemImage);

            }, item.collectWithSpecialAnimation);
        });
    }

    private bool AnimateToHomeIndicator(Product product)
    {
        return !(product is Coins || product is Gems || product is GenericHUDItem);
    }

    private void OnItemAnimationFinished(ItemImage item)
    {
        //if no other animations are happening it can be destroyed
        if (_queues.Count == 0)
        {
            ObjectPool.Dispose(item.gameObject);
        }
        else
        {
            _waitingForDispose.Add(item);
        }
    }

    private void OnAllAnimationsStarted()
    {
        //dispose old objects
        for (int i = _waitingForDispose.Count - 1; i >= 0; i--)
        {
            ObjectPool.Dispose(_waitingForDispose[i].gameObject);
            _waitingForDispose.RemoveAt(i);
        }
    }

    private void AnimateIndicator(ProductCount productCount, Transform pcTargetObject)
    {
        // Special products other than packed decorations play a sound named "collect" plus their
        // type name; everything else plays the storage sound.
        if (productCount.product is SpecialProduct && !(productCount.product is PackedDecoration))
        {
            SoundManager.instance.Play("collect" + productCount.type.ToString());
        }
        else
        {
            SoundManager.instance.Play("collectToStorage");
        }

        // The search covers the target and its parents; a target with no Indicator gets only the
        // sound.
        Indicator indicator = Utils.GetComponentInParent<Indicator>(pcTargetObject, true);
        if (indicator != null)
        {
            indicator.Animate(productCount);
        }
    }

    private Vector3 GenerateShowcasePosition(Vector3 startPosition, Queue<QueuedAnimation> queue)
    {
        // Every showcase spot starts 50 pixels above the start point.
        startPosition = UIController.TranslateByPixels(startPosition, Vector2.up * 50, _canvas);
        int size = queue.Count;
        if (size == 0)
        {
            return startPosition;
        }
        else if (size < 3)
        {
            // With fewer than three items waiting, the spots form a centred row spotOffset apart.
            // At scale factor 1 (offset 20) with one item waiting, the queued item moves to -10
            // and the new one gets +10. With two waiting, they move to -20 and 0 and the new one
            // gets +20.
            float spotOffset = _canvas.scaleFactor * 20;
            int spot = 0;
            Vector3 newTarget = UIController.TranslateByPixels(startPosition, Vector2.left * (spotOffset / 2 * size), _canvas);
            foreach (QueuedAnimation anim in queue)
            {
                anim.showcasePosition = UIController.TranslateByPixels(newTarget, Vector2.right * spot * spotOffset, _canvas);
                spot++;
            }
            return UIController.TranslateByPixels(newTarget, Vector2.right * spot * spotOffset, _canvas);
        }
        else
        {
            // With three or more waiting, the new item lands at a random offset within ±60 by ±30
            // pixels, and the others stay where they are.
            return UIController.TranslateByPixels(startPosition, new Vector2(RandomOffset(60), RandomOffset(30)), _canvas);
        }
    }

    private Vector3 FitOnScreen(Vector3 canvasPosition)
    {
        Vector3 screenPosition = UIController.CanvasToScreenPoint(canvasPosition, _canvas);

        var iconOffset = _canvas.scaleFactor * 20;

        // An icon too close to a side is shifted rather than clamped. Near the left edge it moves
        // right by twice the margin and up by one margin; near the right edge it moves left and
        // down. For example, at scale 1 a point 5 pixels from the left moves to 45.
        if (screenPosition.x - iconOffset < 0)
        {
            screenPosition.x = screenPosition.x + iconOffset * 2;
            screenPosition.y = screenPosition.y + iconOffset;
        }
        else if (screenPosition.x + iconOffset > Screen.width)
        {
            screenPosition.x = screenPosition.x - iconOffset * 2;
            screenPosition.y = screenPosition.y - iconOffset;
        }

        // The vertical check runs afterwards on its own and can undo part of the upward or
        // downward shift made above.
        if (screenPosition.y - iconOffset < 0)
        {
            screenPosition.y = screenPosition.y + iconOffset * 2;
        }
        else if (screenPosition.y + iconOffset > Screen.height)
        {
            screenPosition.y = screenPosition.y - iconOffset * 2;
        }

        return UIController.ScreenToCanvasPoint(screenPosition, _canvas);
    }

    private float RandomOffset(float range)
    {
        return UnityEngine.Random.Range(-range, range);
    }

    /// <summary>
    /// This is a mutable class so that GenerateShowcasePosition can rewrite the showcase positions
    /// of items that are still queued.
    /// </summary>
    private class QueuedAnimation
    {
        public ProductCount product;
        public Vector3 startPosition;
        public Vector3 showcasePosition;
        public Action<ProductCount, Vector3> showCallback;

        public QueuedAnimation(ProductCount pc, Vector3 startPosition, Vector3 showcasePosition, Action<ProductCount, Vector3> showCallback = null)
        {
            product = pc;
            this.startPosition = startPosition;
            this.showcasePosition = showcasePosition;
            this.showCallback = showCallback;
        }
    }
}
