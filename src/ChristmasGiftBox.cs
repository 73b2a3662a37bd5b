/*
 * Chest variant whose reward is shown in a gift panel before it is taken. Clicking opens the box,
 * generates the reward for the current step and asks the UI to show it; CompleteCollect later
 * collects it and disposes the box. Unlike the base chest it adds nothing to the collected types
 * on click and plays no spawn sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class ChristmasGiftBox : TreasureChest
{
    private Reward _reward;

    public Reward reward => _reward;

    protected override List<ChestRewardGenerator> CreateRewardGenerators()
    {
        return TreasureChestsManager.GetRewardsForChest(GetType());
    }

    public virtual Type[] GetItemTypes()
    {
        return new Type[] { typeof(GreenLure), typeof(OrangeLure), typeof(PurpleLure), typeof(RookieRod), typeof(Boat), typeof(Fisherman) };
    }

    protected override string GetSpawnSoundKey()
    {
        return null;
    }

    public override bool OnClick(PointerEventData eventData)
    {
        if (_stepCounter < stepCount)
        {
            if (_stepCounter == -1)
            {
                _stepCounter++;
                _animator.Play("Open");
            }

            _animator.Play("GetTreasure");
            // Every click while at step 0 draws a fresh reward, replacing the one held in _reward.
            _reward = Generate(_stepCounter, t => !_collectedTypes.Contains(t));
            UIController.instance.ShowChristmasGiftPanel(this);
        }
        return true;
    }

    protected override void OnRespawn()
    {
        _stepCounter = -1;
        _collectedTypes.Clear();
        OverrideRewardGenerators(null);
    }
    /// <summary>
    /// The shadow is hidden with the particle burst 0.9 s later, not at once.
    /// </summary>
    protected override void Dispose()
    {
        _animator.SetBool("Empty", true);
        _animator.Play("GetTreasure");
        Invoke(new Action(() =>
        {
            _groundParticles.Emit(10);
            transform.Find("Shadow").gameObject.SetActive(false);
        }), 0.9f);
        sourceObject.OnTreasureCollected();
        Events.Trigger(GameEvent.Type.TREASURE_CHEST_COLLECTED, this);
        ObjectPool.Dispose(gameObject, 2.0f);
    }

    public void CompleteCollect()
    {
        // Only step 0 is handled, so repeated calls collect once.
        if (_stepCounter == 0)
        {
            _reward.Collect();
            _stepCounter++;
            Dispose();
        }
    }
}
