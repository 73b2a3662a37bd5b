/*
 * Client-side gateway to the game server. Each public call names a remote method and packs its
 * arguments as URL path segments, a query string or a JSON body, then hands the request to a
 * RestClient. API replies are unwrapped from a RestResponse envelope before the typed callback
 * runs. URLs come from the nested URLBuilder, which reads a static host name set in Awake, so
 * Awake must run before any request. Push messages reach the shared CloudMessagingClient and are
 * turned into game events here. One static instance is kept, and a newer component replaces an
 * older one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Backend methods.
/// </summary>
public class Backend: LazyMonoBehaviour
{
    /// <summary>
    /// API methods live under the endpoints path, while servlet calls (time, upload, blobstore) sit
    /// directly under the host root; both templates take the host name as {0}.
    /// </summary>
    private static readonly string API_URL_TEMPLATE = "https://{0}/_ah/api/backend/v1/";
    private static readonly string SERVLET_URL_TEMPLATE = "https://{0}/";

    /// <summary>
    /// OAuth scope handed to the CredentialProvider that the RestClient is built with.
    /// </summary>
    private static readonly string[] SCOPES = new[] {
        @"https://www.googleapis.com/auth/userinfo.email",
    };

    public static Backend instance { get; private set; }

    /// <summary>
    /// Debug builds use a separate app ID, which changes both the request host and the push topic
    /// names that CloudMessagingClient builds from it.
    /// </summary>
    public static string backendAppId
    {
        get { return Utils.DEBUG_MODE ? "your-backend-app-id-dev" : "your-backend-app-id"; }
    }

    private static string _domain;

    /// <summary>
    /// App ID and suffix are joined with no separator, so the suffix carries its own leading dot;
    /// _domain stays null until Awake runs.
    /// </summary>
    private static string hostName { get { return backendAppId + _domain; } }

    private string _dataPath;
    private RestClient _restClient;
    private CloudMessagingClient _cloudMessaging;

    protected override void Awake()
    {
        var region = PreciseLocale.GetRegion().ToLowerInvariant();
        // The region is lowercased first so an upper-case code still matches; for ru or cn the
        // alternative domain suffix is used, otherwise the appspot one.
        _domain = (region == "ru" || region == "cn") ? ".game-backend.example" : ".appspot.com";

        // Unity defers Destroy, so the old component's OnDestroy runs after instance already
        // points here; that is why OnDestroy compares instance with this before shutting down the
        // shared messaging client.
        if (instance != null && instance != this)
        {
            Destroy(instance);
        }
        instance = this;

        _dataPath = Utils.GetSafePersistentDataPath();
        _cloudMessaging = CloudMessagingClient.instance;
        // The handler is attached to the process-wide client, and OnDestroy detaches the same
        // delegate so a destroyed component stops receiving events.
        _cloudMessaging.eventHandler += PubSubEventHandler;

        _restClient = new RestClient(new CredentialProvider(SCOPES));

        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _cloudMessaging.eventHandler -= PubSubEventHandler;

        // Only the current singleton shuts the shared client down; a replaced component just
        // detaches its handler, leaving subscriptions in place for its successor. Each component's
        // own RestClient is always shut down.
        if (instance == this)
        {
            _cloudMessaging.Shutdown();
        }
        _restClient.Shutdown();
    }

    /// <summary>
    /// Holds either path arguments or query arguments, depending on which constructor ran, and
    /// Build dispatches on which one is set. new URLBuilder() with nothing goes through the params
    /// constructor with an empty array and yields a bare method URL.
    /// </summary>
    private class URLBuilder
    {
        private readonly IEnumerable _pathArgs;
        private readonly Dictionary<string, string> _queryArgs;

        public URLBuilder(params object[] args)
        {
            _pathArgs = args;
        }
        public URLBuilder(Dictionary<string, string> args)
        {
            _queryArgs = args;
        }

        /// <summary>
        /// Build request URL.
        /// </summary>
        /// <param name="method">API request method.</param>
        /// <param name="isApiRequest">Is this a request to API or not.</param>
        /// <returns>Request URL.</returns>
        public string Build(string method, bool isApiRequest = true)
        {
            // _pathArgs is non-null whenever the params constructor ran, even with zero arguments,
            // so the query branch is reached only through the dictionary constructor.
            if (_pathArgs != null)
            {
                return BuildRequestURL(method, _pathArgs, isApiRequest);
            }
            else
            {
                return BuildRequestURL(method, _queryArgs, isApiRequest);
            }
        }

        private string BuildRequestURL(string method, IEnumerable args, bool isApiRequest)
        {
            var sb = new StringBuilder(GetBaseURL(isApiRequest)).Append(method);
            if (args != null)
            {
                foreach (var arg in args)
                {
                    // Each argument is appended through its ToString as-is; for example, method
                    // listShops with 5 and 20 gives base + "listShops/5/20".
                    sb.Append('/').Append(arg);
                }
            }

            return sb.ToString();
        }

        private string BuildRequestURL(string method, Dictionary<string, string> args, bool isApiRequest)
        {
            var sb = new StringBuilder(GetBaseURL(isApiRequest)).Append(method);
            if (args != null)
            {
                sb.Append('?');
                foreach (var param in args)
                {
                    sb.Append(param.Key).Append('=').Append(param.Value).Append('&');
                }
                // Every pair is followed by '&' and the last character is then dropped: {boardId:
                // b, count: 10} yields "getLeaderboard?boardId=b&count=10". With an empty
                // dictionary the dropped character is the '?' itself, so no query mark remains.
                sb.Remove(sb.Length - 1, 1);
            }

            return sb.ToString();
        }

        private string GetBaseURL(bool isApiRequest)
        {
            return string.Format(isApiRequest ? API_URL_TEMPLATE : SERVLET_URL_TEMPLATE, hostName);
        }
    }

    private void PubSubEventHandler(BackendEvent ev)
    {
        try
        {
            // Event names must match a GameEvent.Type member exactly after trimming, because
            // Enum.Parse here is case-sensitive. Parse failures and any exception thrown by
            // Events.Trigger handlers land in the same catch and are logged as an unknown type
            // instead of propagating.
            var evType = (GameEvent.Type) Enum.Parse(typeof(GameEvent.Type), ev.eventName.Trim());
            Events.Trigger(evType, ev);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            Debug.LogWarningFormat("Unknown event type {0}", ev.eventName);
        }
    }

    public bool HasUnsavedState()
    {
        // Delegates to the RestClient, so the answer reflects only requests that client is still
        // holding.
        return _restClient.HasPendingWriteRequest();
    }

    public PendingRestRequest StartSession(Player player, Action<Player> callback)
    {
        // The player goes out as a JSON body, so this is a POST; the returned PendingRestRequest
        // lets the caller interrupt it.
        return Execute("startSession", callback, player);
    }

    public void UpdatePlayer(Player player, Action<Player> callback)
    {
        Execute("updatePlayer", callback, player);
    }

    public void UpdatePlayerWithStats(Player player, PlayerStats stats, Action<Player> callback)
    {
        var pu = new PlayerUpdate {player = player, stats = stats};
        Execute("updatePlayerWithStats", callback, pu);
    }
    
    public void ReportPlayer(Player player, int reason, Action<bool> callback)
    {
        Execute("reportPlayer", callback, new ReportPlayerRequest {player = player, reason = reason});
    }

    public void ReportError(string error)
    {
        // Fire-and-forget: the callback discards the result, and the player ID is read from the
        // player manager at call time.
        Execute("reportError", (bool result) => {}, new ErrorReport
        {
            playerId = GameController.playerManager.playerId,
            error = error,
        });
    }

    public void LikePlayer(Player player, Action<bool> callback)
    {
        var args = new Dictionary<string, string>
        {
            {"playerId", player.id},
        };
        // No body, so this is a bodiless POST to like?playerId=... with the ID in the query
        // string.
        Execute("like", callback, null, "POST", args);
    }

    public void GetMostLikedPlayers(Action<List<Player>> callback)
    {
        Execute<List<Player>>("getMostLikedPlayers", callback, null);
    }

    public void GetMedalRanking(Action<List<Player>> callback)
    {
        callback(new List<Player>());
    }
    public void GetGlobalLeaderboard(Action<List<Player>> callback)
    {
        callback(new List<Player>());
    }

    public void SelectPlayersBySocialId(string[] socialIds, Action<Player[]> callback)
    {
        // The projection asks for the name property only, whereas the Facebook lookup passes null.
        SelectPlayers(socialIds, "socialId", new[]{"name"}, callback);
    }

    public void GetFacebookFriends(string[] facebookIds, Action<Player[]> callback)
    {
        SelectPlayers(facebookIds, "facebookId", null, callback);
    }

    public void SelectPlayers(string[] data, string propertyName, string[] projection, Action<Player[]> callback)
    {
        var filter = new InFilter
        {
            array = data,
            propertyName = propertyName,
            projection = projection,
        };
        Execute("selectPlayers", callback, filter);
    }

    public PendingRestRequest FindPlayer(string propertyName, string value, Action<Player> callback)
    {
        var filter = new InFilter
        {
            array = new[] {value},
            propertyName = propertyName,
        };
        // Reuses InFilter with a one-element array, sent to findPlayer instead of selectPlayers.
        return Execute("findPlayer", callback, filter);
    }

    public PendingRestRequest RecoverPlayer(string recoveryCode, Action<Player> callback)
    {
        // "POST" binds to the string httpMethod overload, so the code becomes a path segment: a
        // bodiless POST to recoverPlayer/{code}.
        return Execute("recoverPlayer", callback, null, "POST", recoveryCode);
    }

    public void GetTopScores(string leaderboard, int scoreCount, Action<List<Score>> callback)
    {
        var args = new Dictionary<string, string>
        {
            {"boardId", leaderboard},
            {"count", scoreCount.ToString()}
        };
        // The dictionary overload with no body gives a GET with boardId and count in the query
        // string.
        Execute("getLeaderboard", callback, null, args);
    }

    public void GetFriendsScores(string leaderboard, string idType, string[] ids, Action<List<Score>> callback)
    {
        var filter = new LeaderboardFilter
        {
            array = ids,
            propertyName = idType,
            leaderboard = leaderboard,
        };
        Execute("getFriendsLeaderboard", callback, filter);
    }

    public void GetRank(string leaderboard, int score, Action<int> callback)
    {
        var args = new Dictionary<string, string>
        {
            {"boardId", leaderboard},
            {"score", score.ToString()}
        };
        Execute("getRank", callback, null, args);
    }

    [Obsolete("Method is deprecated, please use UpdateMyScore(ScoreUpdate update, Action<bool> callback) instead.")]
    public void UpdateMyScore(string leaderboard, int score, Action<bool> callback)
    {
        var player = GameController.playerManager.player;
        var args = new Dictionary<string, string>
        {
            {"boardId", leaderboard},
            { "playerId", player.id},
            { "score", score.ToString()}
        };
        // Calls ExecuteURL directly with PUT and no body, so boardId, playerId and score reach the
        // server only as query parameters.
        ExecuteURL(new URLBuilder(args).Build("updateScore"), callback, null, "PUT");
    }

    public void UpdateMyScore(ScoreUpdate update, Action<bool> callback)
    {
        var player = GameController.playerManager.player;
        // Overwrites the caller's update.playerId with the local player's ID before sending, so
        // callers need not set it.
        update.playerId = player.id;
        // "PUT" binds to httpMethod here, giving a JSON PUT to updateScore2 with no path segments.
        Execute("updateScore2", callback, update, "PUT");
    }

    public void GetGameParameters(Action<string> callback)
    {
        Execute("getParams", callback, null);
    }

    public void GetGameParametersTimestamp(Action<string> callback)
    {
        Execute("getParamsTimestamp", callback, null);
    }

    public void GetCurrentEvent(Action<GlobalEventInfo> callback)
    {
        Execute("getCurrentEvent", callback, null);
    }
    
    public void GetFishingEvent(Action<GlobalEventInfo> callback)
    {
        Execute("getFishingEvent", callback, null);
    }

    public void GetCurrentSale(Action<IAPSaleInfo> callback)
    {
        Execute("getCurrentSale", callback, null);
    }

    public PendingRestRequest GetCurrentTime(Action<long> callback)
    {
        // Servlet URL with no path segments, which gives base + "time".
        var url = new URLBuilder().Build("time", false);
        return _restClient.Execute(new RestClient.SimpleRequest(url, "GET", false), callback, ParseTime);
    }

    private long ParseTime(byte[] response)
    {
        // The body is plain UTF-8 digits rather than a RestResponse envelope, so Deserializer is
        // bypassed; non-numeric content makes long.Parse throw.
        return long.Parse(Encoding.UTF8.GetString(response));
    }

    /// <summary>
    /// Place given product for sale in roadshop.
    /// </summary>
    /// <param name="callback">Callback to call when product is placed.</param>
    public void Sell(RoadShopItem product, Action<RoadShopItem> callback)
    {
        var request = new RoadsideShopRequest(GameController.playerManager.player, product);
        Execute("sell", callback, request);
    }

    public void CancelSale(RoadShopItem item, Action<bool> callback)
    {
        var request = new RoadsideShopRequest(GameController.playerManager.player, item);
        Execute("cancelSale", callback, request);
    }

    public void ListSales(Action<List<RoadShopItem>> callback, Player player = null)
    {
        // Falls back to the local player, so the same call lists either one's own sales or another
        // player's.
        player = player ?? GameController.playerManager.player;

        Execute("listSales", callback, player);
    }

    public PendingRestRequest ListAds(int farmLevel, int limit, Action<List<RoadsideShopInfo>> callback)
    {
        // Both integers become path segments, listShops/{farmLevel}/{limit}, sent as a GET because
        // there is no body.
        return Execute("listShops", callback, null, farmLevel, limit);
    }

    public PendingRestRequest GetShop(Player player, Action<RoadsideShopInfo> callback)
    {
        return Execute("getShop", callback, player);
    }

    public void UpgradeShop(RoadsideShopInfo shop, Action<bool> callback)
    {
        Execute("upgradeShop", callback, shop);
    }

    public void Subscribe(string publisherId, Action callback)
    {
        // Subscriptions are made under the local player's ID; before the messaging client finishes
        // initializing, they are queued there.
        _cloudMessaging.Subscribe(GameController.playerManager.player.id, publisherId, callback);
    }

    public void Unsubscribe(string publisherId)
    {
        _cloudMessaging.Unsubscribe(GameController.playerManager.player.id, publisherId);
    }

    public bool IsSubscribedTo(string publisherId)
    {
        return _cloudMessaging.IsSubscribed(publisherId);
    }

    public void Buy(Player seller, RoadShopItem item, Action<bool> callback)
    {
        Execute("buy", callback, new BuyRequest(GameController.playerManager.player, seller, item));
    }

    public void RedeemCode(string code, Action<string> callback)
    {
        var args = new Dictionary<string, string>
        {
            { "playerId", GameController.playerManager.playerId },
            { "code", code }
        };
        Execute("redeemCode", callback, null, "POST", args);
    }

    public void SaveState(string fileName, Action<string> callback)
    {
        // The read is wrapped in a lambda, so the file bytes are loaded when the upload runs, not
        // when SaveState is called.
        SaveState(() => File.ReadAllBytes(_dataPath + "/" + fileName), callback);
    }

    public void SaveState(Func<byte[]> fileReader, Action<string> callback)
    {
        // Two steps: fetch an upload URL from the servlet, then send the file as a multipart
        // upload to that URL; the callback gets the upload reply's string result.
        GetUploadLink(link =>
        {
            Debug.Log("Upload URL returned: " + link);
            _restClient.Execute(new RestClient.MultipartFileUpload(link, fileReader), callback, Deserializer<string>);
        });
    }

    private void GetUploadLink(Action<string> callback)
    {
        // Servlet path upload/{playerId}, whose reply is a RestResponse<string> carrying the link.
        var url = new URLBuilder(GameController.playerManager.player.id).Build("upload", false);
        _restClient.Execute(new RestClient.SimpleRequest(url, "GET"), callback, Deserializer<string>);
    }

    /// <summary>
    /// Read server state stored under calling player ID.
    /// </summary>
    /// <returns>PendingRestRequest object that can be used to interrupt request.</returns>
    public PendingRestRequest ReadState(string playerId, string fileName, Action callback)
    {
        var url = new URLBuilder(playerId).Build("blobstore", false);
        var targetPath = _dataPath + "/" + fileName;
        // The response bytes are written to disk inside the deserializer step, overwriting any
        // file at targetPath, and the placeholder 0 is ignored, so the callback only signals
        // completion.
        return _restClient.Execute(new RestClient.SimpleRequest(url, "GET"),
            (int r) => callback(),
            data =>
            {
                File.WriteAllBytes(targetPath, data);
                return 0;
            });
    }

    public void CancelRequest(Coroutine request)
    {
        // A null handle is ignored, so callers may pass one that was never started.
        if (request != null) StopCoroutine(request);
    }

    private T Deserializer<T>(byte[] data)
    {
        var response = Utils.FromJson<RestResponse<T>>(Encoding.UTF8.GetString(data));
        // Only result is returned; the envelope's status and error are not checked here.
        return response.result;
    }

    private PendingRestRequest Execute<T>(string method, Action<T> callback, object body, params object[] args)
    {
        // The four Execute overloads differ only in whether arguments become path segments or a
        // query dictionary and whether an HTTP verb is given; all of them funnel into ExecuteURL.
        return ExecuteURL(new URLBuilder(args).Build(method), callback, body);
    }

    private PendingRestRequest Execute<T>(string method, Action<T> callback, object body, Dictionary<string, string> args)
    {
        return ExecuteURL(new URLBuilder(args).Build(method), callback, body);
    }

    private PendingRestRequest Execute<T>(string method, Action<T> callback, object body, string httpMethod, params object[] args)
    {
        return ExecuteURL(new URLBuilder(args).Build(method), callback, body, httpMethod);
    }

    private PendingRestRequest Execute<T>(string method, Action<T> callback, object body, string httpMethod, Dictionary<string, string> args)
    {
        return ExecuteURL(new URLBuilder(args).Build(method), callback, body, httpMethod);
    }

    private PendingRestRequest ExecuteURL<T>(string url, Action<T> callback, object body, string httpMethod = null)
    {
        RestClient.RestRequest request;
        // Without a body the verb defaults to GET and nothing is sent; with a body the object is
        // sent as JSON and the verb defaults to POST. An explicit httpMethod overrides either
        // default.
        if (body == null)
        {
            request = new RestClient.SimpleRequest(url, httpMethod ?? "GET");
        }
        else
        {
            request = new RestClient.JsonRequest(url, body, httpMethod ?? "POST");
        }
        return _restClient.Execute(request, callback, Deserializer<T>);
    }
}
