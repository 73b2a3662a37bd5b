/*
 * Holds nectar up to a capacity read from the Decorations parameters. Take drains it, while Water
 * refills it to capacity at the cost of one Water from storage, raises the watered event and shows
 * a rain cloud. Awake starts it full, and ReadState then overwrites the level with the value saved
 * after the base state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class NectarSource : Decoration {

	private int _capacity;
	private int _fill;
	private bool _occupied;

	public NectarSource() {
	}

	protected override void Awake() {
		base.Awake();
		_capacity = GameController.parameters.GetParam<int>("Decorations", GetType().Name, Params.CAPACITY);
		_fill = _capacity;
		_animator = GetComponentInChildren<Animator>();
	}

	public override bool OnClick(PointerEventData eventData) {
		UIController.instance.ShowNectarSourceInfoPanel(this, p => {
			if(!p.IsDialog()) {
				CameraController.instance.LockOnTarget(GetBounds(), this.transform.position, p.GetScreenFreeSpace());
			}
		});
		OnFocusGained();
		return true;
	}

	protected override void OnDropSuccessful() {
		base.OnDropSuccessful();
		Events.Trigger(GameEvent.Type.NECTAR_SOURCE_WATERED, null);
	}

	public void Water() {
		Storage.Remove(typeof(Water), 1);
		_fill = _capacity;
		// Watering also clears the occupied flag.
		_occupied = false;
		Events.Trigger(GameEvent.Type.NECTAR_SOURCE_WATERED, null);
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.RAIN_CLOUD, o => {
			var pos = this.transform.position;
			// The pooled cloud is placed 2.5 units up above this object and returned to the pool
			// after 2.5 seconds.
			pos.y = 2.5f;
			o.transform.position = pos;
			o.GetComponentInChildren<Animator>().Play("CloudRain");
			ObjectPool.Dispose(o, 2.5f);
		});
	}

	/// <summary>
	/// Hands out whatever it has: with fill 3 and amount 5 it returns 3 and leaves 0.
	/// </summary>
	public int Take(int amount) {
		if(_fill >= amount) {
			_fill -= amount;
			return amount;
		}
		int ret = _fill;
		_fill = 0;
		return ret;
	}

	public bool HasNectar() {
		return _fill > 0;
	}

	public bool occupied {
		get { return _occupied; }
		set { _occupied = value; }
	}

	/// <summary>
	/// Both focus overrides skip the base, so no outline appears and only the focus animation
	/// plays.
	/// </summary>
	public override void OnFocusGained() {
		PlayDefaultFocusAnimation();
	}

	public override void OnFocusLost() {
		PlayDefaultFocusAnimation();
	}

	public int fill {
		get { return _fill; }
	}

	public int capacity {
		get { return _capacity; }
	}

	public override void WriteState(ES2Writer writer) {
		base.WriteState(writer);
		// Written after the base state, matching the order ReadState reads it back.
		writer.Write(_fill);
	}

	public override void ReadState(StateReader reader) {
		base.ReadState(reader);
		_fill = reader.Read<int>();
	}
}
