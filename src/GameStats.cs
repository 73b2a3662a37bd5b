/*
 * Counts player achievements for the event types in MEASURED_DATA. The constructor puts a zero
 * entry for each of those types, so the getters and playerStats can index the dictionary directly.
 * After StartMonitoring subscribes HandleEvent, each order, cargo, quest or chest event adds 1,
 * and each love, coins or gems event adds its int payload. WriteState stores every entry as an int
 * type and a long total, then reports totals to native leaderboards. ReadState overwrites entries
 * on top of the zero defaults.
 */
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;
using VoxelBusters.NativePlugins;

//this class manages and keeps track of player stats.
public class GameStats : SerializableObject {
    #region constructors
    public GameStats() {
        foreach(GameEvent.Type ev in MEASURED_DATA) {
            _stats[ev] = 0;
        }
    }
    #endregion
    #region public methods
    /// <summary>
    /// Nothing is counted until this is called, because the constructor does not subscribe.
    /// </summary>
    public void StartMonitoring() {
        Events.Register(HandleEvent, MEASURED_DATA);
    }
    //NOTE: AACHTUNG! most values are pre-formatted strings
    public List<KeyValuePair<string, string>> GetStatsForDisplay() {
        List<KeyValuePair<string, string>> ret = new List<KeyValuePair<string,string>>();
        LanguageManager lmgr = LanguageManager.Instance;

        const string PREFIX = "Stat.{0}";

        foreach(GameEvent.Type ev in MEASURED_DATA) {
            // The localization key is built from the enum name, for example "Stat.QUEST_FINISHED".
            string key = lmgr.GetTextValue(string.Format(PREFIX, ev.ToString()));

            ret.Add(new KeyValuePair<string, string>(key, _stats[ev].ToString()));
        }

        return ret;

    }
    #endregion
    #region private
    /// <summary>
    /// The order of this array sets both the rows returned by GetStatsForDisplay and the keys
    /// zeroed by the constructor.
    /// </summary>
    private static GameEvent.Type[] MEASURED_DATA = new GameEvent.Type[] {
        GameEvent.Type.TRUCK_ORDER_COMPLETED,
        GameEvent.Type.TRAIN_CARGO_COMPLETED,
        GameEvent.Type.TRACTOR_ORDER_COMPLETED,
        GameEvent.Type.QUEST_FINISHED,
        GameEvent.Type.TREASURE_CHEST_COLLECTED,
        GameEvent.Type.LOVE_COLLECTED,
        GameEvent.Type.COINS_COLLECTED,
        GameEvent.Type.GEMS_COLLECTED,
    };

    //event dictionary
    private Dictionary<GameEvent.Type, string> _leaderboards = new Dictionary<GameEvent.Type, string>();

    //stats
    private Dictionary<GameEvent.Type, long> _stats = new Dictionary<GameEvent.Type, long>();

    //get methods
    public long completedDeliveryTruckOrders { get { return _stats[GameEvent.Type.TRUCK_ORDER_COMPLETED]; } }
    public long collectedLove { get { return _stats[GameEvent.Type.LOVE_COLLECTED]; } }
    public long treasureChestsCollected { get { return _stats[GameEvent.Type.TREASURE_CHEST_COLLECTED]; } }

    //event responder method, monitors desired stats
    private void HandleEvent(GameEvent ev) {
        // Event types not listed here are ignored.
        switch(ev.type) {
        case GameEvent.Type.TRUCK_ORDER_COMPLETED:
        case GameEvent.Type.TRAIN_CARGO_COMPLETED:
        case GameEvent.Type.TRACTOR_ORDER_COMPLETED:
        case GameEvent.Type.TREASURE_CHEST_COLLECTED:
        case GameEvent.Type.QUEST_FINISHED:
            Add(ev.type, 1);
            break;
        case GameEvent.Type.LOVE_COLLECTED:
        case GameEvent.Type.GEMS_COLLECTED:
        case GameEvent.Type.COINS_COLLECTED:
            // The payload is the collected amount, so a COINS_COLLECTED event carrying 250 adds
            // 250 to the coin total.
            Add(ev.type, ev.GetObject<int>());
            break;
        }
    }

    private void Add(GameEvent.Type ev, int amount) {
        long curr_value = 0;
        // TryGetValue leaves curr_value at 0 for a missing key, so a new key starts at amount. The
        // int amount is added to a long total.
        _stats.TryGetValue(ev, out curr_value);
        _stats[ev] = curr_value + amount;
    }

    public void ReadState(StateReader reader)
    {
        // The layout is an entry count followed by pairs of int type and long value, as written by
        // WriteState.
        int count = reader.Read<int>();
        for(int i = 0; i < count; i++) {
            GameEvent.Type ev = (GameEvent.Type)reader.Read<int>();
            _stats[ev] = reader.Read<long>();
        }
    }

    public void WriteState(ES2Writer writer)
    {
        writer.Write(_stats.Count);
        foreach(var key in _stats.Keys) {
            writer.Write((int)key);
            writer.Write(_stats[key]);
        }

        // Leaderboard scores are reported each time state is written, after the data is out.
        UpdateLeaderboards();
    }

    //update native game leaderboards (like Game Center on iOS)
    private void UpdateLeaderboards() {
        // This is skipped unless the local game-services user is signed in. Each mapped event that
        // has a stat reports its running total under the mapped global ID.
        if(NPBinding.GameServices.LocalUser.IsAuthenticated) {
            foreach(var pair in _leaderboards) {
                long score;
                if(_stats.TryGetValue(pair.Key, out score)) {
                    NPBinding.GameServices.ReportScoreWithGlobalID(pair.Value, score, OnScoreReported);
                }
            }
        }
    }

    /// <summary>
    /// The report result is ignored.
    /// </summary>
    private void OnScoreReported(bool success, string error) {
    }

    //get player's stats for display (profile popup)
    public PlayerStats playerStats {
        get {
            PlayerStats ret = new PlayerStats();

            ret.truckOrders = completedDeliveryTruckOrders;
            // These direct lookups rely on the zero entries added by the constructor.
            ret.trainOrders = _stats[GameEvent.Type.TRAIN_CARGO_COMPLETED];
            ret.tractorOrders = _stats[GameEvent.Type.TRACTOR_ORDER_COMPLETED];
            ret.quests = _stats[GameEvent.Type.QUEST_FINISHED];
            ret.chests = treasureChestsCollected;
            ret.love = collectedLove;
            ret.totalCoins = _stats[GameEvent.Type.COINS_COLLECTED];
            ret.totalGems = _stats[GameEvent.Type.GEMS_COLLECTED];
            // The day number comes from the duty controller, not from the counted stats.
            ret.day = GameController.dutyController.gameDayNumber;
            
            return ret;
        }
    }
    #endregion
}
