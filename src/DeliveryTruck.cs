using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(DeliveryTruckMovementController))]
public class DeliveryTruck : MapVehicle
{
	/// <summary>
	/// Seconds skipped when the route is shortened off screen; the same amount is added to the
	/// elapsed time on restore.
	/// </summary>
	private const int SHORTEN_TIME = 20;

	private GameObject _deliveryBoxes;
	private GameObject _deliveryReward;

	private DeliveryTruckMovementController _movementController;

	private DeliveryTruck.State _state;
	private Order _orderInDelivery;
	private DateTime _leaveDate;
	private AdRewardBubble _doubleRewardBubble;
	private RendererVisibilityCallback _visibilityCallback;
	private bool _shortened;

	public bool isComingBack { get { return _state == State.GOING_BACK; } }
	/// <summary>
	/// The return leg still counts as in delivery, so clicks do not open the orders board until the
	/// truck is done.
	/// </summary>
	public bool isInDelivery { get { return _state == State.IN_DELIVERY || _state == State.GOING_BACK; } }  
	public bool isDone { get { return _state == State.DONE; } }
	public DeliveryTruckMovementController movementController { get { return _movementController; } }
	public Vector3 cargoPosition { get { return _deliveryBoxes.transform.position; } }

	public enum State {
		IDLE,
		IN_DELIVERY,
		GOING_BACK,
		DONE,
	}

#region lifecycle

	protected override void Awake() {
		base.Awake ();

		_deliveryBoxes = transform.Find ("Model/default/DeliveryBoxes").gameObject;
		// The cargo and reward models are placed at local y 0.
		ResetYPosition (_deliveryBoxes.transform.GetChild (0));

		_deliveryReward = transform.Find ("Model/default/DeliveryReward").gameObject;
		ResetYPosition (_deliveryReward.transform.GetChild (0));

		_deliveryBoxes.SetActive (false);
		_deliveryReward.SetActive (false);
		_movementController = GetComponent<DeliveryTruckMovementController> ();

		Events.Register (RefreshDoubleRewardBubble, 
			GameEvent.Type.WATCH_MOVIE, 
			GameEvent.Type.SPIN_FORTUNE_WHEEL,
			GameEvent.Type.ADS_AVAILABLE, 
			GameEvent.Type.AD_WATCHED);

		_visibilityCallback = GetComponentInChildren<MeshRenderer>().gameObject.GetOrAddComponent<RendererVisibilityCallback>();
		// Shortening is scheduled 2 s after the truck leaves view and cancelled if it comes back
		// into sight.
		_visibilityCallback.onVisibilityChanged += (r, visible) => {
			if(visible){
				CancelInvoke(TryShorteningRoute);
			}
			else{
				Invoke(TryShorteningRoute, 2);
			}
		};
	}

	protected override void OnDestroy() {
		base.OnDestroy ();

		Events.Unregister (RefreshDoubleRewardBubble, 
			GameEvent.Type.WATCH_MOVIE, 
			GameEvent.Type.SPIN_FORTUNE_WHEEL,
			GameEvent.Type.ADS_AVAILABLE, 
			GameEvent.Type.AD_WATCHED);
	}

	private void ResetYPosition(Transform t){
		var pos = t.localPosition;
		pos.y = 0;
		t.localPosition = pos;
	}

	public void StartDelivery (Order order) {
		
		// Forget about last order if need to (to prevent extra calls)
		if(this.isDone) {
			// A finished but unclaimed order is claimed first, so its reward is not lost when the
			// order is replaced.
			this.ClaimReward ();
		}

		_orderInDelivery = order;

		// Set visuals
		this.OnDeliveryStarted ();

		// Include waiting time whilst on parking
		_leaveDate = Utils.CurrentTimeUtc();

		// Start Movement
		_movementController.StartDelivery(order.destination);

		// Consume order products
		order.ConsumeOrderProducts ();

		Events.Trigger (GameEvent.Type.TRUCK_LEFT, order);
	}

	private void OnDeliveryStarted(){
		// Start the engine
		this.StartEngine();

		// Show the delivery boxes
		_deliveryBoxes.SetActive(true);
		this._state = State.IN_DELIVERY;
		// Reset shortened state
		this._shortened = false;	
	}

	public void SetDeliveryBoxesVisibility(bool active){
		_deliveryBoxes.SetActive(active);
	}

