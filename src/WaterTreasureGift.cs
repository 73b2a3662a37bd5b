/*
 * A chest that grants its reward on the first click where it can be collected, then removes
 * itself. It takes its generators from TreasureChestsManager, and OnRespawn resets the step
 * counter and collected types for reuse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

public class WaterTreasureGift : TreasureChest {
  private Reward _reward;

  protected override List<ChestRewardGenerator> CreateRewardGenerators() {
    return TreasureChestsManager.GetRewardsForChest(GetType());
  }

  protected override string GetSpawnSoundKey() {
    return null;
  }

  public override bool OnClick(PointerEventData eventData) {
    if (_stepCounter < stepCount) {
      if (_stepCounter == -1) {
        _stepCounter++;
        _animator.Play("Open");
      }

      _animator.Play("GetTreasure");
      // The reward is regenerated on every click. After a full-storage alert the counter stays at
      // 0, so the next click tries a new reward.
      _reward = Generate(_stepCounter, (t) => !_collectedTypes.Contains(t));
      if (_stepCounter == 0) {
        if (reward.CanCollect()) {
          _reward.Collect();
          _stepCounter++;
          Dispose();
        } else {
          UIController.instance.ShowStorageFullAlert(reward.items[0]);
        }
      }
    }
    return true;
  }

  protected override void OnRespawn() {
    _stepCounter = -1;
    _collectedTypes.Clear();
    OverrideRewardGenerators(null);
  }

  /// <summary>
  /// Hides the shadow and emits particles after 0.9 seconds, and returns the object to the pool
  /// after 2.
  /// </summary>
  protected override void Dispose() {
    _animator.SetBool("Empty", true);
    _animator.Play("GetTreasure");
    Invoke(() => {
      _groundParticles.Emit(10);
      transform.Find("Shadow").gameObject.SetActive(false);
    }, 0.9f);

    sourceObject.OnTreasureCollected();
    Events.Trigger(GameEvent.Type.TREASURE_CHEST_COLLECTED, this);
    ObjectPool.Dispose(gameObject, 2f);
  }

  public Reward reward {
    get {
      return _reward;
    }
  }
}
