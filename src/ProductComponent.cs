/*
 * A clickable dropped production result: a click collects the recipe reward at the object's
 * position. Success fires an event and returns the object to the pool; failure shows the
 * storage-full alert and leaves the object in place.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ProductComponent : ClickableComponent
{
	private Recipe _producedStuff;

	public override bool OnClick(PointerEventData eventData){
		Collect();
		return true;
	}
	
	public bool Collect(){
		if (_producedStuff.reward.Collect(transform.position, true, "pickup")){
			Events.Trigger(GameEvent.Type.PRODUCTION_RESULT_COLLECTED, _producedStuff);
			ObjectPool.Dispose(gameObject);
			return true;
		}
		else {
			UIController.instance.ShowStorageFullAlert(_producedStuff.product);
			return false;
		}
	}
	
	public Recipe producedStuff{
		set { this._producedStuff = value; }
	}

}
