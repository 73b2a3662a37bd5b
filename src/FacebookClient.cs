/*
 * Wraps the Facebook SDK for initialization, login, profile loading, friend scores, score
 * submission and invites. Every SDK call is asynchronous, so results come back through the Action
 * callbacks passed in. Failures are reported as null. Login goes from read permissions to publish
 * permissions to FetchUserData. FetchUserData chains a Graph /me request with a picture request
 * and caches the user in _me. Friend score lists go through an AsyncDataLoader wrapping
 * FetchPlayingFriends.
 */
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;
using UnityEngine;

public class FacebookClient {
    private FacebookUser _me;

    private List<string> _readPerms = new List<string>() { "public_profile", "email", "user_friends" };
    private List<string> _writePerms = new List<string>() { "publish_actions" };

    private const int AVATAR_SIZE = 128;
    private AsyncDataLoader<List<FacebookUser>> _friendsLoader;

    public FacebookClient() {
        // GetPlayingFriends does not call the API directly. This loader, given
        // FetchPlayingFriends, decides when a fetch actually runs.
        _friendsLoader = new AsyncDataLoader<List<FacebookUser>>(FetchPlayingFriends, 300);
    }

    public void Initialize(System.Action callback) {
        if (!FB.IsInitialized) {
            if (Utils.DEBUG_MODE) Debug.Log("Initializing Facebook SDK");
            // The callback runs even if initialization failed, so callers should check
            // isInitialized afterwards.
            FB.Init(delegate () {
                if (FB.IsInitialized) {
                    FB.ActivateApp();
                } else {
                    if (Utils.DEBUG_MODE) Debug.Log("Failed to Initialize the Facebook SDK");
                }
                callback.Invoke();
            }, OnHideUnity);
        } else {
            if (Utils.DEBUG_MODE) Debug.Log("Facebook SDK already initialized");
            FB.ActivateApp();
            callback.Invoke();
        }
    }

    /// <summary>
    /// The SDK calls this when it covers or uncovers the game, for example with its dialogs. The
    /// game stays paused while it is hidden.
    /// </summary>
    private void OnHideUnity(bool isGameShown) {
        GameController.SetPaused(!isGameShown);
    }

    public void LogIn(System.Action<FacebookUser> callback) {

        if (!FB.IsLoggedIn) {
            // It is not logged in, ask for login
            FB.LogInWithReadPermissions(_readPerms, delegate (ILoginResult result) {
                if (FB.IsLoggedIn) {
                    OnLoginSuccessful(callback);
                } else {
                    Debug.LogError("ERROR: " + result.Error);
                    callback(null);
                }
            });
        } else {
            // It's already logged in, fetch user data
            FetchUserData(callback);
        }
    }

    /// <summary>
    /// Never prompts the user. It reuses the cached profile if there is one, fetches it if the SDK
    /// session exists, and otherwise returns null.
    /// </summary>
    public void RestoreSession(System.Action<FacebookUser> callback) {
        if (FB.IsLoggedIn) {
            // It is already logged in and we have the user data
            if (_me == null) {
                if (Utils.DEBUG_MODE) Debug.Log("Fetching Facebook user data");
                FetchUserData(callback);
            } else {
                if (Utils.DEBUG_MODE) Debug.Log("User profile already fetched");
                callback(_me);
            }
        } else {
            // There's no session to restore
            if (Utils.DEBUG_MODE) Debug.Log("Facebook not logged in, no session to restore");
            callback(null);
        }
    }

    private void OnLoginSuccessful(System.Action<FacebookUser> callback) {
        if (!HasPublishPermission()) {
            // Ask for permissions
            FB.LogInWithPublishPermissions(_writePerms, delegate (ILoginResult finalResult) {
                FetchUserData(callback);
            });
        } else {
            FetchUserData(callback);
        }
    }

    private void FetchUserData(System.Action<FacebookUser> callback) {

        // _me is set as soon as the profile parses, before the picture arrives. It is set to null
        // if parsing fails. The callback fires only after the picture request returns, and the
        // avatar may be null if no picture loaded.
        LoadProfileData(delegate (IGraphResult result) {
            FacebookUser user = FromResult(result);
            _me = user;
            if (user != null) {
                LoadProfilePicture(delegate (Sprite sprite) {
                    user.avatar = sprite;
                    callback(user);
                });
            } else {
                callback(null);
            }
        });
    }

    public void Logout() {
        // Clearing _me also makes isLoggedIn false.
        FB.LogOut();
        _me = null;
    }

    private void LoadProfileData(FacebookDelegate<IGraphResult> callback) {
        FB.API("/me?fields=name,email", HttpMethod.GET, callback);
    }

