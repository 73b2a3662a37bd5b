using System;

// Information about a single package order and its state
public class OrderSlot : SerializableObject
{
	public int index; // Index in the orders board

	Order _order; // Current order
	System.Type _feature; // Current order for what - feature required to get the order. type of DeliveryTruck or Tractor
	int _secondsToNext; // Seconds to wait for the new order
	DateTime _nextOrderTime = DateTime.MinValue; // Time when the next order will appear

	public OrderSlot(int index, Type feature) {
		this.index = index;
		_feature = feature;
	}

	public void ApplyOrder(Order order) {
		_order = order;
	}
		
	public void RemoveOrder() {
		_order = null;
		// Wait time is fixed at removal so progress can be measured against it later.
		_secondsToNext = CalculateWaitTime();
		_nextOrderTime = Utils.CurrentTimeUtc().AddSeconds(_secondsToNext);
	}

	int CalculateWaitTime(){
        int waitTimeMin = Params.GetGeneralGameParam<int>("ORDER_WAIT_TIME_MIN");
        int waitTimeMax = Params.GetGeneralGameParam<int>("ORDER_WAIT_TIME");

        int level = GameController.farmLevel;
        // Wait grows with level: below level 5 and at exactly 5 the multiplier is 0; level 15
        // reaches full wait. Example: level 10 gives 0.25.
        float multiplier = UnityEngine.Mathf.Clamp(UnityEngine.Mathf.Pow(UnityEngine.Mathf.Max(level - 5, 0)/10f, 2f), 0, 1);
        int w = (int)UnityEngine.Mathf.Max(waitTimeMin, multiplier * waitTimeMax);
        // Short waits round down to 15 seconds, longer ones to whole minutes: 100 becomes 60.
        if(w < 60){//1 min
            return w - w % 15;
        }
        return w - w % 60;
	}

	// Clean timer so that the next order is generated
	public void ResetWaitTimer() {
		_nextOrderTime = DateTime.MinValue;
	}

	public void WriteState(ES2Writer writer) {
		// Stored as ticks; the order follows only if present, matching ReadState's read order.
		writer.Write(_nextOrderTime.Ticks);
		writer.Write(_order != null);
		if (_order != null) {
			writer.Write(_order);
		}
	}

	public void ReadState(StateReader reader) {
		_nextOrderTime = new DateTime(reader.Read<long>());
		if (reader.Read<bool>()) {
			_order = reader.Read<Order>();
		} else {
			_order = null;
		}
	}
		
	public Order order { get { return _order; } }
	public Type feature { get { return _feature; } }
    public bool isTruckSlot { get { return _feature.Equals(typeof(DeliveryTruck)); } }

	// Return time left to the next order. Can be negative for ready orders.
	public TimeSpan timeToNextOrder { get { return waiting ? _nextOrderTime - Utils.CurrentTimeUtc() : TimeSpan.Zero; } }


    public float waitingProgress{
        get{         
            // Runs from 0 to 1 while waiting; a loaded slot has _secondsToNext 0, since it is not
            // saved.
            return Convert.ToSingle((_secondsToNext - timeToNextOrder.TotalSeconds*1)/_secondsToNext);
        }
    }

	// Returns true if still waiting for an order
	public bool waiting { get { return Utils.CurrentTimeUtc() < _nextOrderTime; } }
}
