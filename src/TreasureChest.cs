/*
 * Clickable, pooled chest that hands out rewards step by step from a list of reward generators.
 * _stepCounter drives it: the first click opens the chest, each later click asks the generator at
 * the current index for a reward, collects it if storage has room and advances, and reaching the
 * generator count disposes the chest. Types already collected are excluded through the filter
 * passed to the generators. The counter and collected type names are saved, and after loading
 * OnGameLoaded restores the open or emptied look.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class TreasureChest : ClickableComponent, SerializableObject
{
    protected ParticleSystem _dustParticles;
    protected ParticleSystem _groundParticles;
    protected ParticleSystem _glowParticles;
    protected Animator _animator;
    protected List<ChestRewardGenerator> _rewardGenerators;
    public MapObject sourceObject;
    /// <summary>
    /// -1 while closed, 0 to stepCount - 1 as the index of the next generator, stepCount once
    /// emptied.
    /// </summary>
    protected int _stepCounter = -1;
    protected List<Type> _collectedTypes = new List<Type>();

    public int stepCount => _rewardGenerators.Count;

    /// <summary>
    /// The prefab is found by the chest class name; OnRespawn runs before the callback so the
    /// caller gets a reset chest.
    /// </summary>
    public static void Spawn(Type type, Action<TreasureChest> callback)
    {
        ObjectPool.GetObjectAsync<GameObject>("Prefabs/Objects/TreasureChests/" + type.Name, obj =>
        {
            TreasureChest chest = obj.GetComponent<TreasureChest>();
            chest.OnRespawn();
            callback(chest);
        });
    }

    public static TreasureChestImage GetImage(Type chestType)
    {
        GameObject go = ObjectPool.GetObject<GameObject>(string.Format("Prefabs/UI/{0}Image", chestType.Name));
        go.SetActive(true);
        return go.GetComponent<TreasureChestImage>();
    }

    /// <summary>
    /// Only the first child is returned to the pool before the new image is parented.
    /// </summary>
    public static TreasureChestImage SetImage(Type chestType, Transform transform)
    {
        if (transform.childCount > 0)
        {
            ObjectPool.Dispose(transform.GetChild(0).gameObject, 0f);
        }
        TreasureChestImage image = GetImage(chestType);
        image.transform.SetParent(transform, false);
        return image;
    }

    protected override int GetInitStepsCount()
    {
        return 1;
    }

    protected override IEnumerator Initialize()
    {
        _dustParticles = transform.Find("DropDust").GetComponent<ParticleSystem>();
        _groundParticles = transform.Find("GroundParticles").GetComponent<ParticleSystem>();
        // ChestWrapper is optional, so _glowParticles may stay unset; subclasses that emit glow
        // depend on it.
        if (transform.Find("ChestWrapper") != null)
        {
            _glowParticles = transform.Find("ChestWrapper").GetComponentInChildren<ParticleSystem>();
            // Correct lid offset
            Transform lidReference = transform.Find("ChestWrapper/LidRef");
            if (lidReference != null)
            {
                Transform lid = transform.Find("ChestWrapper/LidWrapper");
                lid.position = lidReference.position;
            }
        }
        _animator = GetComponentInChildren<Animator>();

        _rewardGenerators = CreateRewardGenerators();

        Utils.ApplyStaticShadow(transform.Find("Shadow"), Prefabs.SHADOW_SQUARE_FLAT_SMALL);

        yield return null;
    }

    private void OnEnable()
    {
        // Dust bursts 0.5 s after each enable, and the dust system is passed to ObjectPool.Dispose
        // with a 3 s delay.
        Invoke(new Action(() =>
        {
            _dustParticles.Emit(30);
            ObjectPool.Dispose(_dustParticles, 3f);
        }), 0.5f);
    }

    protected override void OnGameLoaded()
    {
        base.OnGameLoaded();
        if (gameObject.activeSelf)
        {
            // Restores the look after state was read: an opened chest reopens without the open
            // sound, an emptied one is disposed.
            if (_stepCounter >= 0 && _stepCounter < stepCount)
            {
                OnOpen();
            }
            else if (_stepCounter == stepCount)
            {
                Dispose();
            }
        }
    }

    public void OverrideRewardGenerators(List<ChestRewardGenerator> generators)
    {
        if (generators != null)
        {
            _rewardGenerators = generators;
        }
        else
        {
            _rewardGenerators = CreateRewardGenerators();
        }
    }

    protected abstract List<ChestRewardGenerator> CreateRewardGenerators();

    protected virtual Reward Generate(int step, Predicate<Type> filter)
    {
        return _rewardGenerators[step].Generate(filter);
    }

    /// <summary>
    /// With two generators: click one opens and sets 0, click two collects from generator 0 and
    /// sets 1, click three collects from generator 1, reaches 2 and disposes.
    /// </summary>
    public override bool OnClick(PointerEventData eventData)
    {
        if (_stepCounter < stepCount)
        {
            if (_stepCounter == -1)
            {
                OnOpen();
                _stepCounter++;
            }
            else
            {
                _animator.Play("GetTreasure");
                Reward reward = Generate(_stepCounter, t => !_collectedTypes.Contains(t));
                if (reward == null)
                {
                    // A null reward ends the chest at once.
                    _stepCounter = stepCount;
                }
                else if (reward.CanCollect())
                {
                    // Only the first item is logged, and only for special products and farm tools.
                    if (typeof(SpecialProduct).IsAssignableFrom(reward.items[0].type) || typeof(FarmTool).IsAssignableFrom(reward.items[0].type))
                        MyGameAnalytics.LogResourceGet(reward.items[0], MyGameAnalytics.RESOURCE_FLOW_WAY.TreasureChest);
                    _collectedTypes.AddRange(reward.items.Select(i => i.type));
                    reward.Collect();
                    _stepCounter++;
                }
                else
                {
                    // The counter is not advanced, so the next click draws a new reward for the
                    // same step.
                    UIController.instance.ShowStorageFullAlert(reward.items[0]);
                }
            }
            if (_stepCounter == stepCount)
            {
                Dispose();
            }
        }
        return true;
    }

    protected virtual void OnOpen()
    {
        _animator.Play("Open");
        if (_stepCounter == -1)
        {
            SoundManager.instance.Play("chestOpen", gameObject, false, false);
        }
    }

    protected abstract string GetSpawnSoundKey();

    /// <summary>
    /// Resets the counter, collected types and generators so a pooled chest starts closed.
    /// </summary>
    protected virtual void OnRespawn()
    {
        _stepCounter = -1;
        _collectedTypes.Clear();
        OverrideRewardGenerators(null);
        Invoke(new Action(() => SoundManager.instance.Play(GetSpawnSoundKey(), gameObject, false, false)), 0.3f);
        transform.Find("ChestWrapper/Gems").gameObject.SetActive(true);
    }

    protected virtual void Dispose()
    {
        _animator.SetBool("Empty", true);
        transform.Find("ChestWrapper/Gems").gameObject.SetActive(false);
        transform.Find("Shadow").gameObject.SetActive(false);
        Invoke(new Action(() =>
        {
            _groundParticles.Emit(10);
        }), 0.9f);
        sourceObject.OnTreasureCollected();
        Events.Trigger(GameEvent.Type.TREASURE_CHEST_COLLECTED, this);
        SoundManager.instance.Play("chestClose", gameObject, false, false);
        ObjectPool.Dispose(gameObject, 2f);
    }

    /// <summary>
    /// Exactly _stepCounter names follow the counter, padded with empty strings when fewer types
    /// were collected, so ReadState reads the same count back; -1 or 0 writes none.
    /// </summary>
    public void WriteState(ES2Writer writer)
    {
        writer.Write(_stepCounter);
        for (int i = 0; i < _stepCounter; i++)
        {
            writer.Write(i < _collectedTypes.Count ? _collectedTypes[i].Name : string.Empty);
        }
    }

    /// <summary>
    /// Appends to _collectedTypes without clearing it, resolving the short type names with
    /// Type.GetType.
    /// </summary>
    public void ReadState(StateReader reader)
    {
        _stepCounter = reader.Read<int>();
        for (int i = 0; i < _stepCounter; i++)
        {
            _collectedTypes.Add(Type.GetType(reader.Read<string>()));
        }
    }
}
