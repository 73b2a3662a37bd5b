/*
 * Holds the casino's single stored spin. It registers itself as Town.casino, shows a glow while an
 * ad or a spin is available, and saves the spin count after the base state.
 */
using System;
using UnityEngine;

public class Casino : AdBuilding, UnlockableFeature
{
	int _spins;
	GameObject _casinoGlow;

	protected override void Awake()
	{
		base.Awake();
		Town.casino = this;

		_casinoGlow = transform.Find("CasinoGlow").gameObject;
	}

	protected override void PlayFocusSound()
	{
		
	}

	protected override void RefreshVisualState()
	{
		_casinoGlow.SetActive(IsAdAvailable() || _spins > 0);
	}

	protected override void OnAdWatched()
	{
		base.OnAdWatched();
		AddSpin();
	}

	public int GetSpins()
	{
		return _spins;
	}

	public void AddSpin()
	{
		// Spins are capped at one: adding while one is held does nothing, and UseSpin always drops
		// the count back to zero.
		if (_spins == 0)
		{
			_spins++;
			RefreshVisualState();
		}
	}

	public void UseSpin()
	{
		if (_spins > 0)
			_spins = 0;
	}

	public override Type GetPanelType()
	{
		return typeof(CasinoPanel);
	}

	public override string GetPanelPrefab()
	{
		return Prefabs.UI_CASINO_PANEL;
	}
		
	public override void WriteState(ES2Writer writer)
	{
		base.WriteState(writer);
		writer.Write(_spins);
	}

	public override void ReadState(StateReader reader)
	{
		// The read order mirrors WriteState, so the base state comes first and the spin count
		// second.
		base.ReadState(reader);
		_spins = reader.Read<int>();
		reader.IgnoreBetweenVersions<long>(107, 1011);
	}

	public override bool IsMovable()
	{
		return false;
	}
}
