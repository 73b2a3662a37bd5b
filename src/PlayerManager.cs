using System;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

/// <summary>
/// The local player and the player whose farm is shown. The player id is kept in PlayerPrefs "ID"
/// (a new one is made on the first start); Facebook and the gaming platform are optional logins.
/// </summary>
public class PlayerManager : Handler, BackendObserver
{
	private const string PREFS_ID = "ID";
	private const string AVATAR_SPRITE = "Sprites/UI/Avatars/Avatar{0}";

	private static readonly Player _fakeFriend = new Player {
		id = "FakeFriend",
		name = "Farmer Joe",
		level = 30,
		avatarIndex = 5
	};

	public static event Action<bool> onGamingPlatformLogin = delegate { };
	public static event Action<Player> onPlayerUpdated = delegate { };

	private Player _player;
	private Player _currentPlayer;
	private FacebookClient _facebook;

	void Awake()
	{
		string id = PlayerPrefs.GetString(PREFS_ID, string.Empty);
		if (Utils.IsEmpty(id))
		{
			id = Guid.NewGuid().ToString("N");
			PlayerPrefs.SetString(PREFS_ID, id);
			PlayerPrefs.Save();
		}

		_player = new Player { id = id, localId = SystemInfo.deviceUniqueIdentifier };
		_currentPlayer = _player;
		_facebook = new FacebookClient();
	}

	#region Players

	public static Player fakeFriend
	{
		get { return _fakeFriend; }
	}

	public Player player
	{
		get { return _player; }
	}

	public Player currentPlayer
	{
		get { return _currentPlayer; }
	}

	public string playerId
	{
		get { return _player.id; }
	}

	public string localId
	{
		get { return _player.localId; }
	}

	public bool isInitialized { get; private set; }

	public FacebookClient facebook
	{
		get { return _facebook; }
	}

	public bool IsMe(Player other)
	{
		return other != null && Utils.NullEquals(other.id, _player.id);
	}

	public bool IsCurrentPlayer(Player other)
	{
		return other != null && _currentPlayer != null && Utils.NullEquals(other.id, _currentPlayer.id);
	}

	public bool IsCurrentPlayerMe()
	{
		return _currentPlayer == null || IsMe(_currentPlayer);
	}

	public bool IsFakeFriend(Player other)
	{
		return other != null && Utils.NullEquals(other.id, _fakeFriend.id);
	}

	/// <summary>
	/// Called when another farm, or the own one again, is about to be loaded.
	/// </summary>
	public void OnPlayerChanged(Player other)
	{
		_currentPlayer = IsMe(other) ? _player : other;
	}

	/// <summary>
	/// Banned players may not report scores.
	/// </summary>
	public bool CanReportScores()
	{
		return CanReportScores(_player);
	}

	public bool CanReportScores(Player other)
	{
		return other != null && !other.banned;
	}

	#endregion

	#region Backend

	/// <summary>
	/// Backend initializer: starts the session of the local player and takes what the server keeps.
	/// </summary>
	public void Initialize(Action callback)
	{
		RefreshFromGame();
		PendingRestRequest request = Backend.instance.StartSession(_player, p => {
			if (p != null)
			{
				ApplyServerPlayer(p);
			}
			isInitialized = true;
			callback();
		});
		if (request != null && request.request != null)
		{
			request.request.errorHandler = r => {
				callback();
				return true;
			};
		}
	}

	public void OnBackendAvailable()
	{
		UpdatePlayer();
	}

	public void OnBackendUnreachable()
	{
	}

	/// <summary>
	/// Copies the farm into the local player, tells the listeners and sends it when online.
	/// </summary>
	public void UpdatePlayer()
	{
		RefreshFromGame();
		onPlayerUpdated(_player);
		if (BackendManager.IsBackendAvailable && CanReportScores())
		{
			Backend.instance.UpdatePlayerWithStats(_player, GameController.stats.playerStats, p => {
				if (p != null)
				{
					ApplyServerPlayer(p);
				}
			});
		}
	}

	private void RefreshFromGame()
	{
		if (GameController.instance == null)
		{
			return;
		}
		_player.name = GameController.farmName ?? string.Empty;
		_player.level = GameController.farmLevel;
		_player.avatarIndex = GameController.avatarIndex;
	}

	/// <summary>
	/// The server owns the id, likes, ban and shop of the player; the farm owns the rest.
	/// </summary>
	private void ApplyServerPlayer(Player server)
	{
		if (!Utils.IsEmpty(server.id) && server.id != _player.id)
		{
			_player.id = server.id;
			PlayerPrefs.SetString(PREFS_ID, server.id);
			PlayerPrefs.Save();
		}
		_player.roadsideShopId = server.roadsideShopId;
		_player.likes = server.likes;
		_player.banned = server.banned;
		_player.modified = server.modified;
		_player.signatures = server.signatures;
	}

	public void ReportCurrentPlayer()
	{
		Player reported = _currentPlayer;
		if (IsCurrentPlayerMe() || IsFakeFriend(reported))
		{
			return;
		}
		if (!BackendManager.IsBackendAvailable)
		{
			UIController.instance.ShowOfflineAlert();
			return;
		}
		UIController.instance.ShowReportDialog(reason => Backend.instance.ReportPlayer(reported, reason, result => { }));
	}

