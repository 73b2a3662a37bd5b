/*
 * Builds a 12-slot reward wheel and pays out the slot it stops on. The reward list is static, so
 * it is drawn once and kept for later wheels, then shuffled into slots spaced 30 degrees apart. A
 * press starts a spin only while idle with a casino spin held, and the spin is used up when
 * rotation begins. After rotating, the wheel snaps to the nearest slot, maps the angle to a reward
 * index, and on stop pays a jackpot star through the panel or collects the product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WheelOfFortune : Spinnable
{
    const int ITEM_COUNT = 12;

    WheelOfFortunePanel _parent;
    /// <summary>
    /// Static lists, so the rewards picked by the first wheel are reused. OnDestroy disposes and
    /// clears the slots, and each new wheel rebuilds them.
    /// </summary>
    static List<Product> _rewards;
    static List<GameObject> _slots;
    WheelOfFortuneStick _wheelStick;

    Product _rewardProduct;

    int _angleBetweenRewards;
    int _rewardNumber;
    int _stepAngle;

    public void Start()
    {
        if (_rewards == null)
            RandomizeRewards();
        
        PopulateRewards();

        _stepAngle = 30;
        _parent = GetComponentInParent<WheelOfFortunePanel>();

        _wheelStick = _parent.transform.Find("WheelStick").GetComponent<WheelOfFortuneStick>();
    }

    void OnDestroy()
    {
        for (int i = 0; i < _slots.Count; i++)
            ObjectPool.Dispose(_slots[i]);

        _slots.Clear();
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        // A press on the wheel is ignored while it is moving or when no spin is held.
        if (_state == State.IDLE && _parent.casino.GetSpins() > 0)
            base.OnPointerDown(eventData);
    }

    /// <summary>
    /// C# % keeps the sign, so negative angles round away from zero. With 400 the remainder is 10
    /// (not over 15), giving 390. With -50 the remainder is -20, giving -50 + 20 - 30 = -60.
    /// </summary>
    protected override int GetTightenRotation()
    {
        float current = _currentAngle % 360;
        float remaining = current % _angleBetweenRewards;

        if (Mathf.Abs(remaining) > (_angleBetweenRewards / 2))
            return (int)(_currentAngle - remaining + Mathf.Sign(remaining) * _angleBetweenRewards);
        else
            return (int)(_currentAngle - remaining);
    }

    void PopulateRewards()
    {
        _angleBetweenRewards = 30;

        for (int i = 0; i < _rewards.Count; i++)
            AddSlot(_rewards[i], i);
    }

    void AddSlot(Product reward, int index)
    {
        GameObject slot = ObjectPool.GetObject<GameObject>(Prefabs.UI_CASINO_WHEEL_OF_FORTUNE_SLOT);
        slot.SetActive(true);
        slot.transform.SetParent(transform, false);
        // Slot i is rotated 30·i degrees around Z, so 12 slots fill the circle.
        slot.transform.rotation = Quaternion.Euler(new Vector3(0, 0, _angleBetweenRewards * index));

        Type rewardType;
        // A packed decoration shows the sprite and tooltip of the decoration it wraps, not its
        // own.
        if (typeof(PackedDecoration).IsAssignableFrom(reward.GetType()))
        {
            rewardType = (reward as PackedDecoration).type;
        }
        else
        {
            rewardType = reward.GetType();
        }

        Image rewardImage = slot.transform.Find("Reward").GetComponent<Image>();
        UIController.DisplaySprite(rewardType, rewardImage);

        // Special products other than decorations are shown without an image shadow.
        if (typeof(SpecialProduct).IsAssignableFrom(rewardType) && !typeof(PackedDecoration).IsAssignableFrom(rewardType))
            rewardImage.GetComponent<Shadow>().enabled = false;

        if (_slots == null)
            _slots = new List<GameObject>(ITEM_COUNT);

        _slots.Add(slot);

        slot.GetComponentInChildren<ListItem>().onTooltip = o => Tooltip.Show(o.tooltipAnchor, Utils.GetTypeName(rewardType), Utils.GetTypeDescription(rewardType));
    }

    void RandomizeRewards()
    {
        int farmLevel = GameController.farmLevel;

        // The filler pool is storage products unlocked at the current farm level that are
        // producible or fishing tools, not farm tools.
        List<Product> rewards = Product.GetProducts<StorageProduct>(p => p.GetMinLevel() <= farmLevel && !(p is FarmTool) && (p is Producable || p is FishingTool));

        List<Product> toolRewards;

        toolRewards = new List<Product>
        {
            FarmTool.GetRandomProduct(farmLevel),
            FarmTool.GetRandomProduct(GameController.farmLevel)
        };

        _rewards = new List<Product>();
        _rewards.AddRange(toolRewards);

        _rewards.Add(new JackpotStar());
        _rewards.Add(new Gems());
        _rewards.Add(new Experience());

        List<Type> orderDecors = Shop.decorations.Where(decor => farmLevel >= Shop.GetMinLevel(decor) && (typeof(Plant).IsAssignableFrom(decor) || typeof(Miscelanous).IsAssignableFrom(decor))).ToList();

        if (orderDecors.Count > 0)
        {
            _rewards.Add(new PackedDecoration(Utils.Random(orderDecors)));
            _rewards.Add(new PackedDecoration(Utils.Random(orderDecors)));
        }

        // Five fixed rewards, plus two decorations when any qualify, leave 5 or 7 slots for
        // filler. Picked fillers are removed from the pool, so none repeats.
        for (int i = _rewards.Count; i < ITEM_COUNT; i++)
        {
            int index = UnityEngine.Random.Range(0, rewards.Count);
            _rewards.Add(rewards[index]);
            rewards.RemoveAt(index);
        }

        Utils.Shuffle(_rewards);
    }

    protected override void OnRotationFinished(float angle)
    {
        int tickNumber = Mathf.RoundToInt(angle / _angleBetweenRewards);
        // Positive ticks count back from the end of the list and negative ticks count forward. For
        // example, 90 degrees gives tick 3 and reward 9, -60 gives reward 2, and 0 gives 12, which
        // wraps to 0.
        _rewardNumber = tickNumber >= 0 ? _rewards.Count - tickNumber : Mathf.Abs(tickNumber);
        if (_rewardNumber == _rewards.Count)
            _rewardNumber = 0;

        _rewardProduct = _rewards[_rewardNumber];

        Events.Trigger(GameEvent.Type.SPIN_FORTUNE_WHEEL, _parent.casino.GetType());
    }

    protected override void OnStop()
    {
        if (_rewardProduct is JackpotStar)
        {
            _parent.AddJackpotStar(_wheelStick.transform.position);
        }
        else
        {
            int quantity = 1;

            // Quantity is 1 unless the reward is a special product, which gets a random amount.
            // Only special products are logged to analytics.
            if (typeof(SpecialProduct).IsAssignableFrom(_rewardProduct.GetType()))
                quantity = _rewardProduct.GetRandomQuantity();

            Storage storage = Storage.ForType(_rewardProduct.GetType());
            storage.AwakeForceMode();
            Reward reward = new Reward(new ProductCount(_rewardProduct, quantity).WithSpecialAnimation());

            if (typeof(SpecialProduct).IsAssignableFrom(reward.items[0].type))
                MyGameAnalytics.LogResourceGet(reward, MyGameAnalytics.RESOURCE_FLOW_WAY.Casino);

            // The reward flies out from the first child of the slot it landed on.
            reward.Collect(_slots[_rewardNumber].transform.GetChild(0).position, false, "claimReward");
        }

        _parent.RefreshNewSpinButton();
        _parent.RefreshWheelOfFortune();
    }

    protected override void OnRotatingStarted()
    {
        // The spin is used when rotation starts, not on press, so a press that never rotates keeps
        // it.
        _parent.casino.UseSpin();
    }

    protected override void OnStep(bool directionRight)
    {
        SoundManager.instance.Play("wheelOfFortuneTick");
        _wheelStick.SetRotation(20 * (directionRight ? 1 : -1));
    }

    protected override int GetStepAngle()
    {
        return _stepAngle;
    }
}
