/*
 * Data shapes exchanged with the backend: request bodies that Backend sends as JSON, the
 * RestResponse envelope that API replies are unwrapped from, and BackendEvent, which
 * CloudMessagingClient fills from push message fields by reflection.
 */
using System;

[Serializable]
public class PubSubEvent
{
    public DateTime publishTime;

    public PubSubEvent() {}
}

/// <summary>
/// Its public fields are set by name from message data, so each field name must match the message
/// key it is read from.
/// </summary>
public class BackendEvent
{
    public string eventName;

    public RoadShopItem item;
    public int boxIndex;

    public long shopId;

    public Player player;
    public DateTime publishTime;

    public BackendEvent() {}
}

[Serializable]
public class RestResponse<T>
{
    public int status;
    public string error;
    public T result;

    public RestResponse()
    {
        // Reference types other than string get a starting value, so result begins as an empty
        // array or a fresh object rather than null; for example, RestResponse<List<Player>> starts
        // with an empty list.
        var defaultType = typeof(T);
        if (!defaultType.IsPrimitive && defaultType != typeof(string))
        {
            if (defaultType.IsArray)
            {
                // Arrays get a zero-length instance of their element type instead of going through
                // Activator.CreateInstance.
                result = Utils.Cast<T>(Array.CreateInstance(defaultType.GetElementType(), 0));
            }
            else
            {
                result = Activator.CreateInstance<T>();
            }
        }
    }
}

[Serializable]
public class InFilter
{
    public string[] array;
    public string propertyName;
    /// <summary>
    /// Optional: Backend passes a name list for social-ID lookups and null for Facebook ones.
    /// </summary>
    public string[] projection;

    public InFilter() {}
}

[Serializable]
public class LeaderboardFilter: InFilter
{
    public string leaderboard;

    public LeaderboardFilter() {}
}

[Serializable]
public class BuyRequest: RoadsideShopRequest
{
    public Player buyer;

    public BuyRequest() {}

    /// <summary>
    /// Seller and item go to the base shop request; only the buyer is added here.
    /// </summary>
    public BuyRequest(Player buyer, Player seller, RoadShopItem item): base(seller, item)
    {
        this.buyer = buyer;
    }
}

[Serializable]
public class ReportPlayerRequest
{
    public Player player;
    public int reason;

    public ReportPlayerRequest() {}
}

[Serializable]
public class ErrorReport
{
    public string playerId;
    public string error;

    public ErrorReport() {}
}

[Serializable]
public class GlobalEventInfo
{
    public string eventType;
    public string startDate;
    public string endDate;
    public string bonusType;
    public float bonus;
    public int[] goals;
    public string leaderboard;

    public GlobalEventInfo() {}
}
