/*
 * Gates and shows Appodeal rewarded videos, and keeps a saved count of completed views for each
 * day. Startup initializes the SDK and installs one listener object. Before each show,
 * ShowRewardedAd writes fresh success and failure delegates into that listener, and the listener
 * clears both after firing either one, so each show produces at most one outcome. Availability
 * requires network access, SDK readiness and a daily cap read from remote parameters. OnAdWatched
 * appends each completed view as a timestamp, GetAdsLeftToday counts those timestamps against the
 * cap, and the serialization pair writes and reads them as tick counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using UnityEngine;

public class AdManager : LazyMonoBehaviour, SerializableObject
{
	/// <summary>
	/// Filled from the remote parameter ADS_PER_SESSION in InitRemoteProperties.
	/// </summary>
	public static int ADS_PER_SESSION;
	/// <summary>
	/// Cooldown in hours used by IsRewardedAdAvailableForTime and GetTimeToNextAd, loaded from the
	/// AD_DELAY_IN_HOURS parameter.
	/// </summary>
	public static int AD_TIME_DELAY_IN_HOURS;

    /// <summary>
    /// Daily cap on completed views. At zero or below, GetAdsLeftToday is never positive, so ads
    /// are blocked unless the daily limit is ignored.
    /// </summary>
    private int _maxAdsDaily;
    private static AdManager _instance;
    private AppodealAdListener _appodealListener;
    /// <summary>
    /// Timestamps of completed views. OnAdWatched drops entries from other days before it adds one.
    /// ReadState can restore older entries, but GetAdsLeftToday ignores them because it filters by
    /// date.
    /// </summary>
    private List<DateTime> _adsWatchedDates = new List<DateTime>();

    public static AdManager instance
    {
        get { return _instance; }
    }
    
    protected override void Awake()
    {
        // Destroys a different, already-set instance so that the static accessor refers to the
        // newest AdManager.
        if (_instance != this && _instance != null)
            GameObject.Destroy(_instance);

        // Registers this object with GameSerializer, and it implements the WriteState and
        // ReadState pair below.
        GameSerializer.RegisterController(this, false);
        _instance = this;

        base.Awake();
    }

    protected override void OnGameInitialized()
    {
        base.OnGameInitialized();

        string appKey = "YOUR_APPODEAL_APP_KEY";

        Appodeal.disableLocationPermissionCheck();
        Appodeal.disableWriteExternalStoragePermissionCheck();
        Appodeal.disableNetwork("mobvista");
        Appodeal.disableNetwork("vungle");
        Appodeal.disableNetwork("yandex");
        Appodeal.initialize(appKey, Appodeal.REWARDED_VIDEO, true);

        Appodeal.setTesting(Utils.DEBUG_MODE);
        _appodealListener = new AppodealAdListener();
        // This single listener receives every rewarded-video event, and ShowRewardedAd swaps its
        // delegates for each show.
        Appodeal.setRewardedVideoCallbacks(_appodealListener);

        // Fires ADS_AVAILABLE once an ad is loaded and showable. The condition passes true, so the
        // daily cap is not considered here.
        RunWhen(
            () => Events.Trigger(GameEvent.Type.ADS_AVAILABLE, null),
            () => IsRewardedAdAvailable(true),
            1f);

    }

    protected override void OnGamePostLoad()
    {
        base.OnGamePostLoad();

        // Disables the admob network after load when the player manager says scores cannot be
        // reported.
        if (!GameController.playerManager.CanReportScores())
        {
            Appodeal.disableNetwork("admob");
        }

        if (Utils.DEBUG_MODE)
        {
            Appodeal.showTestScreen();
        }
    }

    protected override void InitRemoteProperties()
    {
        base.InitRemoteProperties();

		ADS_PER_SESSION 					= GameController.parameters.GetParam<int>("General", "ADS_PER_SESSION", Params.VALUE);
		AD_TIME_DELAY_IN_HOURS 					= GameController.parameters.GetParam<int>("General", "AD_DELAY_IN_HOURS", Params.VALUE);
		_maxAdsDaily 					= GameController.parameters.GetParam<int>("General", "MAX_ADS_DAILY", Params.VALUE);
    }

    #region Ad applicability rules
    private void OnGamePaused(bool paused)
    {
        // Only on resume, announces availability if an ad is ready and the daily cap still allows
        // one.
        if (!paused)
        {
            if (IsRewardedAdAvailable(false))
            {
                Events.Trigger(GameEvent.Type.ADS_AVAILABLE, null);
            }
        }
    }

    /// <summary>
    /// The conditions short-circuit, so the SDK is never queried while the network is unavailable.
    /// </summary>
    public bool IsRewardedAdAvailable(bool ignoreDailyLimit = false)
    {
        return BackendManager.isNetworkAvailable
            && IsAdReady()
            && (ignoreDailyLimit || IsAdAvailableToday());
    }

    private bool IsAdReady()
    {
        // An ad counts as ready only when it is both loaded and showable.
        return Appodeal.isLoaded(Appodeal.REWARDED_VIDEO)
            && Appodeal.canShow(Appodeal.REWARDED_VIDEO);
    }

    public void ShowRewardedAd(object source, Action success, Action failed)
    {
        // Re-checks availability, including the daily cap. On failure, failed runs at once and the
        // listener's delegates stay untouched.
        if (!IsRewardedAdAvailable())
        {
            if (failed != null)
                failed();
            return;
        }

        // Records the view before the caller's success runs, so GetAdsLeftToday already includes
        // it inside success.
        Action successWrapper = delegate ()
        {
            OnAdWatched();

            if (success != null)
                success();
        };

        // Overwriting the delegates replaces any left from an earlier show. Both are handed to
        // Invoke with a 0.05f delay instead of being run directly inside the SDK callback.
        _appodealListener.onSuccess = () =>
        {
            Invoke(successWrapper, 0.05f);
        };

        _appodealListener.onFailed = () =>
        {
            Invoke(failed, 0.05f);
        };

        // The caller's runtime type name is used as the placement name, so source must be
        // non-null.
        Appodeal.show(Appodeal.REWARDED_VIDEO, source.GetType().Name);
    }

    private void OnAdWatched()
    {
        DateTime now = Utils.CurrentTime();

        // Keeps only entries with today's date, then appends now. For example, two views yesterday
        // and one today leave two entries after this call.
        _adsWatchedDates = _adsWatchedDates
            .Where(date => date.Date == now.Date)
            .ToList();
        _adsWatchedDates.Add(now);
    }

    private bool IsAdAvailableToday()
    {
        int adsLeft = GetAdsLeftToday();

        return adsLeft > 0;
    }

    public static int GetAdsLeftToday()
    {
        DateTime today = Utils.CurrentTime();

        // Example: with a cap of 5 and three entries dated today, this returns 2. It reads the
        // static instance, so an AdManager must already have run Awake.
        return instance._maxAdsDaily - instance._adsWatchedDates.Count(d => d.Date == today.Date);
    }

    public static bool IsRewardedAdAvailableForTime(DateTime time)
    {
        // Example: with a delay of 4 and a time 3.5 hours ago, this returns false.
        return Utils.CurrentTime().Subtract(time).TotalHours >= AD_TIME_DELAY_IN_HOURS;
    }

    public static TimeSpan GetTimeToNextAd(DateTime time)
    {
        // The result is negative once the delay has already passed.
        return time.AddHours(AD_TIME_DELAY_IN_HOURS).Subtract(Utils.CurrentTime());
    }

    #endregion
    #region Serialization
    public void WriteState(ES2Writer writer)
    {
        // The format is a count followed by one long tick value per entry, and ReadState reads it
        // back in the same order.
        writer.Write<int>(_adsWatchedDates.Count);

        _adsWatchedDates.ForEach(date => writer.Write<long>(date.Ticks));
    }

    public void ReadState(StateReader reader)
    {
        int count = reader.Read<int>();

        // Replaces the list instead of appending, so a load fully overwrites the in-memory
        // history.
        _adsWatchedDates = new List<DateTime>();

        for (int i = 0; i < count; i++)
        {
            _adsWatchedDates.Add(new DateTime(reader.Read<long>()));
        }
    }
    #endregion
    #region Helpers
    private class AppodealAdListener : IRewardedVideoAdListener
    {
        /// <summary>
        /// ShowRewardedAd sets these for each show, and RunCallback clears them.
        /// </summary>
        public Action onSuccess, onFailed;

        public void onRewardedVideoClosed(bool finished)
        {
            Debug.Log("Rewarded video closed with result: " + finished);

            // A video watched to the end reports success, and one closed early reports failure.
            if (finished)
            {
                RunCallback(onSuccess);
            }
            else
            {
                RunCallback(onFailed);
            }
        }

        public void onRewardedVideoExpired()
        {
        }

        public void onRewardedVideoFailedToLoad()
        {
            Debug.Log("Rewarded video failed to load");
            // A load failure also reports failure to any pending show.
            RunCallback(onFailed);
        }

        public void onRewardedVideoFinished(double amount, string name)
        {
            Debug.Log("Rewarded video finished");
        }

        public void onRewardedVideoLoaded(bool cache)
        {
            Debug.Log("Rewarded video loaded");
        }

        public void onRewardedVideoShown()
        {
            Debug.Log("Rewarded video shown");
        }

        public void OnFailed()
        {
            RunCallback(onFailed);
            Debug.Log("On ad failed");
        }

        /// <summary>
        /// Runs the callback if set, then clears both delegates so that a later event cannot fire a
        /// show that was already handled.
        /// </summary>
        private void RunCallback(Action callback)
        {
            if (callback != null)
                callback();

            onSuccess = null;
            onFailed = null;
            Debug.Log("Callbacks reset");
        }
    }
    #endregion
}
