/*
 * Player record used in server calls, FullSerializer serialization and the local save stream.
 * WriteState and ReadState must keep the same field order; the later fields are read through
 * ReadAfterVersion with a version number and a default. Equality and hashing depend on the server
 * id alone.
 */
using System;
using UnityEngine;
using FullSerializer;

/// <summary>
/// Player data.
/// </summary>
[Serializable]
public class Player: SerializableObject
{
    public const int AVATAR_DEFAULT = 0;
    public const int BASIC_AVATARS_COUNT = 17;

    public const int IOS = 0;
    public const int Android = 1;

    public string id = string.Empty;
    public string localId = string.Empty;
    public string facebookId = string.Empty;
    public string gameCenterId = string.Empty;

    /// <summary>
    /// Kept as text; roadsideShopIdLong parses it and yields 0 for null or non-numeric values.
    /// </summary>
    public string roadsideShopId;//LONG

    public string name = string.Empty;
    public int level;
    public int platform;
    public int localTimeOffset;
    public int networkTimeOffset;

    public long score;
    public long likes;

    public long medalScore;

    public bool banned;

    public bool modified;

    /// <summary>
    /// Starts at 4, not at AVATAR_DEFAULT.
    /// </summary>
    public short avatarIndex = 4;

    /// <summary>
    /// Excluded from FullSerializer output, as is roadsideShopIdLong.
    /// </summary>
    [fsIgnore]
    public Sprite avatar;

    [fsIgnore]
    public long roadsideShopIdLong
    {
        get
        {
            long id = 0;
            long.TryParse(roadsideShopId, out id);
            return id;
        }
    }

	public string[] signatures;

    public Player()
    {
        // Only iPhone builds record IOS; every other runtime, the editor included, is stored as
        // Android.
        this.platform = UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer ? Player.IOS : Player.Android;
    }

    public bool IsValid()
    {
        // Checks only for null, so the empty-string defaults pass.
        return id != null && localId != null && facebookId != null && gameCenterId != null && name != null;
    }

    public void WriteState(ES2Writer writer)
    {
        // Order must match ReadState. gameCenterId, banned, modified and signatures are not
        // written, and the shop id is written as a long, so a non-numeric id reads back as "0".
        writer.Write(id);
        writer.Write(localId);
        writer.Write(facebookId);
        writer.Write(name);
        writer.Write(roadsideShopIdLong);
        writer.Write(level);
        writer.Write(platform);
        writer.Write(localTimeOffset);
        writer.Write(networkTimeOffset);
        writer.Write(score);
        writer.Write(likes);
        writer.Write(medalScore);
        writer.Write(avatarIndex);
    }

	public void ReadState(StateReader reader)
	{
        id = reader.Read<string>();
        localId = reader.Read<string>();
        facebookId = reader.Read<string>();
        name = reader.Read<string>();
        roadsideShopId = reader.Read<long>().ToString();
        level = reader.Read<int>();
        platform = reader.Read<int>();
        localTimeOffset = reader.Read<int>();
        networkTimeOffset = reader.Read<int>();
        score = reader.ReadAfterVersion(1017, 0L);
        likes = reader.ReadAfterVersion(1021, 0L);
        medalScore = reader.ReadAfterVersion(1021, 0L);
        avatarIndex = reader.ReadAfterVersion<short>(1141, 0);
	}

    public override bool Equals(object obj)
    {
        if (obj is Player)
        {
            var p = obj as Player;
            // Two players are equal when their ids match, whatever their other fields hold.
            return Utils.NullEquals(this.id, p.id);
        }
        return false;
    }

    public override int GetHashCode()
    {
        // Built from id only, consistent with Equals.
        return this.id.GetHashCode() * 31;
    }

    public override string ToString()
    {
        return string.Format("Player {0}, id: {1}, localId: {2}, gamecenterId: {3}, facebookId: {4}, level: {5}, score: {6}, likes: {7}, banned: {8}, modified: {9}",
            name, id, localId, gameCenterId, facebookId, level, score, likes, banned, modified);
    }
}

/// <summary>
/// JSON body for updatePlayerWithStats, pairing the player with a PlayerStats.
/// </summary>
[Serializable]
public class PlayerUpdate
{
    public Player player;
    public PlayerStats stats;

    public PlayerUpdate() {}
}

[Serializable]
public class PlayerStats
{
    public long truckOrders;
    public long trainOrders;
    public long tractorOrders;
    public long quests;
    public long chests;
    public long love;
    public long totalCoins;
    public long totalGems;
    public long day;

    public PlayerStats() {}
}
