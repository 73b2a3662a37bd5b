/*
 * Runs the cinema building, which gives a gold treasure chest after a set number of watched ads.
 * The number is read from remote parameters, and the count of watched ads is saved with the
 * building. The position is fixed: the building cannot be moved, and its spot is restored after a
 * load.
 */
using System;
using UnityEngine;

public class Cinema : AdBuilding, UnlockableFeature
{
	private GameObject _cinemaGlow;
	private int _adsWatched;
	private int _adsForReward;
	private Vector3 _initialPosition;

	public int adsWatched
	{
		get { return _adsWatched; }
	}

	public int adsForReward
	{
		get { return _adsForReward; }
	}

	protected override void Awake()
	{
		base.Awake();

		// Registers this building as the town's single cinema and records the spot it was placed
		// at for ReadState.
		Town.cinema = this;
		_cinemaGlow = transform.Find("CinemaGlow").gameObject;
		_initialPosition = transform.position;
	}

	protected override void InitRemoteProperties()
	{
		base.InitRemoteProperties();
		
		_adsForReward = GameController.parameters.GetParam<int>("General", "CINEMA_ADS_FOR_SPECIAL_REWARD", Params.VALUE);
	}

	protected override void PlayFocusSound() { }

	protected override void RefreshVisualState()
	{
		_cinemaGlow.SetActive(IsAdAvailable());
	}

	protected override void OnAdWatched()
	{
		base.OnAdWatched();

		_adsWatched++;
		// The counter resets to 0 once the count is reached or exceeded.
		if (_adsWatched >= _adsForReward)
		{
			// For example, with a target of 5, the fifth ad spawns the chest and the count starts
			// again at 0.
			SpawnTreasureChest(typeof(TreasureChestGold));
			_adsWatched = 0;
		}
	}

	public override Type GetPanelType()
	{
		return typeof(CinemaPanel);
	}

	public override string GetPanelPrefab()
	{
		return Prefabs.UI_CINEMA_PANEL;
	}

	protected override void OnResetState()
	{
		base.OnResetState();
		
		_adsWatched = 0;
	}
	
	public override void WriteState(ES2Writer writer)
	{
		base.WriteState(writer);
		writer.Write(_adsWatched);
	}

	public override void ReadState(StateReader reader)
	{
		base.ReadState(reader);
		
		// For saves between 107 and 1011, a long value is skipped. The ad count is read only from
		// saves after 107, and is 0 otherwise.
		reader.IgnoreBetweenVersions<long>(107, 1011);
		_adsWatched = reader.ReadAfterVersion<int>(107, 0);
		
		// The position is put back to where Awake found it, whatever the loaded state set.
		transform.position = _initialPosition;
	}
	
	public override bool IsMovable()
	{
		return false;
	}
}
