using System;
using UnityEngine;

/// <summary>
/// Bee of a Beehive: while honey is in production it flies to the nearest free nectar source,
/// gathers there, and carries the nectar back to the hive, one trip after another.
/// </summary>
public class Bee : ProducingAnimal {
	private readonly float _nectarGatheringTime = 3f;
	private readonly int _productivity = 1;

	private NectarSource _source;
	private bool _carrying;
	private bool _flyingHome;

	public override Type GetProductType() {
		return typeof(Honey);
	}

	public override Type GetHomeType() {
		return typeof(Beehive);
	}

	public override Product GetFood() {
		return new Honey();
	}

	/// <summary>
	/// Bees are never fed; the hive makes honey from the nectar they bring.
	/// </summary>
	public override bool CanEat() {
		return false;
	}

	public override bool NeedsJump(Vector3 target) {
		return false;
	}

	/// <summary>
	/// Bees keep working whatever they hear.
	/// </summary>
	public override void OnHearSound(Sound<Animal> sound) {
	}

	/// <summary>
	/// Starts the next trip unless one is under way. With no free source the bee tries again
	/// after a gathering time while some source still has nectar.
	/// </summary>
	public void StartDoingThings() {
		CancelInvoke(StartDoingThings);
		if (IsBusy() || !gameObject.activeInHierarchy) return;

		Beehive hive = building as Beehive;
		if (hive == null || !hive.productionController.IsInProduction()) return;

		if (_carrying) {
			FlyHome();
			return;
		}

		NectarSource source = GetNearestNectarSource();
		if (source == null) {
			if (AnyNectarLeft()) Invoke(StartDoingThings, NECTAR_GATHERING_TIME);
			return;
		}

		_source = source;
		_source.occupied = true;
		movement.MoveToTarget(_source.transform.position);
	}

	/// <summary>
	/// The nearest placed source that has nectar and is not taken by another bee.
	/// </summary>
	public NectarSource GetNearestNectarSource() {
		Vector3 from = building != null ? building.transform.position : transform.position;
		NectarSource nearest = null;
		float nearestDistance = float.MaxValue;
		foreach (Decoration decoration in GameController.decorations) {
			NectarSource source = decoration as NectarSource;
			if (source == null || !source.HasNectar() || (source.occupied && source != _source)) continue;
			float distance = Vector3.Distance(from, source.transform.position);
			if (distance < nearestDistance) {
				nearest = source;
				nearestDistance = distance;
			}
		}
		return nearest;
	}

	private bool AnyNectarLeft() {
		foreach (Decoration decoration in GameController.decorations) {
			NectarSource source = decoration as NectarSource;
			if (source != null && source.HasNectar()) return true;
		}
		return false;
	}

	public void OnNectarSourceReached() {
		if (_source == null) return;
		Invoke(GatherNectar, NECTAR_GATHERING_TIME);
	}

	private void GatherNectar() {
		if (_source == null) return;
		_carrying = _source.Take(productivity) > 0;
		_source.occupied = false;
		_source = null;
		if (_carrying) {
			FlyHome();
		} else {
			StartDoingThings();
		}
	}

	private void FlyHome() {
		_flyingHome = true;
		movement.MoveToTarget(building.transform.position);
	}

	public void OnBeehiveReached() {
		_flyingHome = false;
		if (_carrying) {
			_carrying = false;
			(building as Beehive).Collect(productivity);
		}
		StartDoingThings();
	}

	/// <summary>
	/// Drops the current trip and frees its source; nectar being carried is lost.
	/// </summary>
	public void ResetState() {
		CancelInvoke(GatherNectar);
		CancelInvoke(StartDoingThings);
		if (_source != null) {
			_source.occupied = false;
			_source = null;
		}
		_carrying = false;
		_flyingHome = false;
		movement.StopMoving();
	}

	public bool IsCarrying() {
		return _carrying;
	}

	public bool IsBusy() {
		return _source != null || _flyingHome;
	}

	public int productivity {
		get { return _productivity; }
	}

	/// <summary>
	/// Seconds a bee spends at a nectar source.
	/// </summary>
	public float NECTAR_GATHERING_TIME {
		get { return _nectarGatheringTime; }
	}

	/// <summary>
	/// A freeze (the hive being dragged) stops the flight; unfreezing resumes the trip.
	/// </summary>
	public override void SetFreeze(bool freeze) {
		base.SetFreeze(freeze);
		if (freeze) return;
		if (_source != null) {
			movement.MoveToTarget(_source.transform.position);
		} else if (_flyingHome) {
			FlyHome();
		} else {
			StartDoingThings();
		}
	}

	public override void Dispose() {
		ResetState();
		base.Dispose();
	}
}