	public void OnComingBack (){
		this._state = State.GOING_BACK;

		// Hide cargo when comming back, show reward instead (when ready)
		_deliveryBoxes.SetActive(false);
		_deliveryReward.SetActive(true);
	}

	public override void StopEngine(){
		base.StopEngine ();

		// An engine stop with an order means the truck reached parking; after a reset there is no
		// order, so nothing is delivered.
		if (this._orderInDelivery != null) {
			// If the destination was the parking spot, we are done with delievery and remain there for customer to come for reward
			this.OnRewardDelivered ();
		}
	}
		
	private void OnRewardDelivered () {

		this._state = State.DONE;
		this._deliveryReward.SetActive(true);

		Events.Trigger(GameEvent.Type.TRUCK_ARRIVED, this._orderInDelivery);

		SoundManager.instance.Play ("truckDelivery", this.gameObject, false, false);

		RefreshDoubleRewardBubble (null);
	}

	private void ShowDoubleRewardBubble(){
		
		// Create 2 x bubble
		UIController.instance.CreatePanel <AdRewardBubble> (Prefabs.UI_AD_REWARD_BUBBLE, (bubble) => {
			// Check if something changed between creation
			if (_doubleRewardBubble != null || _orderInDelivery == null) {
				ObjectPool.Dispose (bubble.gameObject);
				return;
			}

			// Set up bubble
			_doubleRewardBubble = bubble;
			_doubleRewardBubble.actionCallback = OnDoubleReward;
			// 2 x REWARD!
			_doubleRewardBubble.SetTitle (string.Format (StringExtensions.Localize ("UI.DoubleCoinsTo"), _orderInDelivery.reward.Count<Coins> () * 2))
				.SetItemGlowClor (Colors.GLOW_COINS)
				// Watch Ad to get more coins (2x)
				.SetItemImage (typeof(Coins))
				.SetItemText ("x2")
				.SetIgnoreGlobalBehaviour (true)
				.SetDismissOutside (false)
				// On dismiss get reward
				.AddDismissListener ((p) => {
					// Dismissing the bubble claims the reward, so the order completes even when no
					// ad is watched.
					this.ClaimReward ();
				})
				// Attach to truck
				.Show (this);
		});
	}

	private void RefreshDoubleRewardBubble(GameEvent e) {
		bool adAvailable = AdManager.instance.IsRewardedAdAvailable (false);

		// The bubble appears only on the local player's finished truck while a rewarded ad is
		// available, and it is removed when ads go away.
		if (_doubleRewardBubble == null && adAvailable && _state == State.DONE && GameController.playerManager.IsCurrentPlayerMe ()) {
			ShowDoubleRewardBubble ();
		} else if (_doubleRewardBubble != null && !adAvailable) {
			DismissBubble ();
		}
	}
		
	private void OnDoubleReward() {
		AdManager.instance.ShowRewardedAd(this, ()=>{
			// Double the reward
			var count = _orderInDelivery.reward.Count<Coins>();
			// Adds the same coin count again, turning 50 into 100, before claiming.
			_orderInDelivery.reward.Add (new ProductCount (new Coins (), count));

			// Collect reward now
			this.ClaimReward ();

			Events.Trigger(GameEvent.Type.AD_WATCHED, this.GetType());
		}, null);
	}

	private void DismissBubble(){
		if (_doubleRewardBubble != null) {
			_doubleRewardBubble.Dismiss ();
			_doubleRewardBubble = null;
		}
	}

	public void ClaimReward () {
		
		// This guard makes repeated claims do nothing; the state goes to IDLE before the events
		// fire.
		if(this._state == State.DONE) {
			// Hide reward (collect animation was made in bubble)
			_deliveryBoxes.SetActive(false);
			_deliveryReward.SetActive(false);
			this._state = State.IDLE;

			Events.Trigger(GameEvent.Type.TRUCK_ORDER_COMPLETED, this._orderInDelivery);

			MyGameAnalytics.LogResourceGet (this._orderInDelivery.reward, MyGameAnalytics.RESOURCE_FLOW_WAY.Truck);

			// Collect reward (animation)
			this._orderInDelivery.CollectReward (this._deliveryReward.transform.position, true);

			DismissBubble ();
		}
	}

	public override bool OnClick(PointerEventData eventData) {
		if(!this.isInDelivery) {
			// Got to orders page
			return GameController.ordersBoard.OnClick(eventData);
		}

		return base.OnClick (eventData);
	}

