/*
 * Keeps the player's lifetime competition record as one shared instance: total score, medal
 * counts, and the id and medal of the latest processed competition per type. When a competition
 * finishes, it fetches the player's rank and awards a medal by rank thresholds from game
 * parameters. It then publishes the medal counts together with the farm level as one packed number
 * to a medal leaderboard. The recorded event ids keep one competition from being counted twice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GlobalEventMetrics : SerializableObject {

	public enum Medal { None = 0, Bronze = 1, Silver = 2, Gold = 3 }

	/// <summary>
	/// Packing puts the level in the lowest three digits and the bronze, silver and gold counts in
	/// three-digit groups starting at 10^6, 10^9 and 10^12. Level 25 with 2 bronze and 1 silver
	/// gives 1,002,000,025. Any value of 1000 or more spills into the next group.
	/// </summary>
	public const long SEGMENT_SIZE = 1000;
	public const long SEGMENT_LEVEL = 1000;
	public const long SEGMENT_BRONZE = SEGMENT_LEVEL * SEGMENT_SIZE;
	public const long SEGMENT_SILVER = SEGMENT_BRONZE * SEGMENT_SIZE;
	public const long SEGMENT_GOLD = SEGMENT_SILVER * SEGMENT_SIZE;

	private static GlobalEventMetrics _instance;

	private long _totalScore;
    private bool _requiresAttention;

    /// <summary>
    /// Indexed by the Medal value, so slot 0 belongs to None and the getters read slots 1 to 3.
    /// </summary>
    private int[] _medals = new int[4];
    private Dictionary<Type, long> _recentEventIds = new Dictionary<Type, long>();
    private Dictionary<Type, int> _recentMedals = new Dictionary<Type, int>();

	private GlobalEventMetrics() {
		GameSerializer.RegisterController(this);
	}

	public static GlobalEventMetrics instance {
		get {
			if (_instance == null) {
				_instance = new GlobalEventMetrics();
			}
			return _instance;
		}
	}

	public static string GetMedalLeaderboard() {
		return Params.GetGeneralGameParam<string>("LEADERBOARD_MEDALS");
    }
	
    public void OnEventFinished(TimedEvent ev) {
		if(!(ev is Competition)) {
			return;
		}
		Competition comp = ev as Competition;
		if(ev.eventId != GetLastEventId(comp.GetType())) {
			// A score of zero skips the backend and uses int.MaxValue as the rank, which lands
			// past any smaller threshold.
			if (comp.score > 0) {
				Backend.instance.GetRank (comp.leaderBoard, comp.score, (rank) => OnRankRetrieved(comp, rank));
			} else {
				OnRankRetrieved(comp, int.MaxValue);
			}
		}
	}

	private void OnRankRetrieved(Competition comp, int rank) {
		_totalScore += comp.score;
		Type type = comp.GetType();
		// The id and the medal are recorded even when no medal is won, so the same event is not
		// processed again.
		_recentEventIds[type] = comp.eventId;

		Medal medal = GetMedalForRank(rank);
		_recentMedals[type] = (int)medal;
		if (medal != Medal.None) {
			GiveMedal(medal);
		}
	}

	public void GiveMedal(Medal medal) {
		_medals[(int)medal]++;
		Events.Trigger(GameEvent.Type.MEDAL_GIVEN, medal);
        long encodedScore = GetEncodedMedalsScore(GameController.farmLevel);
        GameController.playerManager.UpdatePlayerScore(GetMedalLeaderboard(), encodedScore);
        UIController.instance.ShowMedalReceivedPanel(medal, (p) => AnimateMedalCollection(medal, (p.contentView as MedalReceivedView)._medalIcon));
        _requiresAttention = true;
    }

    private void AnimateMedalCollection(Medal medal, Image medalIcon) {
        Transform medalIconDest = UIController.hud.socialButton.transform;
        new ProductCount(new GenericHUDItem(medalIconDest, medalIcon.sprite), 1).WithSpecialAnimation().CollectAndAnimate(medalIcon.transform.position, true);
    }

    public void OnAttentionPay() {
        _requiresAttention = false;
    }

    public Medal GetMedalForRank(int rank) {
		// Tiers are checked gold first, so thresholds are expected to rise from gold to bronze.
		// With 10, 100 and 1000, rank 50 gives silver, and rank 0 or below gives none.
		if(rank <= 0)
			return Medal.None;

		int goldThreshold = GetRankThreshold(Medal.Gold);
		if(rank <= goldThreshold)
			return Medal.Gold;

		int silverThreshold = GetRankThreshold(Medal.Silver);
		if(rank <= silverThreshold)
			return Medal.Silver;

		int bronzeThreshold = GetRankThreshold(Medal.Bronze);
		if(rank <= bronzeThreshold)
			return Medal.Bronze;

		return Medal.None;
	}

	public long GetEncodedMedalsScore(int playerLevel) {
		return playerLevel +
            bronzeMedals * SEGMENT_BRONZE + 
            silverMedals * SEGMENT_SILVER +
			goldMedals * SEGMENT_GOLD;
	}

	public int DecodeLevel(long encodedScore) {
		return (int) (encodedScore % GlobalEventMetrics.SEGMENT_LEVEL);
	}
	public int DecodeBronzeMedals(long encodedScore) {
		return (int) (encodedScore / GlobalEventMetrics.SEGMENT_BRONZE % GlobalEventMetrics.SEGMENT_SIZE);
	}
	public int DecodeSilverMedals(long encodedScore) {
		return (int) (encodedScore / GlobalEventMetrics.SEGMENT_SILVER % GlobalEventMetrics.SEGMENT_SIZE);
	}
	public int DecodeGoldMedals(long encodedScore) {
		return (int) (encodedScore / GlobalEventMetrics.SEGMENT_GOLD % GlobalEventMetrics.SEGMENT_SIZE);
	}

	private int GetRankThreshold(Medal medal) {
		// The key is the upper-cased medal name, such as GOLD_MEDAL_RANK_THRESHOLD.
		return Params.GetGeneralGameParam<int>(medal.ToString().ToUpper() + "_MEDAL_RANK_THRESHOLD");
	}

	public void WriteState(ES2Writer writer) {
        writer.Write<long>(_totalScore);
        writer.Write<int>(_medals);
        WriteDict(writer, _recentEventIds);
        WriteDict(writer, _recentMedals);
	}

    private void WriteDict<T>(ES2Writer writer, Dictionary<Type, T> dict) {
        writer.Write<int>(dict.Count);
        foreach (Type t in dict.Keys) {
            writer.Write<string>(t.Name);
            writer.Write<T>(dict[t]);
        }
    }

	public void ReadState(StateReader reader) {
        _totalScore = reader.Read<long>();
        _medals = reader.reader.ReadArray<int>();

        // Saves before version 1252 held a single event id, attributed to Competition, and no
        // recent medals.
        if (reader.version < 1252) {
            long eventId = reader.Read<long>();
            _recentEventIds[typeof(Competition)] = eventId;
        } else {
            ReadDict(reader, _recentEventIds);
            ReadDict(reader, _recentMedals);
        }
	}

    private void ReadDict<T>(StateReader reader, Dictionary<Type, T> dict) {
        int count = reader.Read<int>();
        for (int i = 0; i < count; i++) {
            // Keys are written as short type names and resolved back with Type.GetType.
            Type t = Type.GetType(reader.Read<string>());
            T val = reader.Read<T>();
            dict[t] = val;
        }
    }

    public Medal GetRecentMedal(Type competitionType) {
        int medal = 0;
        // A type never recorded yields 0, read as Medal.None; GetLastEventId likewise returns 0.
        _recentMedals.TryGetValue(competitionType, out medal);
        return (Medal) medal;
    }

    public long GetLastEventId(Type competitionType) {
        long eventId = 0;
        _recentEventIds.TryGetValue(competitionType, out eventId);
        return eventId;
    }

    public int bronzeMedals {
		get { return _medals[(int)Medal.Bronze]; }
	}

	public int silverMedals {
		get { return _medals[(int)Medal.Silver]; }
	}

	public int goldMedals {
		get { return _medals[(int)Medal.Gold]; }
	}

    public bool requiresAttention {
        get { return _requiresAttention; }
    }

    public long myScore {
        get { return GetEncodedMedalsScore(GameController.farmLevel); }
    }
}
