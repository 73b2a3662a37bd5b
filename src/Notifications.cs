/*
 * Keeps one scheduled local reminder per category and optional product or building type, and
 * recomputes their delays from the current game state. On the initial game load it registers alert
 * types with the native notification service, subscribes to game events and rebuilds every
 * reminder, and it rebuilds them again whenever the game resumes from pause. Each scheduling
 * helper works out a delay in seconds from production controllers, orders, the train, pets, ads
 * and rewards, then hands it to Add. Add filters by per-category permission, intro mode, a minimum
 * delay and closeness to a stored reminder. The per-category permissions are saved and loaded in
 * enum order.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using VoxelBusters.NativePlugins;
using System.Linq;

public class Notifications : LazyMonoBehaviour, SerializableObject {
    public enum NOTIF_TYPE
    {
        ANIMALS,
        BUILDINGS_PRODUCTION,
        BUILDINGS_CONSTRUCTION,
        CROPS,
        EVENTS,
        MISCELANOUS,
        PETS,
        TRAIN_ARRIVE,
        TRAIN_LEAVE,
        TRACTOR_ORDERS,
        TRUCK_ORDERS,
        ANIMAL_LOVE,
        ADS,
        PROMO_GUY,
        FISH_IN_SECTOR,
        DAILY_REWARD_SPAWNED,
    }

    /// <summary>
    /// Stored reminders per category. A list is created with its first entry and its key is removed
    /// together with its last entry, so every list held here has at least one element.
    /// </summary>
    Dictionary<NOTIF_TYPE, List<Notification> > _list = new Dictionary<NOTIF_TYPE, List<Notification>>();

    /// <summary>
    /// Seconds from the general game params. It is the minimum delay a reminder needs, extra
    /// padding added to every fire date, and, halved, the window within which a new fire date is
    /// too close to a stored one.
    /// </summary>
    int _notificationDelay;
    Dictionary<NOTIF_TYPE, bool> _notificationsPermissions;

    public const int MIN_LEVEL_IOS = 4;

    /// <summary>
    /// Raised once, at the end of InitializeNotifications.
    /// </summary>
    public static event Action onInitialized = delegate {};
    /// <summary>
    /// Set after the first successful InitializeNotifications, so registration, event subscription
    /// and the onInitialized event happen only once.
    /// </summary>
    bool _registeredForNotifications = false;

    protected override void Awake() {
        base.Awake();

        _notificationDelay = Params.GetGeneralGameParam<int>("NOTIFICATION_DELAY");
        InitPermissions();
        GameSerializer.RegisterController(this, false);
    }

    protected override void OnGamePostLoad() {
        base.OnGamePostLoad();
        // Only the initial game load starts notifications; later loads rely on the pause handler
        // to refresh.
        if (GameController.isInitialGameLoad)
               {
            InitializeNotifications();
        }
    }

    public void AskForNotifications(string categoryName)
    {
    }

  
    private void InitializeNotifications() {
        // Guard so the event handlers are never registered twice, which would schedule each
        // reminder from duplicate callbacks.
        if (_registeredForNotifications) {
            return;
        }
        NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Badge | NotificationType.Alert | NotificationType.Sound);
        RegisterToEvents();
        RefreshNotificationsOnGameStart();
        _registeredForNotifications = true;
        onInitialized();
    }

    void OnGamePaused(bool paused)
    {
        // Only a resume rebuilds reminders, and only once InitializeNotifications has run.
        if (paused == false && _registeredForNotifications) {
            RefreshNotificationsOnGameStart();
        }
    }

    //note that all notifications added here should be added/updated on game resume too
    void RefreshNotificationsOnGameStart() {
        // Everything is cancelled first, so each Add below finds no stored reminder and compares
        // against the current time. A delay above _notificationDelay then always passes, because
        // the fire date is delay plus _notificationDelay seconds away.
        CancelAllNotifications();

        Add(NOTIF_TYPE.MISCELANOUS, (int)Params.GetGeneralGameParam<int>("ABSENCE_TIME_NOTIFICATION")); //added notification that informs about coming back to the game

        AddProductionNotification(typeof(EssentialProduct));
        AddProductionNotification(typeof(Producable));
        AddOrdersNotifications();
        AddLoveRewardNotification();
        AddPromoGuyNotification();

        if (GameController.trainStation.IsRepaired()) {
            if (GameController.trainStation.HasTrain() == false) {
                AddTrainArriveNotification();
            }
            else {
                AddTrainLeaveNotification();
            }
        }

        AddAdsNotifications();

        // Only buildings still under construction with progress below 1 get a construction
        // reminder.
        foreach (Building b in GameController.buildings.Where(b => b.constructionReady == false && b.constructionController.GetProgress() < 1f)) {
            AddBuildingConstructionNotification(b);
        }

        foreach (Pet p in GameController.animals.Where(a => a is Pet)) {
            AddPetIssueNotification(p);
        }

        // One animal reminder per animal product available at the current farm level, each keyed
        // by its own product type.
        foreach (var p in Product.GetProductsForLevel(typeof(AnimalProduct), GameController.farmLevel)) {
            AddProductionNotification(p.GetType());
        }

        if (GameController.fisherman.IsRepaired()) {
            AddProductionNotification(typeof(FishInSector));
        }
    }

    void RegisterToEvents() {
        Events.Register((e) => {
            // Reschedules the reminder for the recipe's product category and then re-evaluates
            // orders, which read the latestProductionTime that this call just set.
            Recipe recipe = e.GetObject<ProductionController>().currentRecipe;
            AddProductionNotification(recipe.product.product.GetType());
            AddOrdersNotifications();
        }, GameEvent.Type.PRODUCTION_STARTED, GameEvent.Type.PRODUCTION_ENQUEUED, GameEvent.Type.PRODUCTION_FINISHED);

        Events.Register((e) => {
            AddOrdersNotifications();
        }, GameEvent.Type.PRODUCT_REMOVED);

        Events.Register((e) => {
            var t = e.GetObject<Type>();
            // Only ads watched at a cinema or casino reschedule the ad reminder. The hour constant
            // is turned into seconds, so a value of 2 gives 7200.
            if (typeof(Cinema).IsAssignableFrom(t) || typeof(Casino).IsAssignableFrom(t)) {
                AddAdRewardNotification(e.GetObject<Type>(), AdManager.AD_TIME_DELAY_IN_HOURS * 60 * 60);
            }
        }, GameEvent.Type.WATCH_MOVIE, GameEvent.Type.AD_WATCHED);

        Events.Register((e) => {
            AddTrainArriveNotification();
        }, GameEvent.Type.TRAIN_CARGO_COMPLETED);

        Events.Register((e) => {
            if (e.GetObject() is TrainStation)
            {
                AddTrainArriveNotification();
            }
        }, GameEvent.Type.REPAIR_BUILDING);

        Events.Register((e) => {
            AddTrainLeaveNotification();

        }, GameEvent.Type.TRAIN_ARRIVED);

        Events.Register((e) => {
            AddPromoGuyNotification();
        }, GameEvent.Type.PROMO_GUY_EVENT_FINISHED);

        Events.Register((e) => {
            TimedEvent timedEvent = e.GetObject<TimedEvent>();
            // The reminder fires around the event's start; EVENT_STARTED removes it.
            Add(NOTIF_TYPE.EVENTS, Convert.ToInt64(timedEvent.timeToStart.TotalSeconds));
        }, GameEvent.Type.EVENT_SCHEDULED);

        Events.Register((e) => {
            Remove(NOTIF_TYPE.EVENTS);
        }, GameEvent.Type.EVENT_STARTED);

        Events.Register((e) => {
            AddBuildingConstructionNotification(e.GetObject<Building>());
        }, GameEvent.Type.BUILDING_CONSTRUCTION_STARTED);

        Events.Register((e) => {
            // Removes the construction reminder whose stored type matches the finished building's
            // type.
            Remove(NOTIF_TYPE.BUILDINGS_CONSTRUCTION, e.GetObject<Building>().GetType());
        }, GameEvent.Type.BUILDING_FINISHED);

        Events.Register((e) => {
            AddPetIssueNotification(e.GetObject<Pet>());
        }, GameEvent.Type.PET_CARE);

        Events.Register((e) => { 
            AddLoveRewardNotification();
        }, GameEvent.Type.LOVE_COLLECTED, GameEvent.Type.LOVE_COMPLETED);

        Events.Register((e) => {
            AddDailyRewardNotification();
        }, GameEvent.Type.DAILY_REWARD_SPAWNED);
    }

    void AddLoveRewardNotification() {
        var rewardType = GameController.farmLoveController.GetRewardType(GameController.farmLoveController.farmHappiness);
        if (rewardType != null) {
            // Nothing is scheduled when the current farm happiness maps to no reward type.
            Add(NOTIF_TYPE.ANIMAL_LOVE, Convert.ToInt64(GameController.farmLoveController.GetTimeToDailyReward().TotalSeconds), rewardType);
        }
    }

    void AddDailyRewardNotification() {
        var rewardType = GameController.dailyRewards.GetNextRewardType();
        if (rewardType != null) {
            // A fixed delay of 86400 seconds, one day, keyed by the next reward type.
            Add(NOTIF_TYPE.DAILY_REWARD_SPAWNED, 60 * 60 * 24, rewardType);
        }
    }

    void AddPromoGuyNotification() {
        if (GameController.promoGuyStand.IsUnlocked()) {
            // The delay is the time until the next promo event, and only while the stand is
            // unlocked.
            Add(NOTIF_TYPE.PROMO_GUY, Convert.ToInt64(GameController.promoGuyStand.eventController.GetTimeToNextEvent().TotalSeconds));
        }
    }

    void AddAdsNotifications() {
        Type adSource = null;
        // Starts at zero, so an unlocked casino wins whenever its time to the next ad is positive,
        // even with the cinema locked.
        TimeSpan time = new TimeSpan();

        if (Town.cinema.IsUnlocked()) {
            time = AdManager.GetTimeToNextAd(Town.cinema.lastAdDate);
            adSource = Town.cinema.GetType();
        }

        // Of the two ad sources, the one whose next ad is later is kept, so a single ad reminder
        // covers both.
        if (Town.casino.IsUnlocked() && AdManager.GetTimeToNextAd(Town.casino.lastAdDate) > time) {
            time = AdManager.GetTimeToNextAd(Town.casino.lastAdDate);
            adSource = Town.casino.GetType();
        }

        if (adSource != null) {
            AddAdRewardNotification(adSource, Convert.ToInt64(time.TotalSeconds));
        }
    }

    void AddAdRewardNotification(Type adSource, long delay) {
        Add(NOTIF_TYPE.ADS, delay, adSource);
    }

    void AddPetIssueNotification(Pet pet) {
        Pair<Pet.State, int> issue = pet.GetUpcomingIssue();
        // The second value of the upcoming issue is used as the delay in seconds, keyed by the
        // pet's type.
        Add(NOTIF_TYPE.PETS, issue.value2, pet.GetType());
    }

    void AddBuildingConstructionNotification(Building building) {
        BuildingConstructionController constructionController = building.constructionController;
        Add(NOTIF_TYPE.BUILDINGS_CONSTRUCTION, constructionController.GetSecondsLeft(), building.GetType());
    }

    void AddTrainArriveNotification() {
        Add(NOTIF_TYPE.TRAIN_ARRIVE, Params.GetGeneralGameParam<int>("TRAIN_CARGO_WAIT_TIME_FOR_NEXT"));
    }

    void AddTrainLeaveNotification() {
        // With a wait time of 7200 the delay is 3600; a result at or below _notificationDelay is
        // dropped by Add.
        Add(NOTIF_TYPE.TRAIN_LEAVE, Params.GetGeneralGameParam<int>("TRAIN_CARGO_WAIT_TIME") - 60 * 60 /*Hack to get info that train is CLOSE to leaving*/);
    }

    void AddOrdersNotifications() {
        var slots = GameController.ordersBoard.GetOrderSlots();
        // Truck orders count only slots that hold an order and are truck slots.
        if (IsPossibleToCompleteOrderInTheFuture(slots.Where(os => os.order != null && os.isTruckSlot).ToList())) {
			// The delay is the latestProductionTime field as last set by
			// AddProductionNotification, so call order matters: in RefreshNotificationsOnGameStart
			// this runs after the EssentialProduct and Producable calls, and in the production
			// handler after the recipe's product call.
			Add(NOTIF_TYPE.TRUCK_ORDERS, latestProductionTime);
        }
        else {
			Remove(NOTIF_TYPE.TRUCK_ORDERS);
        }

        // Tractor reminders are handled only when a tractor exists and its building is repaired;
        // otherwise a stored tractor reminder is left untouched.
        if (GameController.tractor != null && GameController.tractor.building.IsRepaired()) {
            var tractorSlots = GameController.ordersBoard.GetOrderSlots();
            if (IsPossibleToCompleteOrderInTheFuture(tractorSlots.Where(os => os.order != null && !os.isTruckSlot).ToList())) {
				Add(NOTIF_TYPE.TRACTOR_ORDERS, latestProductionTime);
            }
            else {
					Remove(NOTIF_TYPE.TRACTOR_ORDERS);
            }
        }
    }

	/// <summary>
	/// Shared between AddProductionNotification, which sets it, and AddOrdersNotifications, which
	/// reads it.
	/// </summary>
	int latestProductionTime = 0;

    void AddProductionNotification(Type productType) {
        var resultType = productType;
        var notifType = NOTIF_TYPE.BUILDINGS_PRODUCTION;

        // Reset so a category with nothing in production ends at 0 and goes to Remove.
        latestProductionTime = 0;
        if (typeof(EssentialProduct).IsAssignableFrom(productType)) {
            notifType = NOTIF_TYPE.CROPS;
            resultType = typeof(EssentialProduct);
            var fields = GameController.buildings.Where(b => b is Field && (b as Field).productionController.IsInProduction()).ToList();
            if (fields.Count > 0) {
                // The field with the most seconds left decides, so the reminder fires once all
                // fields are done.
                Field slowestField = (Field)fields.OrderByDescending(f => (f as Field).productionController.GetSecondsLeft()).First();
                latestProductionTime = slowestField.productionController.GetSecondsLeft();
            }
        } else if (typeof(AnimalProduct).IsAssignableFrom(resultType)) {
            notifType = NOTIF_TYPE.ANIMALS;
            // Only animals currently producing exactly the requested product type count; the key
            // then becomes the type of the product in that animal's current recipe.
            var animals = GameController.animals.Where(a => a is ProducingAnimal && (a as ProducingAnimal).productionController.IsInProduction() && (a as ProducingAnimal).GetProductType() == productType).ToList();
            if (animals.Count > 0) {
                ProducingAnimal animal = (ProducingAnimal)animals.OrderByDescending(a => (a as ProducingAnimal).productionController.GetSecondsLeft()).First();
                latestProductionTime = animal.productionController.GetSecondsLeft();
                resultType = animal.productionController.currentRecipe.product.type;
            }
        } else if (typeof(Producable).IsAssignableFrom(resultType))  {
            notifType = NOTIF_TYPE.BUILDINGS_PRODUCTION;
            resultType = typeof(Producable);
            var buildings = GameController.buildings.Where(b => b is QueuedProductionBuilding && (b as QueuedProductionBuilding).productionController.IsInProduction()).ToList();
            if (buildings.Count > 0) {
		            // Uses the longest whole-queue production time among producing buildings, so
		            // the reminder waits for the longest queue.
		            latestProductionTime = buildings.Max(b => (b as QueuedProductionBuilding).productionController.productionTimeForWholeQueue);
            }
        }
        else if (typeof(FishInSector).IsAssignableFrom(resultType)) {
            notifType = NOTIF_TYPE.FISH_IN_SECTOR;
            var sectors = GameController.fishingSectors.Where(fs => fs.productionController.IsInProduction()).ToList();
            if (sectors.Count > 0) {
                latestProductionTime = sectors.Max(fs => fs.secondsLeftToFill);
            }
        }

        // Schedules when the longest time exceeds _notificationDelay; otherwise it cancels a
        // stored reminder for the same category and key.
        if (latestProductionTime > _notificationDelay) {
            Add(notifType, latestProductionTime, resultType);
        } else {
            Remove(notifType, resultType);
        }
    }

    void InitPermissions() {
        _notificationsPermissions = new Dictionary<NOTIF_TYPE, bool>();
        // Every category starts enabled; ReadState overwrites these from the save.
        foreach(NOTIF_TYPE type in Enum.GetValues(typeof(NOTIF_TYPE)))
        {
            _notificationsPermissions.Add(type, true);
        }
    }

    public void SetNotificationsActive(NOTIF_TYPE type, bool active)
    {
        // Unknown types are ignored. Disabling cancels every pending reminder of the type and saves
        // the choice.
        if (_notificationsPermissions.ContainsKey(type) == false)
            return;
        _notificationsPermissions[type] = active;
        if (active == false)
        {
            // Remove without a type takes one reminder per call and deletes the key with the last
            // one, so this loop ends once the category is empty.
            while (_list.ContainsKey(type))
                Remove(type);
        }

        GameSerializer.TriggerSave();
    }

    public bool GetNotificationsActive(NOTIF_TYPE type)
    {
        // An unknown category counts as disabled, so Add never schedules it.
        if (_notificationsPermissions.ContainsKey(type) == false)
            return false;
        return _notificationsPermissions[type];
    }

    void CancelAllNotifications() {
        // Flattened into a copy so each reminder is cancelled before the dictionary is replaced.
        List<Notification> notifications = _list.SelectMany(n => n.Value).ToList();

        foreach (Notification notification in notifications) {
            notification.Cancel();
        }

        _list = new Dictionary<NOTIF_TYPE, List<Notification>>();

        NPBinding.Utility.SetApplicationIconBadgeNumber(1);
        NPBinding.Utility.SetApplicationIconBadgeNumber(0);
        NPBinding.NotificationService.CancelAllLocalNotification();
        NPBinding.NotificationService.ClearNotifications();
    }

    void Add(NOTIF_TYPE id, long delay, Type obj = null) {
        if (GetNotificationsActive(id) == false)
            return;
        if (GameController.introMode == true)
            return;
        // Delays at or below _notificationDelay are never scheduled.
        if (delay <= _notificationDelay) {
					  return;
        }
						       
        // With _notificationDelay 600 and delay 3600, the fire date is 4200 seconds from now.
        DateTime date = Utils.CurrentTime().AddSeconds(delay + _notificationDelay);
					   

        DateTime latestNotifDate = GetLatestNotificationDate(id, obj);
        // Continuing that example, a stored reminder at now plus 4000 leaves a gap of 200, not
        // above 300, so nothing changes. A new date earlier than the stored one gives a negative
        // gap and is dropped too.
        if ((date.Subtract(latestNotifDate).TotalSeconds <= (_notificationDelay / 2))) {
            return;
        }

        // Replaces the first stored reminder that matches, so each key holds one current reminder.
        Remove(id, obj);

        Notification notification = new Notification(id, obj, date);

        if (_list.ContainsKey(id) == false) {
            _list.Add(id, new List<Notification>(1));
        }
        _list[id].Add(notification);
    }

    DateTime GetLatestNotificationDate(NOTIF_TYPE id, Type obj = null)
	{
        if (_list.ContainsKey(id)) {
            List<Notification> notifications;
            if (obj != null)
			{
                // A stored type matches when it equals or is a base of the queried type, so a
                // stored Producable reminder is found for any Producable subclass.
                notifications = _list[id].Where(n => n.obj != null && n.obj.IsAssignableFrom(obj)).ToList();
            }
			else
			{
                notifications = _list[id];
            }

            if (notifications.Count > 0)
            {
                // The latest fire date among the matches is the baseline.
                return notifications.Max(n=>n.fireDate);
            }
        }

        // With no stored reminder, the comparison baseline is the current time. The fire date
        // above is built from Utils.CurrentTime too.
        return Utils.CurrentTime();
    }

    void Remove(NOTIF_TYPE id, Type obj = null) {
        if (_list.ContainsKey(id)) {
            Notification notification;
            if (obj != null) {
                // Picks the first stored reminder whose type equals or is a base of the given
                // type; none found means nothing is cancelled.
                notification = _list[id].FirstOrDefault(notif => notif.obj.IsAssignableFrom(obj));
            }
            else {
                // Without a type, the oldest-added reminder of the category is removed, one per
                // call.
                notification = _list[id][0];
            }

            if (notification != null) {
                notification.Cancel();
                // The last reminder takes its key with it, keeping the lists non-empty.
                if (_list[id].Count > 1) {
                    _list[id].Remove(notification);
                } else {
                    _list.Remove(id);
                }
            }
        }
    }

    public void WriteState(ES2Writer writer) {
        foreach (NOTIF_TYPE type in Enum.GetValues(typeof(NOTIF_TYPE))) {
            // DAILY_REWARD_SPAWNED is neither written nor read, so after loading its permission
            // keeps the true set by InitPermissions.
            if (type == NOTIF_TYPE.DAILY_REWARD_SPAWNED) continue; //Ignore old writes

            writer.Write(_notificationsPermissions[type]);
        }
    }

    public void ReadState(StateReader reader) {
        foreach (NOTIF_TYPE type in Enum.GetValues(typeof(NOTIF_TYPE)))
        {
            if (type == NOTIF_TYPE.ADS)
            {
                // ADS, PROMO_GUY and FISH_IN_SECTOR are read with ReadAfterVersion, passing a
                // version number and true; every other category is read in the same enum order
                // WriteState writes them.
                _notificationsPermissions[type] = reader.ReadAfterVersion<bool>(107, true);
                
            }
            else if (type == NOTIF_TYPE.PROMO_GUY) {
                _notificationsPermissions[type] = reader.ReadAfterVersion<bool>(1015, true);
            }
            else if (type == NOTIF_TYPE.FISH_IN_SECTOR) {
                _notificationsPermissions[type] = reader.ReadAfterVersion<bool>(1255, true);
            }
            else
            {
                if (type == NOTIF_TYPE.DAILY_REWARD_SPAWNED) continue; //Ignore old saves
                _notificationsPermissions[type] = reader.Read<bool>();
            }
        }
    }

    Dictionary<Type, int> GetFutureProducts() {
        // Barn and silo stock are merged; a product type in both keeps the first count.
        var storageProducts = Storage.GetProducts(typeof(BarnProduct)).Concat(Storage.GetProducts(typeof(SiloProduct))).GroupBy(d => d.Key).ToDictionary(d => d.Key, d=>d.First().Value);
        foreach (var qBuilding in GameController.buildings.Where(b => b is QueuedProductionBuilding)) {
            foreach (var queueSlot in (qBuilding as QueuedProductionBuilding).productionController.enqueuedSlots) {
                // Adds what is queued, then current recipes of production buildings, fields and
                // producing animals, giving stock plus everything under way.
                AddProductCountToDict(storageProducts, queueSlot.recipe);
            }
        }

        foreach (var pBuilding in GameController.buildings.Where(b => b is ProductionBuilding)) {
            AddProductCountToDict(storageProducts, (pBuilding as ProductionBuilding).productionController.currentRecipe);
        }

        foreach (var field in GameController.buildings.Where(b => b is Field)) {
            AddProductCountToDict(storageProducts, (field as Field).productionController.currentRecipe);
        }

        foreach (var animal in GameController.animals.Where(a => a is ProducingAnimal)) {
            AddProductCountToDict(storageProducts, (animal as ProducingAnimal).productionController.currentRecipe);
        }

        return storageProducts;
    }

    void AddProductCountToDict(Dictionary<Type, int> dict, Recipe recipe) {
        if (recipe != null) {
            var product = recipe.product;
            if (dict.ContainsKey(product.type)) {
                // Counts of the same product type add up, so 2 in stock plus a recipe producing 3
                // gives 5.
                dict[product.type] = dict[product.type] + product.count;
            } else {
                dict.Add(product.type, product.count);
            }
        }
    }

    bool IsPossibleToCompleteOrderInTheFuture(List<OrderSlot> orderSlots) {
        // No check when there are no orders or any order is already ready to deliver; both cases
        // return false.
        if (orderSlots.Count > 0 &&
            orderSlots.Count(os => os.order.readyToDeliver) == 0
           ) {
            var map = GetFutureProducts();
            foreach (var os in orderSlots) {
                var order = os.order;
                // An order qualifies only if every product is covered. Needing 3 wheat and 2 corn
                // with 5 wheat and 1 corn gives 1 of 2, so that order fails.
                if (order.products.Count(pr => map.ContainsKey(pr.type) && map[pr.type] >= pr.count) == order.products.Count) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True once InitializeNotifications has completed.
    /// </summary>
    public bool registeredForNotifications {
        get {
            return _registeredForNotifications;
        }
    }
}
