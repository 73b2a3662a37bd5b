/*
 * Drives construction over wall-clock time for the Building on the same GameObject. Progress is
 * the elapsed seconds since _constructionStartTime divided by the building's construction time,
 * and a start time of 0 means finished. The Construction coroutine polls every 0.1 s, swapping
 * stage models or updating scaffolding, and finally applies the level model and calls
 * Building.OnConstructionFinished. Only the start time is saved; ReadState flags the construction
 * as serialized and resumes it.
 */
using System;
using System.Collections;
using UnityEngine;

public class BuildingConstructionController : MonoBehaviour, SerializableObject
{
	Building _building;
	
	Scaffolding _scaffolding;

	float _constructionProgress;

	double _constructionStartTime;

	bool _serializedConstruction;

	bool _stagedConstruction;

	/// <summary>
	/// Receives the remaining seconds and returns a price; it can be replaced through
	/// OverrideRushPriceProvider.
	/// </summary>
	Func<int, int> _rushPriceProvider = StoreInventory.GetRushPrice;

	void Awake()
	{
		_building = gameObject.GetComponent<Building>();
		// Construction is staged when the building reports any stages; this is fixed once in
		// Awake.
		_stagedConstruction = _building.GetConstructionStagesCount() > 0;
	}

	public void Construct(bool constructInstantly)
	{
		_constructionStartTime = Utils.CurrentTimeSeconds();
		Build(constructInstantly);
	}

	public void OverrideRushPriceProvider(Func<int, int> provider)
	{
		_rushPriceProvider = provider;
	}

	void Build(bool constructInstantly)
	{
		// Construction is instant when requested or when construction time is 0, which also avoids
		// dividing by zero in GetProgress.
		if (constructInstantly || _building.GetConstructionTime() == 0)
		{
			ConstructInstantly();
		}
		else
		{
			if (!serializedConstruction && !_stagedConstruction)
			{
				SoundManager.instance.Play("constructionStarted", gameObject);
			}
			StartCoroutine(Construction());
		}
	}

	public void RushConstruction(ProductCount price)
	{
		// A start time of 0 makes GetProgress return 1, so the coroutine loop exits after its next
		// poll.
		_constructionProgress = 1;
		_constructionStartTime = 0;

		if (price != null)
		{
			MyGameAnalytics.LogResourceSpend(price, MyGameAnalytics.RESOURCE_FLOW_WAY.ProductOrResource, _building.GetType().ToString());
		}

		Events.Trigger(GameEvent.Type.BUILDING_CONSTRUCTION_RUSHED, _building);
	}

	IEnumerator Construction()
	{
		var timeDelta = 0.1f;

		var stage = 0;
		var stageCount = _building.GetConstructionStagesCount();
		if (!_stagedConstruction)
		{
			ObjectPool.GetObjectAsync<GameObject>(Prefabs.SCAFFOLDING, obj =>
			{
				_scaffolding = obj.GetComponent<Scaffolding>();
				_scaffolding.Attach(_building);
			});
			_building.ApplyModel(Prefabs.GetBuildingLevel(_building, 1));
		}
		else
		{
			_building.ApplyModel(null);
		}

		var wait = new WaitForSeconds(timeDelta);
		while (_constructionProgress < 1)
		{
			_constructionProgress = GetProgress();

			if (_stagedConstruction)
			{
				// With 3 stages and progress 0.5 this gives (int)1.5 + 1 = 2, and progress 0 gives
				// stage 1. Progress of 1 or more gives 4, which exceeds the count and is skipped;
				// the finished model comes from OnConstructionFinished.
				var stageTmp = (int)(_constructionProgress * stageCount) + 1;
				if (stageTmp != stage && stageTmp <= stageCount)
				{
					stage = stageTmp;
					_building.ApplyModel(Prefabs.GetConstructionStage(_building, stage));
				}
			}
			else if (_scaffolding != null)
			{
				_scaffolding.OnConstructionProgress(_constructionProgress);
			}

			yield return wait;
		}

		OnConstructionFinished();
	}

	void OnConstructionFinished()
	{
		_constructionStartTime = 0;
		// The building's own completion logic runs only after the level model has been applied.
		_building.ApplyModel(Prefabs.GetBuildingLevel(_building, _building.currentLevel), () => _building.OnConstructionFinished());
		if (_scaffolding != null)
		{
			_scaffolding.Finish();
		}

		// Zero-time builds fire BUILDING_FINISHED directly; timed ones fire
		// BUILDING_CONSTRUCTION_FINISHED.
		if (_building.GetConstructionTime() == 0)
		{
			Events.Trigger(GameEvent.Type.BUILDING_FINISHED, _building);
		}
		else
		{
			Events.Trigger(GameEvent.Type.BUILDING_CONSTRUCTION_FINISHED, _building);
		}
	}

	public float GetProgress()
	{
		// Started 30 s ago with a construction time of 120 gives 0.25. The value is not clamped
		// and can exceed 1.
		return _constructionStartTime == 0 ? 1 : (float)(Utils.CurrentTimeSeconds() - _constructionStartTime) / _building.GetConstructionTime();
	}

	public int GetSecondsLeft()
	{
		// This uses the cached progress, updated only by the coroutine. With a time of 120 and
		// progress 0.25, it returns 90.
		return _constructionProgress < 1 ? Mathf.CeilToInt(_building.GetConstructionTime() - _building.GetConstructionTime() * _constructionProgress) : 0;
	}

	public bool IsCompleted()
	{
		return GetProgress() >= 1;
	}

	public int GetRushPrice()
	{
		return _rushPriceProvider.Invoke(Mathf.RoundToInt(_building.GetConstructionTime() * (1 - _constructionProgress)));
	}

	void ConstructInstantly()
	{
		// A construction restored from a save only re-applies the level model and grants no
		// experience. A fresh instant build finishes normally and claims experience.
		if (_serializedConstruction)
		{
			if (_building.HasMultipleModels())
			{
				_building.ApplyModel(Prefabs.GetBuildingLevel(_building, _building.currentLevel), () => _building.OnConstructionFinished());
			}
		}
		else
		{
			OnConstructionFinished();
			_building.ClaimExpForConstruction();
		}
	}

	public virtual void WriteState(ES2Writer writer)
	{
		writer.Write(_constructionStartTime);
	}

	public virtual void ReadState(StateReader reader)
	{
		_constructionStartTime = reader.Read<double>();
		_serializedConstruction = true;
		// Construction resumes instantly when time has run out, the level is above 1, or the saved
		// state was already usable.
		Build(GetProgress() >= 1 || _building.currentLevel > 1 || _building.constructionReady);
	}

	public void OnReset()
	{
		if (_scaffolding != null)
		{
			ObjectPool.Dispose(_scaffolding.gameObject);
			_scaffolding = null;
		}

		_constructionStartTime = 0;
		_serializedConstruction = false;
		_constructionProgress = 0;
	}

	public bool serializedConstruction
	{
		get
		{
			return _serializedConstruction;
		}
	}

	public bool stagedConstruction
	{
		get
		{
			return _stagedConstruction;
		}
	}
}
