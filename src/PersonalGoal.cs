/*
 * A personal goal: a score threshold, the chest type it rewards and whether that chest was taken.
 * WriteState stores the score, the chest type name and the flag in that order, and ReadState must
 * read them back in the same order.
 */
using System;

public class PersonalGoal: SerializableObject {

    private int _score;
    private Type _chestType;
    
    public PersonalGoal(int score, Type chestType) {
        _score = score;
        _chestType = chestType;
    }

    public PersonalGoal(StateReader reader) {
        ReadState(reader);
    }

    public bool rewardTaken {
        get;
        set;
    }

    public Type chestType {
        get {
            return _chestType;
        }
    }

    public int score {
        get {
            return _score;
        }
    }

    public void WriteState(ES2Writer writer) {
        writer.Write(_score);
        // Only the simple type name is stored. Type.GetType resolves such a name only for a type
        // without a namespace that lives in the calling assembly or mscorlib.
        writer.Write(_chestType.Name);
        writer.Write(rewardTaken);
    }

    public void ReadState(StateReader reader) {
        _score = reader.Read<int>();
        _chestType = Type.GetType(reader.Read<string>());
        rewardTaken = reader.Read<bool>();
    }
}