    /// <summary>
    /// Returns null on a Graph error or when the session is gone. Score 0 is passed, which
    /// FacebookUser stores as 1.
    /// </summary>
    private FacebookUser FromResult(IResult result) {
        if (result.Error != null) {
            if (Utils.DEBUG_MODE) Debug.Log("Error Response:\n" + result.Error);
            return null;
        } else if (!FB.IsLoggedIn) {
            if (Utils.DEBUG_MODE) Debug.Log("Login cancelled by Player");
            return null;
        }
        var resultDictionary = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
        return new FacebookUser(resultDictionary["name"].ToString(), resultDictionary["id"].ToString(), 0, null);
    }

    public void LoadProfilePicture(System.Action<Sprite> callback) {
        // AVATAR_SIZE fills both height and width, giving a URL ending in height=128&width=128.
        FB.API(string.Format("/me/picture?type=square&height={0}&width={0}", AVATAR_SIZE), HttpMethod.GET, result =>
            {
                callback(PictureFromResult(result));
            });
    }

    public void LoadProfilePicture(string id, System.Action<Sprite> callback) {
        FB.API(string.Format("/{0}/picture?type=square&height={1}&width={1}", id, AVATAR_SIZE), HttpMethod.GET, result => {
                callback(PictureFromResult(result));
            });
    }

    /// <summary>
    /// Returns null when there is no texture or its width is zero. The sprite covers the whole
    /// texture, with its pivot at the bottom-left.
    /// </summary>
    private Sprite PictureFromResult(IGraphResult result) {
        if (result.Texture != null && result.Texture.width > 0) {
            var texture = result.Texture;
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        }
        return null;
    }

    public void GetPlayingFriends(System.Action<List<FacebookUser>> callback) {
        _friendsLoader.GetData(callback);
    }

    private void FetchPlayingFriends(System.Action<List<FacebookUser>> callback) {
        // Reads the scores the app has stored through the Graph scores edge for this app id.
        FB.API("/" + FB.AppId + "/scores?fields=user,score", HttpMethod.GET, result => {
            List<FacebookUser> users = ParseFriendsList(result);
            callback(users);
        });
    }

    // Not used
    private void FetchAvatars(List<FacebookUser> users) {
        foreach (var user in users) {
            var refCopy = user;
            LoadProfilePicture(user.id, delegate (Sprite s) {
                refCopy.avatar = s;
            });
        }
    }

    /// <summary>
    /// Returns an empty list when the response is not a JSON object or has no "data" key. Each
    /// entry must contain "score" and a "user" object with "name" and "id".
    /// </summary>
    private List<FacebookUser> ParseFriendsList(IResult result) {
        List<FacebookUser> users = new List<FacebookUser>();
        var resultDictionary = Json.Deserialize(result.RawResult) as Dictionary<string, object>;
        if (resultDictionary != null && resultDictionary.ContainsKey("data")) {

            List<object> friends = resultDictionary["data"] as List<object>;

            foreach (var friend in friends) {
                var friendDictionary = friend as Dictionary<string, object>;
                long score = Utils.Cast<long>(friendDictionary["score"]);
                var userDictionary = friendDictionary["user"] as Dictionary<string, object>;
                users.Add(new FacebookUser(userDictionary["name"].ToString(), userDictionary["id"].ToString(), score, null));
            }
        }
        return users;
    }

    private bool HasPublishPermission() {
        return true;
    }

    public void SubmitScore(long score) {
        // Posts to the current user's scores edge. Errors are only logged, and the caller is not
        // told.
        FB.API(string.Format("/{0}/scores?score={1}", GetUserId(), score), HttpMethod.POST, delegate (IGraphResult result) {
            if (result.Error != null) {
                Debug.LogError("SubmitScore error Response:\n" + result.Error);
            }
        });
    }

    private static string GetUserId() {
        if (FB.IsLoggedIn) {
            return AccessToken.CurrentAccessToken.UserId;
        }
        return null;
    }

    public void InviteFriends() {
        // Does nothing when not logged in. All other request options are left at their defaults.
        if (FB.IsLoggedIn) {
            FB.AppRequest("Come play Blocky Farm!",
                default(IEnumerable<string>), default(IEnumerable<object>), default(IEnumerable<string>), default(int?), default(string), default(string),
                delegate (IAppRequestResult result) {
                    if (result.Error != null) {
                        Debug.LogError(result.Error);
                    }
                });
        }
    }

    public bool IsMe(FacebookUser user) {
        // Users are matched by id. The result is false while no profile is cached.
        return _me != null && user.id.Equals(_me.id);
    }

    /// <summary>
    /// True only when the SDK has a session and the profile has also been fetched.
    /// </summary>
    public bool isLoggedIn { get { return FB.IsLoggedIn && _me != null; } }
    public bool isInitialized { get { return FB.IsInitialized; } }
    public FacebookUser me { get { return _me; } }
}
