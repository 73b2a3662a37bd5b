/*
 * Tracks product counts per type in two maps. The bank accumulates counts that AnimateCollect
 * plays as a reward animation before emptying. The confirmation map holds counts until Confirm
 * subtracts them, and RestoreUnconfirmed collects whatever is still pending.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProductBank
{
    /// <summary>
    /// The timestamp is set once at construction, so amounts merged in later through
    /// KeepUntilConfirm keep the first entry's time.
    /// </summary>
    private class ConfirmAwait
    {
        public ProductCount pc;
        public DateTime timestamp;

        public ConfirmAwait(ProductCount pc)
        {
            this.pc = pc;
            this.timestamp = Utils.CurrentTime();
        }

        public void Collect()
        {
            // Collects only if at least TIME_INTERVAL seconds have passed since the entry was
            // created.
            if ((Utils.CurrentTime() - this.timestamp).TotalSeconds >= TIME_INTERVAL)
            {
                this.pc.product.Collect(this.pc.count);
            }
        }
    }

    public const float TIME_INTERVAL = 1.0f;

    private Dictionary<Type, ProductCount> _bank = new Dictionary<Type, ProductCount>();
    private Dictionary<Type, ConfirmAwait> _confirmationMap = new Dictionary<Type, ConfirmAwait>();

    public void Add(ProductCount pc)
    {
        this.Add(pc, _bank);
    }

    /// <summary>
    /// A repeated type is merged with ProductCount's + operator; the first arrival is stored as
    /// passed.
    /// </summary>
    private void Add(ProductCount pc, Dictionary<Type, ProductCount> dict)
    {
        if (dict.ContainsKey(pc.type))
        {
            dict[pc.type] += pc;
        }
        else
        {
            dict[pc.type] = pc;
        }
    }

    public int GetCount(Type type)
    {
        int count = 0;
        if (_bank.ContainsKey(type))
        {
            // A type that has never been added reads as 0.
            count = _bank[type].count;
        }
        return count;
    }

    public void AnimateCollect()
    {
        Reward reward = new Reward(_bank.Values);
        UIController.hudItemAnimator.AnimateReward(
            reward,
            new Vector3(Screen.width / 2, Screen.height / 2, 0) /* center */,
            false /* convert to screen position */,
            OnCollectAnimationShown);
        // The bank is emptied right after the animation is started, so later Adds begin from zero.
        _bank.Clear();
    }

    public void KeepUntilConfirm(ProductCount pc)
    {
        if (_confirmationMap.ContainsKey(pc.type))
        {
            _confirmationMap[pc.type].pc += pc;
        }
        else
        {
            _confirmationMap[pc.type] = new ConfirmAwait(pc);
        }
    }

    public void Confirm(ProductCount pc)
    {
        if (_confirmationMap.ContainsKey(pc.type))
        {
            ConfirmAwait confirmAwait = _confirmationMap[pc.type];
            confirmAwait.pc -= pc;
            // The entry is dropped once confirmations reach or pass the pending count.
            if (confirmAwait.pc.count <= 0)
            {
                _confirmationMap.Remove(pc.type);
            }
        }
    }

    public void RestoreUnconfirmed()
    {
        // Entries younger than TIME_INTERVAL are not collected, but Clear still removes them.
        foreach (ConfirmAwait await in _confirmationMap.Values)
        {
            await.Collect();
        }
        _confirmationMap.Clear();
    }

    public void ResetUnconfirmed()
    {
        _confirmationMap.Clear();
    }

    private void OnCollectAnimationShown(ProductCount pc, Vector3 position)
    {
        // Shows "+count" at the position passed by the animator, in a 12-point font.
        ToastMessage.Create(
            string.Format("+{0}", pc.count),
            (ToastMessage t) => 
            { 
                t.fontSize = 12; 
                t.Show(position);
                return;
            });
    }
}
