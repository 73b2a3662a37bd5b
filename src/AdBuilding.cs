using System;

/// <summary>
/// Building that rewards the player for watching a rewarded ad through the AdManager, within a
/// limit of ads per session and a delay between ads. The time of the last ad is saved.
/// </summary>
public abstract class AdBuilding : Building
{
	private DateTime _lastAdDate = DateTime.MinValue;
	private int _adsThisSession;

	/// <summary>
	/// Set while a tutorial step stands in for the ad: it receives the success and failure
	/// callbacks instead of the AdManager.
	/// </summary>
	public Action<Action, Action> watchAdFallback { get; set; }

	public bool adsEnabled { get; set; } = true;

	public DateTime lastAdDate
	{
		get { return _lastAdDate; }
	}

	protected override void OnGamePostLoad()
	{
		base.OnGamePostLoad();
		Events.Register(OnAdsAvailable, GameEvent.Type.ADS_AVAILABLE);
		RefreshVisualState();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Events.Unregister(OnAdsAvailable, GameEvent.Type.ADS_AVAILABLE);
	}

	private void OnAdsAvailable(GameEvent ev)
	{
		RefreshVisualState();
	}

	public bool IsAdAvailable()
	{
		if (!adsEnabled || !IsUnlocked())
		{
			return false;
		}
		if (watchAdFallback != null)
		{
			return true;
		}
		return _adsThisSession < GetAdsPerSession()
			&& (Utils.CurrentTime() - _lastAdDate).TotalHours >= GetAdsDelayInHours()
			&& AdManager.instance != null
			&& AdManager.instance.IsRewardedAdAvailable(IgnoreDailyLimits());
	}

	/// <summary>
	/// The success callback runs only after a fully watched ad, once the building has counted it.
	/// </summary>
	public void ShowAd(Action success)
	{
		Action onWatched = () => {
			OnAdWatched();
			if (success != null)
			{
				success();
			}
		};

		if (watchAdFallback != null)
		{
			watchAdFallback(onWatched, RefreshVisualState);
		}
		else if (AdManager.instance != null)
		{
			AdManager.instance.ShowRewardedAd(this, onWatched, RefreshVisualState);
		}
	}

	protected virtual void OnAdWatched()
	{
		_lastAdDate = Utils.CurrentTime();
		_adsThisSession++;
		RefreshVisualState();
		GameSerializer.TriggerSave();
	}

	protected virtual void RefreshVisualState()
	{
	}

	protected virtual int GetAdsPerSession()
	{
		return AdManager.ADS_PER_SESSION;
	}

	protected virtual bool IgnoreDailyLimits()
	{
		return false;
	}

	protected virtual float GetAdsDelayInHours()
	{
		return AdManager.AD_TIME_DELAY_IN_HOURS;
	}

	public override void WriteState(ES2Writer writer)
	{
		base.WriteState(writer);
		writer.Write(_lastAdDate.Ticks);
	}

	/// <summary>
	/// Saves before version 1011 kept the time in the subclasses, which skip it themselves.
	/// </summary>
	public override void ReadState(StateReader reader)
	{
		base.ReadState(reader);
		_lastAdDate = new DateTime(reader.ReadAfterVersion<long>(1011, DateTime.MinValue.Ticks));
	}
}