	protected override string GetSoundKey ()
	{
		return "truckEngine";
	}

#endregion

#region savable

	public override void WriteState(ES2Writer writer) {
		writer.Write((int)_state);

		// An idle truck saves only its state; ReadState reads the extra fields only for states
		// other than idle.
		if(this._state != State.IDLE) {
			writer.Write(this._leaveDate.Ticks);
			writer.Write(this._orderInDelivery);
		}
	}

	protected override void OnResetState() {
		base.OnResetState ();

		_state = State.IDLE;
		_orderInDelivery = null;
		transform.position = GameController.parking.deliveryTruckSlot.outgoing.transform.position;
		transform.rotation = Quaternion.identity;
		_movementController.StopMoving();
		StopEngine();
		DismissBubble ();
		CancelInvoke (TryShorteningRoute);
	}

	public override void ReadState(StateReader reader) {
		this._state = (State)reader.Read<int>();
		if(this._state != State.IDLE) {
			this._leaveDate = new DateTime(reader.Read<long>());
			this._orderInDelivery = reader.Read<Order>();
			RestoreDeliveryState();
		}
	}

	private void OnApplicationPause(bool pause) {
		// Resume from suspended state
		if (!pause){
			
			// Wait a little bit to catch pending events (or completed movies)
			Invoke (() => {
				// The 1 s delay lets pending ad events arrive before the bubble is checked.
				RefreshDoubleRewardBubble (null);
			}, 1);
			
			if(_state == State.IN_DELIVERY || _state == State.GOING_BACK) {
				// Restore truck movement if needed
				RestoreDeliveryState();
			}
		}
	}

	private void TryShorteningRoute(){
		// Avoid recalls
		CancelInvoke (TryShorteningRoute);

		// Only shorten the route while the truck is not visible
		if (this._visibilityCallback.isVisible) {
			return;
		}

		// The route is shortened at most once per trip; the flag is reset when a delivery starts.
		if (!_shortened) {
			if (_state == State.IN_DELIVERY || _state == State.GOING_BACK) {

				// Get necessary data
				ParkingSlot slot = GameController.parking.deliveryTruckSlot; 
				Waypoint.Destination destination = _orderInDelivery.destination.destinationMask; 

				// Try to find waypoints for store/destination
				Waypoint waypoint = _movementController.FindWaypoint(
					_movementController.currentWaypoint, 
					slot.destinationMask, 
					destination,
					SHORTEN_TIME,
					_orderInDelivery.destination,
					false);

				if (waypoint != null) {
					ContinueAtWaypoint (waypoint, slot, destination);
				}
	
				// Flag that was shorteded since a time
				_shortened = true;
			}
		}
	}

	private void RestoreDeliveryState() {
		
		// Get necessary data
		ParkingSlot slot = GameController.parking.deliveryTruckSlot; 
		Waypoint.Destination destination = _orderInDelivery.destination.destinationMask; 

		// Get order in delivery
		double orderDuration = (Utils.CurrentTimeUtc() - this._leaveDate).TotalSeconds + ( !this._shortened ? 0 : SHORTEN_TIME );
		Waypoint waypoint = _movementController.FindWaypoint(
			slot.outgoing, 
			slot.destinationMask, 
			destination,
			orderDuration,
			_orderInDelivery.destination,
			true);

		ContinueAtWaypoint (waypoint, slot, destination);
	}

	private void ContinueAtWaypoint(Waypoint waypoint, ParkingSlot parking, Waypoint.Destination destination){

		// Missed the order estimated waypoint
		if (waypoint == null) {
			this.OnComingBack ();

			// Just let animate to comming back to the truck parking waiting for the reward
			_movementController.ContinueDelivery(parking, parking.incoming.end, parking.destinationMask);
		} else if ((waypoint.destinationFlags & destination) != 0) {
			// Waypoint for store/destination
			OnDeliveryStarted ();
			_movementController.ContinueDelivery(_orderInDelivery.destination, waypoint, destination);
		
		} else {
			// Otherwise the truck is on the return leg, heading to the parking slot.
			this.StartEngine ();
			this.OnComingBack ();

			// Continue delivery last known data 
			_movementController.ContinueDelivery(this._orderInDelivery.destination, waypoint, parking.destinationMask);
		
		}

	}

#endregion
}