	#endregion

	#region Scores

	public static string GetGlobalLeaderboard()
	{
		return Params.GetGeneralGameParam<string>("LEADERBOARD_GLOBAL");
	}

	/// <summary>
	/// The global score is the total experience of the farm.
	/// </summary>
	public void UpdateGlobalScore(int score)
	{
		_player.score = score;
		UpdatePlayerScore(GetGlobalLeaderboard(), score);
	}

	public void UpdatePlayerScore(string leaderboard, long score)
	{
		if (leaderboard == GlobalEventMetrics.GetMedalLeaderboard())
		{
			_player.medalScore = score;
		}
		if (!CanReportScores())
		{
			return;
		}
		if (IsLoggedToGamingPlatform() && !Utils.IsEmpty(leaderboard))
		{
			NPBinding.GameServices.ReportScoreWithGlobalID(leaderboard, score, (success, error) => {
				if (!success && Utils.DEBUG_MODE) Debug.LogFormat("Score not reported to {0}: {1}", leaderboard, error);
			});
		}
		if (BackendManager.IsBackendAvailable && !Utils.IsEmpty(leaderboard))
		{
			Backend.instance.UpdateMyScore(new ScoreUpdate { boardId = leaderboard, score = score }, result => { });
		}
	}

	#endregion

	#region Logins

	public bool IsLoggedToFacebook()
	{
		return _facebook.isLoggedIn;
	}

	public void FacebookLogin(Action<FacebookUser> callback)
	{
		_facebook.Initialize(() => _facebook.LogIn(user => {
			OnFacebookUser(user);
			callback(user);
		}));
	}

	private void OnFacebookUser(FacebookUser user)
	{
		if (user == null)
		{
			return;
		}
		_player.facebookId = user.id;
		_player.avatar = user.avatar;
		UpdatePlayer();
	}

	/// <summary>
	/// Signs in to the gaming platform: silently unless tryToLogin, which asks the player. The
	/// callback gets the local user, signed in or not.
	/// </summary>
	public void GamingPlatformLogin(Action<LocalUser> callback, bool tryToLogin)
	{
		LocalUser user = NPBinding.GameServices.LocalUser;
		if (user.IsAuthenticated)
		{
			OnGamingPlatformUser(user, false, callback);
			return;
		}
		if (!tryToLogin && !GameController.settings.gamingPlatformEnabled)
		{
			if (callback != null) callback(user);
			return;
		}
		user.Authenticate((success, error) => {
			if (!success && Utils.DEBUG_MODE) Debug.LogFormat("Gaming platform login failed: {0}", error);
			OnGamingPlatformUser(user, tryToLogin && success, callback);
		});
	}

	private void OnGamingPlatformUser(LocalUser user, bool forced, Action<LocalUser> callback)
	{
		if (user.IsAuthenticated)
		{
			GameController.settings.gamingPlatformEnabled = true;
			_player.gameCenterId = user.Identifier ?? string.Empty;
			onGamingPlatformLogin(forced);
		}
		if (callback != null)
		{
			callback(user);
		}
	}

	public bool IsLoggedToGamingPlatform()
	{
		return GameController.settings.gamingPlatformEnabled && NPBinding.GameServices.LocalUser.IsAuthenticated;
	}

	/// <summary>
	/// The platform session stays with the device; the game stops using it.
	/// </summary>
	public void GamingPlatformLogout()
	{
		GameController.settings.gamingPlatformEnabled = false;
		_player.gameCenterId = string.Empty;
	}

	/// <summary>
	/// Once the farm is playable the known logins are restored without asking the player.
	/// </summary>
	public void OnGameReadyToPlay()
	{
		RefreshFromGame();
		if (GameController.settings.gamingPlatformEnabled)
		{
			GamingPlatformLogin(null, false);
		}
		if (Utils.FACEBOOK_AVAILABLE)
		{
			_facebook.Initialize(() => _facebook.RestoreSession(OnFacebookUser));
		}
	}

	#endregion

	#region Avatars

	public Sprite defaultPicture
	{
		get { return UIController.GetSprite(string.Format(AVATAR_SPRITE, Player.AVATAR_DEFAULT)); }
	}

	public void DisplayPicture(Image image)
	{
		DisplayPicture(_player, image);
	}

	/// <summary>
	/// A Facebook picture when the player has one, otherwise the chosen avatar.
	/// </summary>
	public void DisplayPicture(Player other, Image image)
	{
		if (other.avatar != null)
		{
			UIController.RemoveSprite(image, true);
			image.sprite = other.avatar;
		}
		else
		{
			UIController.DisplaySprite(string.Format(AVATAR_SPRITE, other.avatarIndex), image);
		}
	}

	/// <summary>
	/// Steps to the next of the basic avatars.
	/// </summary>
	public void ChangeAvatar()
	{
		short next = (short)((GameController.avatarIndex + 1) % Player.BASIC_AVATARS_COUNT);
		GameController.avatarIndex = next;
		_player.avatarIndex = next;
		UpdatePlayer();
		GameSerializer.TriggerSave();
	}

	#endregion
}
