/*
 * Runs the board of delivery orders: nine slots, indices 0–5 for the truck and 6–8 for the
 * tractor, are filled with generated orders when the farm levels up, a building is repaired, the
 * game loads or a slot's wait ends. PopulateOrders fills empty slots, redraws the cargo models and
 * schedules the next fill. Starting a delivery hands a slot's order to the truck or tractor,
 * applies bonuses, empties the slot and refills the board. Slot contents and the truck's state are
 * saved and loaded in a fixed order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
public class OrdersBoard : MapObject {

    /// <summary>
    /// Starting with an empty delegate lets the event be raised without a null check.
    /// </summary>
    public event Action onBoardUpdated = () => { };

    private Transform _slots;
    private List<OrderSlot> _orderSlots = new List<OrderSlot>();

    private DeliveryTruck _deliveryTruck;
    public DeliveryTruck deliveryTruck {
        get { return _deliveryTruck; }
    }
    public TractorController tractor {
        get {
            return GameController.tractor;
        }
    }

    public override bool interactable {
        get {
            return base.interactable;
        }
        set {
            // Locking or unlocking the board applies to the truck as well, when one was found.
            base.interactable = value;
            if (_deliveryTruck != null) {
                _deliveryTruck.interactable = value;
            }
        }
    }

    protected override int GetInitStepsCount() {
        return 1;
    }

    protected override IEnumerator Initialize() {
        GameSerializer.RegisterController(this, false);

        _slots = transform.Find("Slots");
        // A slot's index is also its child index under the Slots transform, which ApplyModel and
        // RefreshBoard rely on.
        for(int i = 0; i < 6; ++i) {
            _orderSlots.Add(new OrderSlot(i, typeof(DeliveryTruck)));
        }
        for (int i = 6; i < 9; ++i) {
            _orderSlots.Add(new OrderSlot(i, typeof(Tractor)));
        }
        _deliveryTruck = FindObjectOfType<DeliveryTruck>();

        // Level and repair events regenerate orders; product changes only redraw the models, after
        // a delay.
        Events.Register(PopulateOrders, GameEvent.Type.FARM_LEVEL, GameEvent.Type.REPAIR_BUILDING);
        Events.Register(RefreshBoardDelayed, GameEvent.Type.PRODUCT_REMOVED, GameEvent.Type.PRODUCT_COLLECTED);

        return base.Initialize();
    }

    protected override void OnDestroy() {
        base.OnDestroy();

        Events.Unregister(PopulateOrders, GameEvent.Type.FARM_LEVEL, GameEvent.Type.REPAIR_BUILDING);
        Events.Unregister(RefreshBoardDelayed, GameEvent.Type.PRODUCT_REMOVED, GameEvent.Type.PRODUCT_COLLECTED);
    }

    protected override void OnGameLoaded() {
        base.OnGameLoaded();
        PopulateOrders();
    }

    private void RefreshBoardDelayed(GameEvent ev) {
        // Each product event schedules a redraw in one second; the first to run cancels the rest,
        // so a burst of events yields one redraw.
        Invoke(RefreshBoard, 1f);
    }
        
    private void PopulateOrders(GameEvent ev) {
        PopulateOrders();
    }

    public void PopulateOrders() {
        // Cancelling first keeps at most one pending timed fill, since ScheduleRefresh adds a new
        // one at the end.
        CancelInvoke(PopulateOrders);
        if(IsUnlocked() == false) {
            return;
        }
        int farmLevel = GameController.farmLevel;
        int maxTruckOrders = CalculateMaxTruckOrdersCount(farmLevel);
        int maxTractorOrders = CalculateMaxTractorOrdersCount(farmLevel);

        // Above level 7, orders are generated one level below the farm: level 9 uses 8, while
        // level 7 uses 7.
        int maxLevel = farmLevel <= 7 ? farmLevel : farmLevel - 1;

        // Truck orders fill slots from 0 and tractor orders slots from 6, each up to its own
        // count.
        PopulateOrders(maxLevel, 0, maxTruckOrders, CreateTruckOrder);
        PopulateOrders(maxLevel, 6, maxTractorOrders, CreateTractorOrder);

        RefreshBoard();
        onBoardUpdated();

        ScheduleRefresh();
    }
        
    private void ScheduleRefresh() {
        // The waiting slot with the fewest whole seconds left is chosen, and the fill is scheduled
        // for its exact remaining time.
        OrderSlot nextRefreshSlot = _orderSlots.Where(slot => slot.waiting).MinT(slot => (decimal)((int)slot.timeToNextOrder.TotalSeconds));
        // Nothing is scheduled unless a waiting slot was found.
        if (nextRefreshSlot != null && nextRefreshSlot.waiting) {
            Invoke(PopulateOrders, (float)nextRefreshSlot.timeToNextOrder.TotalSeconds);
        }
    }

    private void PopulateOrders(int maxLevel, int from, int count, Func<int, Waypoint.Destination, Order> creator) { 
        for (int i = from; i < from + count; i++) {
            OrderSlot slot = _orderSlots[i];
            // Only empty slots whose wait is over get an order; waiting slots are left for the
            // scheduled fill.
            if (slot.order == null && !slot.waiting) {
                // Recomputed for each slot rather than once, so it reflects the board as each
                // order is created.
                Waypoint.Destination existingOrdersDestination = GetExistingOrdersDestinationMask(from, count);
                Order order = creator(maxLevel, existingOrdersDestination);
                slot.ApplyOrder(order);
            } 
        }
    }

    private Order CreateTruckOrder(int maxLevel, Waypoint.Destination existingDestinations) {
        Order order = OrdersGenerator.GenerateTruckOrder(1, maxLevel);
        // Truck destinations skip roads already fully covered by orders in the truck slots;
        // tractor orders below may take any tractor road.
        order.destination = GameController.map.GetRandomRoad(r => r.isTruckOrderRoad && !IsInMask(r, existingDestinations));
        return order;
    }

    private Order CreateTractorOrder(int maxLevel, Waypoint.Destination existingDestinations) {
        Order order = OrdersGenerator.GenerateTractorOrder(maxLevel);
        order.destination = GameController.map.GetRandomRoad(r => r.isTractorOrderRoad);
        return order;
    }

    private void ApplyModel(OrderSlot slot, string prefabName, Action<GameObject> callback) {
        // Reuses the slot's model when it has the same name, otherwise returns it to the pool and
        // takes a fresh one; naming the new model after the prefab is what makes that name check
        // work.
        Transform slotTransform = _slots.GetChild(slot.index);
        if (slotTransform.childCount > 0) {
            if (slotTransform.GetChild(0).name.Equals(prefabName)) {
                callback(slotTransform.GetChild(0).gameObject);
                return;
            } else {
                ObjectPool.Dispose(slotTransform.GetChild(0).gameObject);
            }
        }
        GameObject cargoModel = ObjectPool.GetObject<GameObject>(prefabName);
        cargoModel.name = prefabName;
        cargoModel.transform.SetParent(slotTransform, false);
        callback(cargoModel);
    }

    private bool IsInMask(Road road, Waypoint.Destination mask) {
        // True when all of the road's destination bits are already in the mask, while an empty
        // mask excludes nothing: a road of 0b0110 is excluded by a mask of 0b0111 and kept with
        // 0b0100.
        return mask != 0 && ((road.destinationMask & mask) == road.destinationMask);
    }

    private Waypoint.Destination GetExistingOrdersDestinationMask(int from, int count) {
        Waypoint.Destination mask = (Waypoint.Destination)0;
        for (int i = from; i < from + count; ++i) {
            if (_orderSlots[i].order != null) {
                mask |= _orderSlots[i].order.destination.destinationMask;
            }
        }
        return mask;
    }

    private int CalculateMaxTruckOrdersCount(int farmLevel) {
        // One truck slot up to level 3, then one more per level until six: level 5 gives 3, level
        // 8 and above give 6.
        return IsUnlocked() ? Mathf.Min(6, Mathf.Max(1, farmLevel - 2)) : 0;
    }

    private int CalculateMaxTractorOrdersCount(int farmLevel) {
        // Between one and three tractor slots, counted from the tractor building's minimum level:
        // a minimum of 4 at farm level 6 gives 2; none until the tractor exists and its building
        // is repaired.
        return tractor != null && tractor.building.IsRepaired() ? Mathf.Clamp(farmLevel - tractor.building.GetFarmMinLevel(), 1, 3) : 0;
    }

    private void RefreshBoard() {
        CancelInvoke(RefreshBoard);

        foreach(OrderSlot slot in _orderSlots) {
            OrderSlot refCopy = slot;
            if (slot.order != null) {
                // Child 0 of the model shows while the order is not ready, child 1 once every
                // product can be spent.
                ApplyModel(slot, slot.isTruckSlot ? Prefabs.TRUCK_ORDER : Prefabs.TRACTOR_ORDER, o => {
                    o.transform.GetChild(0).gameObject.SetActive(!refCopy.order.readyToDeliver);
                    o.transform.GetChild(1).gameObject.SetActive(refCopy.order.readyToDeliver);
                });
            } else if(_slots.GetChild(slot.index).childCount > 0) {
                ObjectPool.Dispose(_slots.GetChild(slot.index).GetChild(0).gameObject);
            }
        }
    }
        
    public void StartDelivery(OrderSlot selectedOrderSlot) {
        if (selectedOrderSlot.isTruckSlot) {
            AnimateCargo(selectedOrderSlot.order);
            _deliveryTruck.StartDelivery(selectedOrderSlot.order);
        } else {
            tractor.StartEngine();
            tractor.cargo.StartDelivery(selectedOrderSlot.order);
        }

        // Bonuses are applied while the slot still holds the order; clearing it afterwards and
        // repopulating lets the emptied slot be refilled if it is not waiting.
        GameController.bonuses.Apply(selectedOrderSlot.feature, selectedOrderSlot.order);
        selectedOrderSlot.ApplyOrder(null);
        PopulateOrders();
    }

    public void RemoveOrder(OrderSlot slot) {
        // Read before the slot is cleared so the removal event can carry the order.
        Order removedOrder = slot.order;
        slot.RemoveOrder();
        Events.Trigger(GameEvent.Type.TRUCK_ORDER_REMOVED, removedOrder);
        onBoardUpdated();
        ScheduleRefresh();
        RefreshBoard();
    }

    public void RushSlot(OrderSlot slot) {
        // Ending the wait before repopulating fills the slot at once.
        slot.ResetWaitTimer();
        PopulateOrders();
    }

    public void Consume() {
        // Picks a random filled slot of either kind, collects its reward and reports completion
        // with a new order built from those products and reward, without destination or title.
        Order random = _orderSlots.Where(o => o.order != null).ToList().Random().order;
        Reward reward = random.reward;
        reward.Collect();

        Events.Trigger(GameEvent.Type.TRUCK_ORDER_COMPLETED, new Order(random.products, reward));
    }

    public void ConsumeTractor() {
        Order random = _orderSlots.Where(o => o.order != null && !o.isTruckSlot).ToList().Random().order;
        // Tractor slots only, and the reward is multiplied by ten.
        Reward reward = random.reward * 10;
        reward.Collect();

        Events.Trigger(GameEvent.Type.TRACTOR_ORDER_COMPLETED, new Order(random.products, reward));
    }

    private void AnimateCargo(Order order) {
        UIController.ShowProductToast(order.products, _deliveryTruck.cargoPosition);
    }

    public override bool OnClick(PointerEventData eventData) {
        // A true result means the base handled the click itself, so the board reports that it did
        // not.
        if (base.OnClick(eventData)) {
            return false;
        }
        // A finished truck is paid out on click; otherwise the orders panel opens.
        if (_deliveryTruck.isDone) {
            _deliveryTruck.ClaimReward();
        } else {
            UIController.instance.ShowPanel<OrdersBoardPanel>(Prefabs.UI_ORDERS_BOARD_PANEL, this);
        }
        return true;
    }

    private List<OrderSlot> ConvertToList(OrderSlot[] orderSlots) {
        List<OrderSlot> list = new List<OrderSlot>();
        foreach(OrderSlot slot in orderSlots) {
            list.Add(slot);
        }
        return list;
    }

    protected override void OnResetState() {
        base.OnResetState();
        _orderSlots.ForEach(slot =>
        {
            // Every slot loses its order and its wait timer.
            slot.RemoveOrder();
            slot.ResetWaitTimer();
        });
    }

    public override bool IsDisposable() {
        return false;
    }

    public override void WriteState(ES2Writer writer) {
        base.WriteState(writer);
        // Slots are written in list order followed by the truck; ReadState reads in the same
        // order, so the two must change together.
        foreach(OrderSlot slot in _orderSlots) {
            slot.WriteState(writer);
        }
        _deliveryTruck.WriteState(writer);
    }

    public override void ReadState(StateReader reader) {
        base.ReadState(reader);
        foreach (OrderSlot slot in _orderSlots) {
            slot.ReadState(reader);
        }
        _deliveryTruck.ReadState(reader);
    }

    protected override void OnClickWhenLocked() {
        string buildingName = Utils.GetLocalized("Panel.OrdersBoard.Title");
        UIController.ShowToastMessage(Utils.GetLocalized("UI.BuildingUnlocksAtLevel", buildingName, GetFarmMinLevel()));
    }

    public List<OrderSlot> GetOrderSlots() {
        return _orderSlots;
    }
        
    public override int GetFarmMinLevel() {
        return Params.GetGeneralGameParam<int>("MIN_LEVEL_ORDERS_BOARD");
    }
}
