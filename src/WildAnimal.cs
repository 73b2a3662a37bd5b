/*
 * A wild animal that may carry a pooled treasure item and plays occasional extra animations when
 * its animator has more than two layers. When clicked while idle, it starts moving and speaks. On
 * disable, it tells the wildlife controller to drop it and returns its treasure to the pool.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class WildAnimal : Animal
{
    protected WildAnimalTreasure _bonusItem;

    protected override void OnGamePostLoad()
    {
        base.OnGamePostLoad();
        if (isAnimatorEnabled && _animator.layerCount > 2)
        {
            // First call after 5 seconds, then every 5 seconds.
            InvokeRepeating("AnimateAdditionalBehaviour", 5f, 5f);
        }
    }

    public void AttachTreasure(Reward reward)
    {
        Transform bonusItemParent = transform.Find("BirdWrapper/ItemSpawnPoint");
        ObjectPool.GetObjectAsync<GameObject>(Prefabs.OBJECT_WILD_ANIMAL_TREASURE, delegate(GameObject obj)
        {
            var comp = obj.GetComponent<WildAnimalTreasure>();
            comp.SetReward(reward);
            obj.transform.SetParent(bonusItemParent.transform, false);
            obj.GetComponent<Rigidbody>().MovePosition(bonusItemParent.position);
            // The treasure is recorded only when the pool delivers it, so bonusItem stays null
            // until then.
            _bonusItem = comp;
        });
    }

    private void AnimateAdditionalBehaviour()
    {
        if (isAnimatorEnabled)
        {
            // The integer Range excludes its max, so this is 0 or 1; the reset a second later sets
            // -1.
            int number = UnityEngine.Random.Range(0, 2);
            _animator.SetInteger("AdditionalAnimationNumber", number);
            Invoke("ResetAdditionalAnimationNumber", 1f);
        }
    }

    private void ResetAdditionalAnimationNumber()
    {
        if (isAnimatorEnabled)
        {
            _animator.SetInteger("AdditionalAnimationNumber", -1);
        }
    }

    public override bool OnClick(PointerEventData eventData)
    {
        if (!movement.isMoving)
        {
            movement.StartMoving(0f);
            SpeakSound();
            // True signals the click was handled; an animal already moving ignores it.
            return true;
        }
        return false;
    }

    protected override Pair<float, float> GetSoundInterval()
    {
        return new Pair<float, float>(10f, 5f);
    }

    protected virtual void OnDisable()
    {
        // Removing itself from the controller's lists frees a slot under that species' cap.
        WildLifeController.instance.OnDestroyAnimal(this);
        if (_bonusItem != null)
        {
            ObjectPool.Dispose(_bonusItem.gameObject);
            _bonusItem = null;
        }
    }

    protected override bool ShouldPlayClickSound()
    {
        // Clicks call SpeakSound in OnClick instead of the generic click sound.
        return false;
    }

    public WildAnimalTreasure bonusItem { get { return _bonusItem; } }

}
