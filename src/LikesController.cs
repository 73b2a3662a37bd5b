/*
 * Tracks likes the local player has received and which farms they have liked. _realLikeCount is
 * the received total, set from the backend on init or raised by each PLAYER_LIKED event, while
 * _likeCount is the claimed and saved part; their difference is likesToClaim, and onLikeEvent
 * fires when new likes may be claimable. LikePlayer sends a like and records the target's id hash
 * so CanLike refuses a repeat. Claimed count and liked hashes persist through ReadState and
 * WriteState in one fixed order.
 */
using System;
using System.Collections.Generic;

public class LikesController : LazyMonoBehaviour, SerializableObject
{
    /// <summary>
    /// Starts with an empty handler so raising the event never hits null when nothing subscribed.
    /// </summary>
    public event Action onLikeEvent = delegate { };

    private   long           _likeCount = 0;
    private   long           _realLikeCount = 0;
    /// <summary>
    /// Holds hashes of player ids, not the ids, so two ids with equal hashes count as one liked
    /// farm.
    /// </summary>
    private   HashSet<int>   _likedFarms = new HashSet<int>();

    protected override void Awake()
    {
        GameSerializer.RegisterController(this, true);
        base.Awake();
        Events.Register(OnPlayerLiked, GameEvent.Type.PLAYER_LIKED);
    }

    protected override void OnBackendInitialized()
    {
        base.OnBackendInitialized();

        // Checking whether we can update likes
        PlayerManager playerManager = GameController.playerManager;
        // The received count is only taken from the backend when the current player is the local
        // one.
        if (playerManager.player != null && playerManager.IsCurrentPlayerMe())
        {
            _realLikeCount = playerManager.player.likes;
        }

        // Example: saved _likeCount 5 and backend likes 8 raises onLikeEvent with 3 likes to
        // claim.
        if (_realLikeCount > _likeCount)
        {
            DispatchLikesToClaim();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Events.Unregister(OnPlayerLiked, GameEvent.Type.PLAYER_LIKED);
    }

    public int LikeCurrentPlayer()
    {
        Player player = GameController.playerManager.currentPlayer;
        LikePlayer(player);
        // Returns the count after any local increment, also when the like was refused.
        return (int) player.likes;
    }

    public void LikePlayer(Player player)
    {
        if (CanLike(player))
        {
            Backend.instance.LikePlayer(player, delegate(bool result)
            {
                // We've liked player = can't do that again
                // Except that I don't care if the call was successful
            });
            // Recorded and counted at once without waiting for the backend result, so a failed
            // call still blocks a second like.
            _likedFarms.Add(player.id.GetHashCode());
            player.likes++;
        }
    }

    public bool CanLike(Player player)
    {
        return player != null &&
               !Utils.IsEmpty(player.id) &&
               GameController.playerManager.CanReportScores(player) &&
               !GameController.playerManager.IsMe(player) &&
               !_likedFarms.Contains(player.id.GetHashCode());
    }

    public void OnLikesClaimed()
    {
        // After this likesToClaim is 0 until more likes arrive.
        _likeCount = _realLikeCount;
    }

    // EVENTS ---------------------------------------------------------------------------------------------------------
    
    // Someone liked current user
    private void OnPlayerLiked(GameEvent ev)
    {
        BackendEvent playerEvent = ev.GetObject<BackendEvent>();
        if (GameController.playerManager.IsMe(playerEvent.player))
        {
            // Each event adds exactly one received like.
            _realLikeCount++;
            DispatchLikesToClaim();
        }
    }

    // ==============================================================================================
    // SERIALIZATION
    // ==============================================================================================

    public void ReadState(StateReader reader)
    {
        // Likes received by me
        _likeCount = reader.Read<long>();

        // Community, whose farms we've already liked
        int count = reader.Read<int>();
        // Reads a long, an int count, then that many int hashes, the same order WriteState writes.
        for (int i = 0; i < count; i++)
        {
            _likedFarms.Add(reader.Read<int>());
        }
    }

    public void WriteState(ES2Writer writer)
    {
        // Likes received by me
        writer.Write(_likeCount);

        // Community, whose farms we've already liked
        writer.Write(_likedFarms.Count);
        _likedFarms.ForEach(delegate(int hash)
        {
            writer.Write(hash);
        });
    }

    // OTHER
    public void Reset()
    {
        // Only the liked farms are cleared; both like counts are kept.
        _likedFarms.Clear();
    }

    private void DispatchLikesToClaim()
    {
        onLikeEvent();
    }

    public long likeCount        { get { return _likeCount; } }
    public long totalLikeCount   { get { return _realLikeCount; } }
    /// <summary>
    /// Example: real 8, claimed 5 gives 3; the difference is cast to int.
    /// </summary>
    public int  likesToClaim     { get { return (int) (_realLikeCount - _likeCount); } }
    public bool hasLikesToClaim  { get { return likesToClaim > 0;  } }
}
