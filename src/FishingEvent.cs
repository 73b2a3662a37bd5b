/*
 * Competition whose score is the sum of the best catch mass for each listed species. The species
 * come from the event info's comma-separated type names, and _fishScores keeps one integer best
 * per species at the same index. State is saved as that int array plus the class names.
 */
using System;
using System.Linq;

public class FishingEvent : Competition
{
    public const int SCORE_PRECISION = 2;

    private Type[] _fishTypes;
    private int[] _fishScores;

    public FishingEvent(GlobalEventInfo ev) : base(ev)
    {
        string[] aliases = ev.bonusType.Split(',');
        // Type.GetType yields null for a name it cannot resolve, so such entries stay null.
        _fishTypes = aliases.Select(type => Type.GetType(type.Trim())).ToArray();
        _fishScores = new int[aliases.Length];
    }

    public FishingEvent(StateReader reader) : base(reader)
    {
    }

    public override bool Matches(TimedEvent other)
    {
        if (other is FishingEvent)
        {
            FishingEvent evt = other as FishingEvent;
            // Events match only when they list the same species in the same order and start at the
            // same time.
            return _fishTypes.SequenceEqual(evt._fishTypes) && startTime == other.startTime;
        }
        return false;
    }

    public override bool CanUpdateScore(GameEvent ev)
    {
        if (base.CanUpdateScore(ev))
        {
            Fish fish = ev.GetObject<Fish>();
            int index = Array.IndexOf(_fishTypes, fish.GetType());
            return index >= 0;
        }
        return false;
    }

    public override void UpdateScore(int score, GameEvent ev)
    {
        Fish fish = ev.GetObject<Fish>();
        int index = Array.IndexOf(_fishTypes, fish.GetType());
        // Only an improvement replaces a species' best, and the total is then recomputed. For
        // example, bests [1250, 800] and a new 900 for the second species give [1250, 900] and a
        // score of 2150.
        if (_fishScores[index] < score)
        {
            _fishScores[index] = score;
            this.score = _fishScores.Sum();
        }
    }

    public float GetFishMass(int index)
    {
        return Utils.IntToFloat(_fishScores[index], SCORE_PRECISION);
    }

    public Type GetFishType(int index)
    {
        return _fishTypes[index];
    }
    
    public int fishTypeCount
    {
        get { return _fishTypes.Length; }
    }
    
    public override ScoreUpdate GetScoreData()
    {
        ScoreUpdate update = base.GetScoreData();
        update.detailedScore = _fishScores;
        return update;
    }

    public override void WriteState(ES2Writer writer)
    {
        base.WriteState(writer);
        writer.Write(_fishScores);
        // Only the simple class name is written, and ReadState resolves it again with
        // Type.GetType. A null type is saved as an empty string.
        writer.Write(_fishTypes.Select(t => t != null ? t.Name : string.Empty).ToArray());
    }

    public override void ReadState(StateReader reader)
    {
        base.ReadState(reader);
        _fishScores = reader.reader.ReadArray<int>();
        string[] fishTypes = reader.reader.ReadArray<string>();
        _fishTypes = fishTypes.Select(type => Type.GetType(type.Trim())).ToArray();
    }
}
