/*
 * Central UI controller for the scene: a singleton MonoBehaviour that finds the main canvas, the
 * camera-space canvas and the HUD, wires HUD buttons, and opens panels, dialogs, hints and toasts
 * from pooled prefabs. Most Show methods follow one path: ObjectPool loads a content view or panel
 * prefab asynchronously, CreatePanel makes sure the object carries the requested Panel type and
 * name, and a callback configures and shows it. Static helpers convert points between world,
 * screen and canvas space and look up sprites in dynamic resources or the pool. Awake publishes
 * the static instance, and the lifecycle hooks subscribe to input and game events that OnDestroy
 * removes. HUD auto-hide, toast de-duplication and a multi-touch console gesture each keep a small
 * piece of shared state.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Wenzil.Console;
using UnityEngine.Events;
using UnityEngine;
using Pathfinding;
using UnityEngine.UI;
using System.Reflection;
using System.Linq;

public class UIController : LazyMonoBehaviour, BackendObserver {
	public const float IPHONEX_SAFE_HORIZONTAL = 19f;
	public const float IPHONEX_SAFE_BOTTOM = 12f;
	/// <summary>
	/// Height cap used twice: CheckMaxResolution lowers Windows players above it, and
	/// DecreaseScreenResolution treats it as the first step down from a larger screen.
	/// </summary>
	public const int MAX_RESOLUTION_HEIGHT = 1080;

	/// <summary>
	/// Set in Awake. The static properties below read through it, so they throw a
	/// NullReferenceException if used before any UIController has woken.
	/// </summary>
	public static UIController instance;

	/// <summary>
	/// Seconds to wait after input ends before HideHUD runs. It is read from the HIDE_HUD_DELAY
	/// game parameter in OnGameInitialized and stays 0 until then.
	/// </summary>
	private int _hideHudDelay;
	private Canvas _canvas;
	private Canvas _canvas3D;
	/// <summary>
	/// Screen size captured in Awake by the first instance only. The resolution methods compare
	/// Screen.height against its y value to tell whether a resolution change has already happened.
	/// </summary>
	private Vector2 _originalResolution;
	private HUD _hud;
	/// <summary>
	/// These two statics are shared by every ShowToastMessage call so that a repeated text is
	/// dropped until the delay between toasts has passed.
	/// </summary>
	private static DateTime _lastToastMessageTime;
	private static string _lastToastMessageText;
	private static HUDItemAnimator _hudItemAnimator;
	private Transform _tractorPanel;
	private Transform _boatPanel;
	/// <summary>
	/// Counts touch begins inside the 0.6 second window opened by OnListenConsoleGesture.
	/// ResetConsoleGesture sets it back to 0.
	/// </summary>
	private int _consoleGestureCounter;

	public static Canvas canvas {
		get { return instance._canvas; }
	}
	
	public static Canvas canvas3D {
		get { return instance._canvas3D; }
	}
	
	/// <summary>
	/// Alias of canvas3D, because the HUD lives under the camera-space canvas.
	/// </summary>
	public static Canvas canvasHUD {
		get { return canvas3D; }
	}
	
	/// <summary>
	/// Projects a world point to the screen with the canvas camera, or Camera.main when the canvas
	/// has none, and then maps that screen point onto the canvas through ScreenToCanvasPoint.
	/// </summary>
	public static Vector3 WorldToCanvasPoint(Vector3 worldPoint, Canvas canvas = null) {
		if (canvas == null) {
			canvas = UIController.canvas;
		}
		
		Camera c = canvas.worldCamera == null ? Camera.main : canvas.worldCamera;
		Vector3 screenPoint = c.WorldToScreenPoint(worldPoint);
		return ScreenToCanvasPoint(screenPoint, canvas);
	}
	
	public static Vector3 ScreenToCanvasPoint(Vector3 screenPoint, Canvas canvas = null) {
		if (canvas == null) {
			canvas = UIController.canvas;
		}
		
		// For overlay canvases, and for canvases without a camera, screen pixels already are
		// canvas coordinates, so the point is returned unchanged.
		if (canvas.renderMode == RenderMode.ScreenSpaceOverlay || canvas.worldCamera == null) {
			return screenPoint;
		}
		
		// Setting z to the canvas plane distance makes ScreenToWorldPoint land on the canvas plane
		// itself rather than at the camera's near plane.
		screenPoint.z = canvas.planeDistance;
		return canvas.worldCamera.ScreenToWorldPoint(screenPoint);
	}
	
	/// <summary>
	/// Inverse of ScreenToCanvasPoint. It keeps the same overlay and no-camera shortcut, so a round
	/// trip returns the original point in either mode.
	/// </summary>
	public static Vector3 CanvasToScreenPoint(Vector3 canvasPoint, Canvas canvas = null) {
		if (canvas == null) {
			canvas = UIController.canvas;
		}
		
		if (canvas.renderMode == RenderMode.ScreenSpaceOverlay || canvas.worldCamera == null) {
			return canvasPoint;
		}
		
		return canvas.worldCamera.WorldToScreenPoint(canvasPoint);
	}

	/// <summary>
	/// Converts a length in screen pixels to world units on a camera-space canvas. Example: a rect
	/// 1920 wide with localScale.x 0.01 spans 19.2 units; on a 1920-pixel-wide screen that is 0.01
	/// per pixel, so 50 pixels becomes 0.5.
	/// </summary>
	public static float PixelsToCanvas(float pixels, Canvas canvas = null) {
		if (canvas == null)
			canvas = UIController.canvas;
		if (canvas.renderMode == RenderMode.ScreenSpaceOverlay || canvas.worldCamera == null)
			return pixels;

		// The world width comes from the rect width multiplied by its scale. The same horizontal
		// ratio is also used for vertical pixel counts.
		float width = (canvas.transform as RectTransform).rect.width * canvas.transform.localScale.x;
		return ((width / Screen.width) * pixels);
	}
	
	/// <summary>
	/// Offsets a canvas-space position by a pixel amount. On camera canvases the offset runs along
	/// the canvas's own right and up axes, so it follows the canvas orientation instead of the
	/// world axes.
	/// </summary>
	public static Vector3 TranslateByPixels(Vector3 vector, Vector2 translation, Canvas canvas = null) {
		if (canvas == null) {
			canvas = UIController.canvas;
		}
		
		if (canvas.renderMode == RenderMode.ScreenSpaceOverlay || canvas.worldCamera == null) {
			return vector + (Vector3) translation;
		}
		
		return vector + 
		                canvas.transform.right * PixelsToCanvas(translation.x, canvas) + 
		                    canvas.transform.up * PixelsToCanvas(translation.y, canvas);
	}

	/// <summary>
	/// Picks the UI scale from the physical screen diagonal, computed from pixel size and dpi.
	/// Example: 2048x1536 at 326 dpi is about 6.28 by 4.71 inches, a diagonal near 7.85, so the
	/// scale becomes scaleFactor times 1.7.
	/// </summary>
	public static float CalculateCanvasScale(Canvas canvas) {
		if (Utils.DEBUG_MODE)
			Debug.LogFormat("Default canvas scale: {0}", canvas.scaleFactor);
		
		// Unity reports a dpi of 0 when it is unknown. Float division by zero then gives infinity,
		// the diagonal compares greater than 10, and the first branch is taken.
		float diagonalInches = Mathf.Sqrt(
			Mathf.Pow(Screen.width * 1f / Screen.dpi, 2) +
			Mathf.Pow(Screen.height * 1f / Screen.dpi, 2)
		);
		
		if (Utils.DEBUG_MODE)
			Debug.Log("Screen size: " + diagonalInches);

		if (diagonalInches > 10) {
			// Above 10 inches the result is never below 6, even when 1.7 times the current factor
			// would be smaller.
			return Mathf.Max(6, canvas.scaleFactor * 1.7f);
		} else if (diagonalInches > 7) {
			return canvas.scaleFactor * 1.7f;
		}
		
		return canvas.scaleFactor;
	}

	/// <summary>
	/// Creates the panel asynchronously and hands it to the returned yield instruction only after
	/// Show has run. A coroutine that yields on the result waits first for the panel to exist and
	/// then for it to close.
	/// </summary>
	public WaitForPanelClose ShowAndWaitForPanelClose<T>(string prefabName, object obj, Panel parent, bool hideParent, bool dimmed) where T: Panel {
		var wait = new WaitForPanelClose();
		CreatePanel<T>(prefabName, (p) =>
		               {
			p.Show(obj, parent, hideParent, dimmed);
			wait.Callback(p);
		});
		return wait;
	}

	public static Vector3 GetScreenCenter() {
		// Integer division happens before the Vector3 is built, so odd sizes round down: a width
		// of 1125 gives 562.
		return new Vector3(Screen.width / 2, Screen.height / 2);
	}

	/// <summary>
	/// Singleton setup. A second UIController destroys the earlier component (not its GameObject)
	/// and takes over the static instance.
	/// </summary>
	protected override void Awake() {
		if (instance == null) {
			// The starting resolution is recorded only while no instance exists, which captures
			// the size before any SetScreenResolution call.
			_originalResolution = new Vector2(Screen.width, Screen.height);
		}
		if (instance != this && instance != null) {
			GameObject.Destroy(instance);
		}
		
		instance = this;
		// Back-button handling is subscribed before base.Awake so that it is in place however soon
		// the base class starts initialization.
		InputModule.onBackPressed += OnBackPressed;

		base.Awake();
	}

	/// <summary>
	/// Number of initialization steps reported to the LazyMonoBehaviour base.
	/// </summary>
	protected override int GetInitStepsCount() {
		return 3;
	}

	/// <summary>
	/// Coroutine run by the base class. The canvases and the HUD must be found before the listeners
	/// are wired, and when the terms have not been accepted, initialization is held until the terms
	/// panel closes.
	/// </summary>
	protected override IEnumerator Initialize() {
		// Get references to main canvases.
		_canvas = GameObject.Find("/Canvas").GetComponent<Canvas>();
		_canvas3D = GameObject.Find("/Canvas3D").GetComponent<Canvas>();
		// The coordinate helpers need a camera on Canvas3D, so its render mode is forced to camera
		// space and Camera.main fills in a missing camera.
		_canvas3D.renderMode = RenderMode.ScreenSpaceCamera;
		if (_canvas3D.worldCamera == null)
			_canvas3D.worldCamera = Camera.main;

		// Change UI scale in devices with large screens such as ipad mini
		var scaleFactor = CalculateCanvasScale(_canvas);
		// Both canvases receive the scale computed from the main canvas so that HUD and panels
		// stay the same size.
		_canvas.scaleFactor = scaleFactor;
		_canvas3D.scaleFactor = scaleFactor;

		// Get reference to HUD
		_hud = _canvas3D.transform.Find("HUD").GetComponent<HUD>();

		yield return GetYield();

		_hudItemAnimator = GetComponent<HUDItemAnimator>();

		// The shop button toggles: it dismisses the current panel when that panel is a ShopPanel
		// and opens the shop otherwise.
		Utils.SetListener(_hud.shopButton.onClick, delegate() {
			if (Panel.IsShowing<ShopPanel>()) {
				Panel.current.Dismiss();
			} else {
				ShowShopPanel();
			}
		});

		Utils.SetListener(_hud.settingsButton.onClick, ShowSettingsPanel);
		Utils.SetListener(_hud.socialButton.onClick, ShowSocialPanel);
		Utils.SetListener(_hud.farmersDiaryButton.onClick, ShowFarmersDiaryPanel);
		Utils.SetListener(_hud.shopButton.onClick, ShowShopPanel);
		Utils.SetListener(_hud.offlineButton.onClick, ShowOfflineAlert);
        Utils.SetListener(_hud.saveFailButton.onClick, ShowDeviceStorageFullAlert);

        // The currency indicators open the currency shop on a fixed tab (coins on 2, gems on 1)
        // and mark the opening as user-initiated.
        _hud.coinsIndicator.SetClickListener(delegate() {
			ShowCurrencyShopPanel(2, true);
		});
        
        _hud.gemsIndicator.SetClickListener(delegate() {
			ShowCurrencyShopPanel(1, true);
		});

        Utils.SetListener(_hud.homeButton.onClick, GameController.instance.LeaveForeignFarm);
        Utils.SetListener(_hud.farmInfoButton.onClick, ShowStatsDialog);
        Utils.SetListener(_hud.reportButton.onClick, GameController.instance.ReportCurrentPlayer);
        Utils.SetListener(_hud.playerLikeButton.onClick, OnLikeClick);
        // Both lambdas read the active discount or sale when the button is clicked, not when the
        // listener is registered.
        Utils.SetListener(_hud.timeLimitedOfferButton.onClick, () => { ShowTimeLimitedOfferPanel(GameController.timeLimitedOffersManager.activeDiscount, null); });
        Utils.SetListener(_hud.iapSaleButton.onClick, () => { ShowIapSalePanel(GameController.store.saleManager.activeSale); });
        Utils.SetListener(_hud.farmLoveButton.onClick, ShowAnimalsPanel);
        
        // The tractor and boat input panels start hidden. CanHideHud also checks the tractor panel
        // before hiding the HUD.
        _tractorPanel = _canvas.transform.Find("TractorInputPanel");
		_tractorPanel.gameObject.SetActive(false);
		
		_boatPanel = _canvas.transform.Find("FishingInputPanel");
		_boatPanel.gameObject.SetActive(false);
		
		// The console gesture listener is added only when the console is enabled. OnDestroy checks
		// the same flag before removing it.
		if (Utils.consoleEnabled) {
			InputModule.onInputStart += OnListenConsoleGesture;
		}

		// The resolution cap is applied before the terms check, so the terms panel lays out at the
		// final resolution.
		yield return CheckMaxResolution();

		if (!Utils.IsCurrentTosAccepted()) {
			yield return ShowTOSAcceptPanel();
		}

		yield return GetYield();
	}

	/// <summary>
	/// Only affects Windows players taller than MAX_RESOLUTION_HEIGHT. Screen.SetResolution takes
	/// effect on a later frame, so the loop yields until Screen.height differs from the height
	/// recorded in Awake.
	/// </summary>
	private IEnumerator CheckMaxResolution() {
		if (Application.platform == RuntimePlatform.WindowsPlayer && Screen.height > MAX_RESOLUTION_HEIGHT) {
            SetScreenResolution(MAX_RESOLUTION_HEIGHT);
			while (Screen.height == _originalResolution.y) {
				yield return null;
			}
		}
				
		if (Utils.DEBUG_MODE)
			Debug.LogFormat("Running in resolution: {0}x{1}", Screen.width, Screen.height);
	}

	/// <summary>
	/// Removes every input handler this class may have added. Removing a delegate that was never
	/// subscribed is a no-op in C#, so this is harmless if OnGamePostLoad never ran.
	/// </summary>
	protected override void OnDestroy() {
		base.OnDestroy();

		InputModule.onInputStart -= ShowHUDAction;
		InputModule.onInputEnd -= HideHUDAction;
		InputModule.onBackPressed -= OnBackPressed;
		
		if (Utils.consoleEnabled) {
			InputModule.onInputStart -= OnListenConsoleGesture;
		}

		// Unregisters the level and intro event types. The like-event handler is removed
		// separately by delegate.
		Events.UnregisterAll(GameEvent.Type.INTRO_STARTED, GameEvent.Type.INTRO_FINISHED, GameEvent.Type.FARM_LEVEL);
        Events.Unregister(OnLikeActionEvent, GameEvent.Type.MEDAL_GIVEN, GameEvent.Type.PLAYER_LIKED, GameEvent.Type.PLAYER_LIKE_CLAIMED);
		// Lets Panel reset its static state so a reloaded scene does not keep panels from the old
		// one.
		Panel.OnReloadGame();
	}

	/// <summary>
	/// Runs after a game load and can run again on later loads. The -= before each += keeps the HUD
	/// show and hide handlers from being subscribed twice.
	/// </summary>
	protected override void OnGamePostLoad() {
		base.OnGamePostLoad();

		InputModule.onInputStart -= ShowHUDAction;
		InputModule.onInputStart += ShowHUDAction;
		
		InputModule.onInputEnd -= HideHUDAction;
		InputModule.onInputEnd += HideHUDAction;
				
		// Starts the auto-hide timer right away, as if input had just ended.
		HideHUDAction(0, false);

		// On the first load the intro image fades in, and 0.3 seconds later the camera does its
		// welcome zoom unless an intro mode is set. On other loads the HUD switches to visitor
		// mode when the current player is someone else.
		if (GameController.isInitialGameLoad) {
			var intro = _canvas.transform.Find("IntroImage").gameObject;
			intro.SetActive(true);
			intro.GetComponent<IntroImageFadeInOutEffect>().Show(true);
			Invoke(() =>
			{
                if (GameController.introMode == null)
                {
                    CameraController.instance.WelcomeZoom();
                }
			}, 0.3f);
			
		} else {
			var player = GameController.playerManager;
			hud.SetVisitorUIEnabled(player.currentPlayer, !player.IsCurrentPlayerMe());
		}

        // Only switches the social badge on. OnLikeActionEvent turns it off again once no likes
        // remain to claim.
        var hasLikesToClaim = GameController.likesController.hasLikesToClaim;
        if (hasLikesToClaim)
        {
            hud.SetSocialButtonBadgesActive(true);
        }
	}

	/// <summary>
	/// Steps the resolution down once: a screen above 1080 goes to 1080, and one from 721 to 1080
	/// goes to 720. Example: 1440 becomes 1080. After that Screen.height no longer equals the
	/// recorded height, so further calls do nothing.
	/// </summary>
	public void DecreaseScreenResolution() {
		var higherResolution = Screen.height == _originalResolution.y && Screen.height > 720;
		if (higherResolution) {
			var resolutionHeight = MAX_RESOLUTION_HEIGHT;
			if (Screen.height <= resolutionHeight) {
				resolutionHeight = 720;
			}
			SetScreenResolution(resolutionHeight);
		}
	}

	/// <summary>
	/// Keeps the aspect ratio and scales the canvases by the same ratio so that UI elements keep
	/// their on-screen proportion. Example: 2880x1440 to height 1080 gives width 2160 and scale
	/// 0.75, so a canvas factor of 2 becomes 1.5.
	/// </summary>
	public void SetScreenResolution(int height) {
		var scale = height * 1f / Screen.height;
		var aspect = Screen.width * 1f / Screen.height;
		// The width is rounded up to a whole pixel.
		var width = Mathf.CeilToInt(height * aspect);
		Screen.SetResolution(width, height, Screen.fullScreen);
		var screenScale = _canvas.scaleFactor * scale;
		_canvas.scaleFactor = screenScale;
		_canvas3D.scaleFactor = screenScale;
		if (Utils.DEBUG_MODE)
			Debug.LogFormat("Changing screen resolution to {0}x{1}", width, height);
	}

	/// <summary>
	/// Hidden gesture for the debug console. The first input start opens a 0.6 second window, and
	/// every touch in the Began phase adds one. Once the count passes 24, the next input start
	/// resets it and toggles the ConsoleUI found under the main canvas, including inactive
	/// children.
	/// </summary>
	private void OnListenConsoleGesture(int pointerId) {
		if (_consoleGestureCounter > 24) {
			ResetConsoleGesture();
			_canvas.GetComponentInChildren<ConsoleUI>(true).ToggleConsole();
		} else {
			if (_consoleGestureCounter == 0) {
				Invoke(ResetConsoleGesture, 0.6f);
			}

			// Every current touch is scanned on each input start, so touches that begin in the
			// same frame can be counted more than once.
			for (var i = 0; i < Input.touchCount; i++) {
				var touch = Input.GetTouch(i);
				if (touch.phase == TouchPhase.Began) {
					_consoleGestureCounter += 1;
				}
			}
		}
	}

	/// <summary>
	/// Back press closes the current panel if any panel is showing. With no panel open it asks to
	/// quit, and the confirm callback quits the application.
	/// </summary>
	private void OnBackPressed() {
		
		if(Panel.IsShowing<Panel>())
		{
			Panel.DismissCurrent(false);
		}
		else
		{
			ShowQuitGamePanel(delegate (AlertDialog d){
				Application.Quit();
				return true;
			});
		}
	}

	private void ResetConsoleGesture() {
		_consoleGestureCounter = 0;
	}

	/// <summary>
	/// The HUD stays visible while the game is not loaded, while the game controller forbids
	/// hiding, while any input is held, while a panel is open, or while the tractor input panel is
	/// active.
	/// </summary>
	private bool CanHideHud() {
		return isGameLoaded &&
			GameController.instance.canHideHUD
		            && !InputModule.instance.HasInput() 
		            && !Panel.IsShowing<Panel>() 
		            && !_tractorPanel.gameObject.activeSelf;
	}

	/// <summary>
	/// Any input start shows the HUD if it is hidden and cancels a pending hide, so the HUD stays
	/// up while the player interacts.
	/// </summary>
	private void ShowHUDAction(int pointerId) {
		if (!_hud.isShowing) {
			_hud.AnimateVisibility(true, 0.3f);
		}

		CancelInvoke(HideHUD);
	}

	/// <summary>
	/// Each input end restarts the hide timer. Cancelling first means only the last release
	/// schedules HideHUD.
	/// </summary>
	private void HideHUDAction(int pointerId, bool canceled) {
		CancelInvoke(HideHUD);

		InvokeScaled(HideHUD, _hideHudDelay);
	}

	/// <summary>
	/// The conditions are checked when the timer fires, not when it is scheduled, so input or a
	/// panel that appears during the delay still keeps the HUD up.
	/// </summary>
	private void HideHUD() {
		if (CanHideHud()) {
			_hud.AnimateVisibility(false, 2);
		}
	}

	private void OnPrefabPreload(GameObject prefab) {

	}

	/// <summary>
	/// Reads the hide delay and hides the whole HUD object between the intro's start and finish
	/// events, clearing the attention marker when it comes back.
	/// </summary>
	protected override void OnGameInitialized() {
		HandleVipUI();
		_hideHudDelay = Params.GetGeneralGameParam<int>("HIDE_HUD_DELAY"); 

		Events.Register(e => {
			SetHUDVisibility(false);
		}, GameEvent.Type.INTRO_STARTED);

		Events.Register(e => {
			_hud.HideAttention();
			SetHUDVisibility(true);
		}, GameEvent.Type.INTRO_FINISHED);
	}

	/// <summary>
	/// Refreshes the currency display, shows the welcome UI only at farm level 0, subscribes to
	/// level and like events, and asks the pool to preload the listed UI prefabs.
	/// </summary>
	protected override void OnGameLoaded() {
		_hud.UpdateCurrencyValues();
		_hud.SetWelcomeUIEnabled(GameController.farmLevel == 0);
		Events.Register(OnNewLevel, GameEvent.Type.FARM_LEVEL);
        Events.Register(OnLikeActionEvent, GameEvent.Type.PLAYER_LIKED, GameEvent.Type.PLAYER_LIKE_CLAIMED);

        ObjectPool.Preload<GameObject>(OnPrefabPreload,
			Prefabs.UI_SHOP_PANEL,
			Prefabs.UI_SHOP_ITEM,
			Prefabs.UI_PRODUCING_ANIMAL_INFO_PANEL,
			Prefabs.UI_PET_INFO_PANEL,
			Prefabs.UI_ANIMAL_BUILDING_INFO_PANEL,
			Prefabs.UI_QUEUED_PRODUCTION_BUILDING_PANEL,
			Prefabs.UI_STORAGE_INFO_PANEL,
			Prefabs.UI_ALERT_DIALOG,
			Prefabs.UI_ORDERS_BOARD_PANEL,
			Prefabs.UI_HOME_PANEL,
			Prefabs.UI_ANIMALS_PANEL,
			Prefabs.UI_NEW_FARM_LEVEL_PANEL,
			Prefabs.UI_SETTINGS_VIEW,
			Prefabs.UI_STATS_VIEW,
			Prefabs.UI_CURRENCY_PANEL,
			Prefabs.UI_IAPS_SPECIAL_OFFER_VIEW,
			Prefabs.UI_IAPS_SPECIAL_PACK_VIEW,
			Prefabs.UI_COLLECTIBLES_PANEL,
			Prefabs.UI_COLLECTIBLE_LIST_ITEM,
			Prefabs.UI_ACHIEVEMENTS_INFO_PANEL,
			Prefabs.UI_ACHIEVEMENT_ITEM,
			Prefabs.UI_FARMERS_DIARY_PANEL,
			Prefabs.UI_FARMERS_DIARY_FRONT,
			Prefabs.UI_FARMERS_DIARY_PLAYER_PAGE,
			Prefabs.UI_NEWSPAPER_SHEET,
		    Prefabs.UI_ADS_PANEL,
            Prefabs.UI_FARMERS_DIARY_STATS_PAGE,
            Prefabs.UI_FARMERS_DIARY_WEATHER_PAGE,
            Prefabs.UI_FARMERS_DIARY_DUTIES_PAGE,
            Prefabs.UI_FARMERS_DIARY_ATLAS_PAGE
		);
	}

	/// <summary>
	/// Registers this object as a BackendObserver. The two methods below toggle the social button
	/// as the backend becomes reachable or unreachable.
	/// </summary>
	protected override void OnBackendInitialized() {
		BackendManager.instance.RegisterCallbacks(this, true);
	}

    public void OnBackendAvailable() {
		_hud.SetSocialButtonEnabled(true);
	}

	public void OnBackendUnreachable() {
		_hud.SetSocialButtonEnabled(false);
	}

	/// <summary>
	/// Reacts to farm level changes: the welcome UI goes away at level 1, and the social button is
	/// enabled when the level equals socialMinLevel.
	/// </summary>
	private void OnNewLevel(GameEvent ev) {
		var level = GameController.farmLevel;
		if (level == 1) {
			_hud.SetWelcomeUIEnabled(false);
		}

		if (level == GameController.socialMinLevel) {
			_hud.SetSocialButtonEnabled(true);
		}

		// When Facebook is available, levels 8, 11 and 15 light the social badge for players who
		// are not logged in to Facebook. Other levels leave the badge as it is.
		if (Utils.FACEBOOK_AVAILABLE) {
			switch (level) {
				case 8:
				case 11:
	            case 15:
					if (!GameController.playerManager.IsLoggedToFacebook()) {
						_hud.SetSocialButtonBadgesActive(true);
					}

					break;
			}
		}
	}
    
    private void OnLikeActionEvent(GameEvent ev) // Only two events register here: PLAYER_LIKED & PLAYER_LIKE_CLAIMED
    {
        var hasLikesToClaim = GameController.likesController.hasLikesToClaim;
        hud.SetSocialButtonBadgesActive(hasLikesToClaim);
    }

	/// <summary>
	/// With the backend available, the like goes through the likes controller and its result is
	/// passed to the HUD; otherwise the offline alert is shown instead.
	/// </summary>
	public void OnLikeClick() {
		if (BackendManager.IsBackendAvailable) {
			var ockets = GameController.likesController.LikeCurrentPlayer();
			_hud.OnPlayerLiked(ockets);
		} else {
			ShowOfflineAlert();
		}
	}

	public static void DisplaySprite(Type type, Image image) {
		DisplaySprite(GetSpriteName(type), image);
	}

	/// <summary>
	/// Loads the sprite at path (possibly asynchronously) and swaps it into the image. The old
	/// sprite, unless packed, is registered with the pool first and then disposed by RemoveSprite
	/// when the new one arrives.
	/// </summary>
	public static void DisplaySprite(string path, Image image) {
		if (image.sprite != null && !Utils.IsPacked(image.sprite)) {
			ObjectPool.Register(image.sprite);
		}
		GetSprite(path, delegate(Sprite s) {
			if(!image.enabled) image.enabled = true;
			// The sprite is renamed to its path before assignment, and the image is re-enabled if
			// a caller had disabled it.
			s.name = path;
			RemoveSprite(image);
			image.sprite = s;
		});
	}

	/// <summary>
	/// Disposes sprites that are not packed. Packed sprites are never disposed; with dynamicOnly
	/// true a packed sprite also stays on the image, while with the default false the image is
	/// always cleared.
	/// </summary>
	public static void RemoveSprite(Image image, bool dynamicOnly = false) {
		var shouldDispose = image.sprite != null && !Utils.IsPacked(image.sprite);
		if (shouldDispose) {
			ObjectPool.DisposeOrDestroy(image.sprite);
		}

		if (shouldDispose || !dynamicOnly) {
			image.sprite = null;
		}
	}

	/// <summary>
	/// Synchronous lookup: dynamic resources first, then the object pool by path.
	/// </summary>
	public static Sprite GetSprite(string path) {
		var sprite = DynamicResources.instance.GetSprite(path);
		if (sprite == null) {
			sprite = ObjectPool.GetObject<Sprite>(path);
		}
		
		return sprite;
	}

	/// <summary>
	/// Invokes the callback immediately when dynamic resources hold the sprite; otherwise the pool
	/// delivers it later.
	/// </summary>
	public static void GetSprite(string path, Action<Sprite> callback) {
		var sprite = DynamicResources.instance.GetSprite(path);
		if (sprite != null) {
			callback.Invoke(sprite);
		} else {
			ObjectPool.GetObjectAsync(path, callback);
		}
	}

	public static void GetSprite(Type type, Action<Sprite> callback) {
		GetSprite(GetSpriteName(type), callback);
	}
	
	public static Sprite GetSprite(Type type) {
		return GetSprite(GetSpriteName(type));
	}

	/// <summary>
	/// Maps a type to a sprite path. A name registered in dynamic resources wins outright; after
	/// that the first matching branch wins, so order matters. Example: a Building subclass named
	/// Barn maps to Sprites/Buildings/Barn/Barn1.
	/// </summary>
	public static string GetSpriteName(Type type) {
		if (DynamicResources.instance.Contains(type.Name)) {
			return type.Name;
		}
		
		string path;
		if (typeof(Building).IsAssignableFrom(type)) {
			path = string.Format("Sprites/Buildings/{0}/{0}1", type.Name);
		} else if (typeof(Toy).IsAssignableFrom(type)) {
			path = string.Format("Sprites/Products/Toys/{0}", type.Name);
		} else if (typeof(Wearable).IsAssignableFrom(type)) {
			path = string.Format("Sprites/Products/Wearables/{0}", type.Name);
		} else if (typeof(Fish).IsAssignableFrom(type) || typeof(FishingRod).IsAssignableFrom(type)) {
			path = string.Format("Sprites/Fish/{0}", type.Name);
        } else if (type.IsAbstract || typeof(AbstractProduct).IsAssignableFrom(type)) {
			path = "RandomProduct";
		} else if (typeof(Product).IsAssignableFrom(type) || typeof(Producable).IsAssignableFrom(type)) {
			path = string.Format("Sprites/Products/{0}", type.Name);
		} else if (typeof(Miscelanous).IsAssignableFrom(type)) {
			path = string.Format("Sprites/Decorations/Miscelanous/{0}", type.Name);
		} else if (typeof(PathFence).IsAssignableFrom(type)) {
			path = string.Format("Sprites/Decorations/PathFence/{0}", type.Name);
        } else if (typeof(Plant).IsAssignableFrom(type)) {
			path = string.Format("Sprites/Decorations/Plant/{0}", type.Name);
        } else if (typeof(Animal).IsAssignableFrom(type)) {
			path = string.Format("Sprites/Animals/{0}", type.Name);
        } else if (typeof(PetHouse).IsAssignableFrom(type)) {
			path = string.Format("Sprites/Animals/Houses/{0}", type.Name);
        } else if (typeof(CollectibleItem).IsAssignableFrom(type)) {
			path = string.Format("Sprites/Collectibles/{0}", type.Name);
		} else if (typeof(WeatherController.WeatherType).IsAssignableFrom(type)) {
			path = string.Format("Sprites/Weather/{0}", type.Name);
		} else {
			// Unmatched types fall back to the bare type name.
			path = type.Name;
		}
		
		return path;
	}

	/// <summary>
	/// Counts as UI input when the input module reports UI input, or, failing that, when the
	/// current panel reports a pointer over it.
	/// </summary>
	public static bool HasUIInput() {
		var hasInput = InputModule.instance.HasUIInput();
		if (!hasInput && Panel.IsShowing<Panel>()) {
			hasInput = Panel.current.HasPointer(true);
		}

		return hasInput;
	}

	/// <summary>
	/// Expects a child named Dim with a CanvasDim component under the chosen canvas, which defaults
	/// to the main canvas.
	/// </summary>
	public void SetDimmedBackground(bool dimmed, Canvas canvas = null) {
		if (canvas == null) {
			canvas = _canvas;
		}
		canvas.transform.Find("Dim").GetComponent<CanvasDim>().SetVisible(dimmed);
	}

	public static bool IsPointerOnPanel(RectTransform panel) {
		return RectTransformUtility.RectangleContainsScreenPoint(panel, Input.mousePosition);
	}

	/// <summary>
	/// The shorter overloads default to no parent, no dimming and hiding the parent.
	/// </summary>
	public void ShowPanel<T>(string prefabID, object obj) where T : Panel {
		ShowPanel<T>(prefabID, obj, null);
	}

	public void ShowPanel<T>(string prefabID, object obj, Panel parent) where T : Panel {
		ShowPanel<T>(prefabID, obj, parent, false);
	}

	public void ShowPanel<T>(string prefabID, object obj, Panel parent, bool dimmed, bool hideParent = true) where T : Panel {
		CreatePanel(prefabID, typeof(T), delegate(Panel p) {
			p.Show(obj, parent, hideParent, dimmed);
		});
	}

	/// <summary>
	/// Typed wrapper: the base Panel from the untyped overload is cast to T before the callback
	/// runs.
	/// </summary>
	public Coroutine CreatePanel<T>(string prefabID, Action<T> callback) {
		return CreatePanel(prefabID, typeof(T), delegate (Panel p){
			callback.Invoke(Utils.Cast<T>(p));
		});
	}

	/// <summary>
	/// Fetches the prefab from the pool and makes sure it carries a Panel of exactly panelType. The
	/// panel gets OnBeforeShow and its name before the caller's callback shows it. Returns the
	/// pool's loading coroutine.
	/// </summary>
	public Coroutine CreatePanel(string prefabName, Type panelType, Action<Panel> callback) {
		return ObjectPool.GetObjectAsync<GameObject>(prefabName, delegate (GameObject obj) {
			Panel panel = obj.GetComponent<Panel>();
			if(panel == null) panel = obj.AddComponent(panelType) as Panel;
			// The type check is exact, so a component of a base type, another subclass, or even a
			// subclass of panelType is destroyed immediately and replaced with a fresh panelType
			// component.
			if(panel.GetType() != panelType) {
				UnityEngine.Object.DestroyImmediate(panel);
				panel = obj.AddComponent (panelType) as Panel;
			}
			panel.OnBeforeShow();
			// The prefab name recorded here is what IsShowing(string) compares against.
			panel.panelName = prefabName;
			callback.Invoke(panel);
		});
	}

	/// <summary>
	/// Initialize yields on the result, so startup waits until the terms panel closes.
	/// </summary>
	public WaitForPanelClose ShowTOSAcceptPanel() {
		return ShowAndWaitForPanelClose<TosAcceptPanel>(Prefabs.UI_TOS_ACCEPT_PANEL, null, null, false, false);
	}

	/// <summary>
	/// A conflict panel already on screen is dismissed first, so the new one is shown with the
	/// current serializer.
	/// </summary>
	public void ShowCloudStateConflictPanel() {
		if (Panel.IsShowing<CloudSaveConflictPanel>()) {
			Panel.current.Dismiss();
		}
		ShowPanel<CloudSaveConflictPanel>(Prefabs.UI_CLOUD_SAVE_CONFLICT_PANEL, GameController.serializer, null, true, true);
	}

	/// <summary>
	/// Loads the stats view, then a generic Dialog, and shows the view inside it titled with the
	/// current player's name.
	/// </summary>
	public void ShowStatsDialog() {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_STATS_VIEW, delegate(GameObject go) {
			var statsView = go.GetComponent<GameStatsView>();
			CreatePanel<Dialog>(Prefabs.UI_DIALOG, delegate (Dialog dialog) {
				dialog.SetTitle(GameController.playerManager.currentPlayer.name + " stats").SetContentView(statsView).Show(GameController.stats);
			});
		});
	}

	/// <summary>
	/// On confirm, the caller receives the index of the checked report option and a thank-you alert
	/// follows.
	/// </summary>
	public void ShowReportDialog(Action<int> callback) {
        ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_REPORT_PLAYER_VIEW, delegate (GameObject go)
        {
			var view = go.GetComponent<ReportPlayerView>();
			CreatePanel<AlertDialog>(Prefabs.UI_ALERT_DIALOG, delegate (AlertDialog dialog) {
				dialog.AddCallback(delegate(AlertDialog d) {
					callback(view.GetCheckedOptionIndex());
					ShowAlert(Utils.GetLocalized("Panel.Report.Thanks"));
					return true;
				}).SetTitle(Utils.GetLocalized("Panel.Report.Title")).SetContentView(view).Show(GameController.stats);
			});
		});
	}

	public void ShowFarmStatePanel(Exception exception) {
		ShowPanel<FarmStateErrorPanel>("Prefabs/UI/FarmStateErrorPanel", exception, null, false, true);
	}

	/// <summary>
	/// True only when the current panel was created from the given prefab name and is still
	/// showing.
	/// </summary>
	public bool IsShowing(string panelName)
	{
		return Panel.current != null && panelName.Equals(Panel.current.panelName) && Panel.current.IsShowing();
	}

	/// <summary>
	/// Nothing happens for buildings without a panel type (a log line is written) or when the
	/// current visible panel already shows this building. For an AdBuilding, Show receives true as
	/// its third argument.
	/// </summary>
	public void ShowBuildingInfoPanel(Building building, Action<Panel> callback) {
		if (building.GetPanelType() == null) {
			Debug.Log(building.buildingName + " doesn't implement info panel");
			return;
		}
		
		if (Panel.current != null && Panel.current.IsShowing() && Panel.current.contextObject == building) {
			return;
		}

		CreatePanel(building.GetPanelPrefab(), building.GetPanelType(), delegate(Panel p) {
			p.Show(building, null, building is AdBuilding);
			callback.Invoke(p);
		});
	}

	public void ShowNectarSourceInfoPanel(NectarSource nectarSource, Action<Panel> callback) {
		CreatePanel(Prefabs.UI_NECTAR_SOURCE_INFO_PANEL, typeof(NectarSourceInfoPanel), delegate(Panel p) {
			p.Show(nectarSource);
			callback.Invoke(p);
		});
	}

	public void ShowLureSelectionPanel(FishingBoat boat, Action<Panel> dismissListener) {
		CreatePanel<LureSelectionPanel>("Prefabs/UI/LureSelectionPanel", delegate(LureSelectionPanel p) {
			if (dismissListener != null) {
				p.AddDismissListener(dismissListener);
			}

			p.Show(boat);
		});
	}

	/// <summary>
	/// Skips reopening when the animal info panel for this animal is already up. Pets get the pet
	/// panel; every other animal is cast with as, so an animal that is not a ProducingAnimal
	/// arrives below as null.
	/// </summary>
	public void ShowAnimalInfoPanel(FarmAnimal animal, Panel parent = null) {
		if (Panel.IsShowing<AnimalInfoPanel>() && Panel.current.contextObject == animal) {
			return;
		}
		
		if (animal is Pet) {
			ShowPanel<PetInfoPanel>(Prefabs.UI_PET_INFO_PANEL, animal, parent);
		} else {
			ShowProducingAnimalPanel(animal as ProducingAnimal, parent);
		}
	}

	public void ShowProducingAnimalPanel(ProducingAnimal animal, Panel parent) {
		if (Panel.IsShowing<ProducingAnimalPanel>() && Panel.current.contextObject == animal) {
			return;
		}
		
		ShowPanel<ProducingAnimalPanel>("Prefabs/UI/ProducingAnimalPanel", animal, parent);
	}
	
	public void ShowDecorationInfoPanel(Decoration decoration, Panel parent = null) {
		ShowPanel<DecorationInfoPanel>("Prefabs/UI/DecorationInfoPanel", decoration, parent);
	}

	public void ShowPetHouseInfoPanel(PetHouse petHouse) {
		ShowPanel<PetHouseInfoPanel>("Prefabs/UI/BuildingPanels/PetHouseInfoPanel", petHouse);
	}

	/// <summary>
	/// Hint panels follow one pattern: load the content view prefab, create the hint panel, then
	/// fill its header, title and hint lines. Here the hours until the daily reward fill the header
	/// and the second hint, the latter with an appended h.
	/// </summary>
	public void ShowLoveHintPanel(Panel parent, bool animate = true) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_HINTS_LOVE_INFO_VIEW, delegate (GameObject o) {
			var view = o.GetComponent<HintsView>();
			CreatePanel<HintsPanel>(Prefabs.UI_HINTS_PANEL, delegate(HintsPanel d) {
				d.
				SetContentView(view).SetHeader(string.Format(Utils.GetLocalized("HintsPanel.LoveInfo.Header"), GameController.farmLoveController.hoursToDailyReward)).
				SetTitle(Utils.GetLocalized("HintsPanel.LoveInfo.Title")).SetHint1(Utils.GetLocalized("UI.Collect")).
				SetHint2(string.Format(Utils.GetLocalized("UI.Wait") + "h", GameController.farmLoveController.hoursToDailyReward)).SetHint3(Utils.GetLocalized("UI.ClaimReward")).
				Show(animate, parent, true, true);
			});
		});
	}
	
	/// <summary>
	/// Uses the 3D hint panel and picks the feeding animation variant of the content view.
	/// ShowAnimalCollectHintPanel below uses the same view with the collect variant.
	/// </summary>
	public void ShowAnimalFeedHintPanel(Panel parent = null) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_HINTS_ANIMAL_FEED_INFO_VIEW, delegate (GameObject o) {
			var view = o.GetComponent<HintsView>();
			CreatePanel<HintsPanel3D>(Prefabs.UI_HINTS_PANEL_3D, delegate(HintsPanel3D d) {
				d.
				SetContentView(view).
				SetHeader(Utils.GetLocalized("HintsPanel.AnimalFeedInfo.Header")).
				SetTitle(Utils.GetLocalized("HintsPanel.AnimalFeedInfo.Title")).
				Show(AnimalFeedInfoView.Variant.AnimalFeedAnimation, parent, true, true);
			});
		});
	}

    public void ShowAnimalCollectHintPanel(Panel parent = null)
    {
        ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_HINTS_ANIMAL_FEED_INFO_VIEW, delegate (GameObject o) {
            var view = o.GetComponent<HintsView>();
            CreatePanel<HintsPanel3D>(Prefabs.UI_HINTS_PANEL_3D, delegate (HintsPanel3D d) {
                d.SetContentView(view).SetHeader(Utils.GetLocalized("HintsPanel.AnimalCollectInfo.Header")).SetTitle(Utils.GetLocalized("HintsPanel.AnimalCollectInfo.Title")).
                    Show(AnimalFeedInfoView.Variant.AnimalCollectAnimation, parent, true, true);
            });
        });
    }

    /// <summary>
    /// This method and ShowFieldsHintPanel share header and title keys and differ only in the
    /// content view prefab.
    /// </summary>
    public void ShowFieldsSowHintPanel(Panel parent, bool animate) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_HINTS_FIELDS_SOW_INFO_VIEW, delegate (GameObject o) {
			var view = o.GetComponent<HintsView>();
			CreatePanel<HintsPanel3D>(Prefabs.UI_HINTS_PANEL_3D, delegate(HintsPanel3D d) {
				d.SetContentView(view).SetHeader(Utils.GetLocalized("HintsPanel.FieldsInfo.Header")).SetTitle(Utils.GetLocalized("HintsPanel.FieldsInfo.Title"))
					.Show(animate, parent, true, true);
			});
		});
	}
	
	public void ShowFieldsHintPanel(Panel parent, bool animate = true) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_HINTS_FIELDS_INFO_VIEW, delegate (GameObject o) {
			var view = o.GetComponent<HintsView>();
			CreatePanel<HintsPanel3D>(Prefabs.UI_HINTS_PANEL_3D, delegate(HintsPanel3D d) {
				d.SetContentView(view).SetHeader(Utils.GetLocalized("HintsPanel.FieldsInfo.Header")).SetTitle(Utils.GetLocalized("HintsPanel.FieldsInfo.Title"))
				.Show(animate, parent, true, true);
			});
		});
	}

	public void ShowBuildingsHintPanel(Panel parent, bool animate) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_HINTS_BUILDINGS_INFO_VIEW, delegate (GameObject o) {
			var view = o.GetComponent<HintsView>();
			CreatePanel<HintsPanel>(Prefabs.UI_HINTS_PANEL, delegate(HintsPanel d) {
				d.
				SetContentView(view).SetHeader(Utils.GetLocalized("HintsPanel.BuildingsInfo.Header")).
				SetTitle(Utils.GetLocalized("HintsPanel.BuildingsInfo.Title")).SetHint1(Utils.GetLocalized("UI.Build")).
				SetHint2(Utils.GetLocalized("UI.CollectCards")).SetHint3(Utils.GetLocalized("UI.Upgrade")).
				Show(animate, parent, true, true);
			});
		});
	}
	
	public void ShowRelationshipBonusHintPanel(Panel parent, bool animate) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_HINTS_RELATIONSHIP_BONUS_INFO_VIEW, delegate (GameObject o) {
			var view = o.GetComponent<HintsView>();
			CreatePanel<HintsPanel>(Prefabs.UI_HINTS_PANEL, delegate(HintsPanel d) {
				d.
				SetContentView(view).SetHeader(Utils.GetLocalized("HintsPanel.RelationshipBonusInfo.Header")).
				SetTitle(Utils.GetLocalized("HintsPanel.RelationshipBonusInfo.Title")).SetHint1(Utils.GetLocalized("UI.DoQuests")).
				SetHint2(Utils.GetLocalized("UI.BuildRelationship")).SetHint3(Utils.GetLocalized("UI.GetGifts")).
				Show(animate, parent, true, true);
			});
		});
	}
	
	public void ShowAnimalGadgetsHintPanel(Panel parent = null, bool animate = true) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_HINTS_ANIMAL_GADGETS_INFO_VIEW, delegate (GameObject o) {
			var view = o.GetComponent<HintsView>();
			CreatePanel<HintsPanel>(Prefabs.UI_HINTS_PANEL, delegate(HintsPanel d) {
				d.
				SetContentView(view).SetHeader(Utils.GetLocalized("HintsPanel.AnimalGadgetsInfo.Header")).
				SetTitle(Utils.GetLocalized("HintsPanel.AnimalGadgetsInfo.Title")).SetHint1(Utils.GetLocalized("UI.CollectCards")).
				SetHint2(Utils.GetLocalized("UI.UnlockGadgets")).SetHint3(Utils.GetLocalized("UI.StyleAnimals")).
				Show(animate, parent, true, true);
			});
		});
	}
	
	public void ShowToolsHintPanel(Panel parent, bool animate = true) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_HINTS_TOOLS_INFO_VIEW, delegate (GameObject o) {
			var view = o.GetComponent<HintsView>();
			CreatePanel<HintsPanel>(Prefabs.UI_HINTS_PANEL, delegate(HintsPanel d) {
				d.
				SetContentView(view).SetHeader(Utils.GetLocalized("HintsPanel.ToolsInfo.Header")).
				SetTitle(Utils.GetLocalized("HintsPanel.ToolsInfo.Title")).
				Show(animate, parent, true, true);
			});
		});
	}
	
	public void ShowWellHintPanel(Panel parent, bool animate) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_HINTS_WELL_INFO_VIEW, delegate (GameObject o) {
			var view = o.GetComponent<HintsView>();
			CreatePanel<HintsPanel>(Prefabs.UI_HINTS_PANEL, delegate(HintsPanel d) {
				d.
				SetContentView(view).SetHeader(Utils.GetLocalized("HintsPanel.WellInfo.Header")).
				SetTitle(Utils.GetLocalized("HintsPanel.WellInfo.Title")).SetHint1(Utils.GetLocalized("UI.TakeWater")).
				SetHint2(Utils.GetLocalized("UI.WaterTrees")).SetHint3(Utils.GetLocalized("UI.CollectFruits")).
				Show(animate, parent, true, true);
			});
		});
	}
	
	/// <summary>
	/// The tractor hint uses an empty header and takes its title from the building name.
	/// </summary>
	public void ShowTractorHintPanel(Panel parent, bool animate) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_HINTS_TRACTOR_INFO_VIEW, delegate (GameObject o) {
			var view = o.GetComponent<HintsView>();
			CreatePanel<HintsPanel>(Prefabs.UI_HINTS_PANEL, delegate(HintsPanel d) {
				d.
				SetContentView(view).SetHeader(string.Empty).
				SetTitle(Utils.GetLocalized("Building.Tractor")).SetHint1(Utils.GetLocalized("UI.RepairTractor")).
				SetHint2(Utils.GetLocalized("UI.DeliverGoods")).SetHint3(Utils.GetLocalized("UI.Harvest")).
				Show(animate, parent, true, true);
			});
		});
	}
	
	public void ShowTrainStationHintPanel(Panel parent, bool animate = true) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_HINTS_TRAIN_STATION_INFO_VIEW, delegate (GameObject o) {
			var view = o.GetComponent<HintsView>();
			CreatePanel<HintsPanel>(Prefabs.UI_HINTS_PANEL, delegate(HintsPanel d) {
				d.
				SetContentView(view).SetHeader(Utils.GetLocalized("HintsPanel.TrainStationInfo.Header")).
				SetTitle(Utils.GetLocalized("Building.TrainStation")).SetHint1(Utils.GetLocalized("UI.LoadWagons")).
				SetHint2(Utils.GetLocalized("UI.WatchTheTime")).SetHint3(Utils.GetLocalized("UI.ClaimReward")).
				Show(animate, parent, true, true);
			});
		});
	}
	
	/// <summary>
	/// Paged hint: the titles, subtitles and content prefab arrays are matched by index, one entry
	/// per page, so all three must keep the same length and order.
	/// </summary>
	public void ShowFishingHintPanel(Panel parent, bool animate) {
		CreatePanel<PagedHintsPanel>(Prefabs.UI_PAGED_HINTS_PANEL, delegate(PagedHintsPanel d) {
			d.
			SetTitles(new string[]{Utils.GetLocalized("Building.Boat"), Utils.GetLocalized("Panel.FishingShop.Title"), Utils.GetLocalized("Building.FishingNet")}).
			SetSubtitles(new string[]{Utils.GetLocalized("HintsPanel.FishingBoat"), Utils.GetLocalized("HintsPanel.FishingRods"), Utils.GetLocalized("Building.FishingNet.Description")}).
			SetContentPrefabs(new string[]{Prefabs.UI_HINTS_FISHING_INFO_VIEW, Prefabs.UI_HINTS_FISHIN_RODS_INFO_VIEW, Prefabs.UI_HINTS_NET_FISHING_INFO_VIEW}).
			Show(animate, parent, true, true);
		});
	}
	
	public void ShowFishingRodsHintPanel(Panel parent, bool animate) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_HINTS_FISHIN_RODS_INFO_VIEW, delegate (GameObject o) {
			var view = o.GetComponent<HintsView>();
			CreatePanel<HintsPanel>(Prefabs.UI_HINTS_PANEL, delegate(HintsPanel d) {
				d.
				SetContentView(view).SetHeader(Utils.GetLocalized("HintsPanel.FishingRods")).
				SetTitle(Utils.GetLocalized("Panel.FishingShop.Title")).
				Show(animate, parent, true, true);
			});
		});
	}
	
	public void ShowNetFishingHintPanel(Panel parent, bool animate) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_HINTS_NET_FISHING_INFO_VIEW, delegate (GameObject o) {
			var view = o.GetComponent<HintsView>();
			CreatePanel<HintsPanel>(Prefabs.UI_HINTS_PANEL, delegate(HintsPanel d) {
				d.
				SetContentView(view).SetHeader(Utils.GetLocalized("Building.FishingNet.Description")).
				SetTitle(Utils.GetLocalized("Building.FishingNet")).
				Show(animate, parent, true, true);
			});
		});
	}

	/// <summary>
	/// The three upgrade panels open dimmed over their parent panel and hide it.
	/// </summary>
	public void ShowBuildingUpgradePanel(Building selectedBuilding, Panel parent) {
		ShowPanel<BuildingUpgradePanel>(Prefabs.UI_BUILDING_UPGRADE_PANEL, selectedBuilding, parent, true, true);
	}
	
	public void ShowStorageBuildingUpgradePanel(Building selectedBuilding, Panel parent) {
		ShowPanel<StorageBuildingUpgradePanel>(Prefabs.UI_STORAGE_BUILDING_UPGRADE_PANEL, selectedBuilding, parent, true, true);
	}
	
	public void ShowFishingSectorUpgradePanel(FishingSector selectedBuilding, Panel parent) {
		ShowPanel<FishingSectorUpgradePanel>(Prefabs.UI_FISHING_SECTOR_UPGRADE_PANEL, selectedBuilding, parent, true, true);
	}

	public void ShowShopPanel() {
		ShowPanel<ShopPanel>(Prefabs.UI_SHOP_PANEL, null);
	}
	
	/// <summary>
	/// With a type given, an existing ShopPanel is reused: a visible one just selects the type, a
	/// hidden one is shown and selects it. Otherwise a new shop panel is created and selects it
	/// once shown.
	/// </summary>
	public void ShowShopPanel(Type typeToShow) {
		if (typeToShow == null) {
			ShowShopPanel();
		} else if (Panel.current is ShopPanel) {
			if (Panel.current.IsShowing()) {
				(Panel.current as ShopPanel).Select(typeToShow);
			} else {
				(Panel.current as ShopPanel).ShowAndSelect(typeToShow);
			}
		} else {
			CreatePanel<ShopPanel>(Prefabs.UI_SHOP_PANEL, delegate(ShopPanel p) {
				p.ShowAndSelect(typeToShow);
			});
		}
	}

	/// <summary>
	/// Settings live on the home panel, which opens and then switches to tab 3.
	/// </summary>
	public void ShowSettingsPanel()
    {
        CreatePanel<HomePanel>(Prefabs.UI_HOME_PANEL, delegate (HomePanel p) {
			p.Show(null, null, false);
			p.ShowTab(3);

        });
    }

	/// <summary>
	/// When social features are off, a toast with the unlock level appears instead of the panel.
	/// </summary>
	public void ShowSocialPanel() {
		if (GameController.showSocialFeatures) {
			ShowPanel<SocialPanel>(Prefabs.UI_SOCIAL_PANEL, null, null, true, true);
		} else {
			var building = Utils.GetLocalized("Panel.Social.Friends");
			ShowToastMessage(Utils.GetLocalized("UI.BuildingUnlocksAtLevel", building, GameController.socialMinLevel));
		}
	}
	
	/// <summary>
	/// Parameterless overload whose signature fits a button listener, as used in Initialize. It
	/// passes a null page number.
	/// </summary>
	public void ShowFarmersDiaryPanel()
	{
		ShowFarmersDiaryPanel (null); 
	}

	public void ShowFarmersDiaryPanel(int? pageNumber = null)
	{
		ShowPanel<FarmersDiaryPanel>(Prefabs.UI_FARMERS_DIARY_PANEL, pageNumber, null, true, true);
	}

	public void ShowNewDayPanel() {
		ShowPanel<NewDayPanel>(Prefabs.UI_NEW_DAY_PANEL, null, null, true, true);
	}

	public void ShowObstaclePanel(Obstacle obstacle) {
		CreatePanel(obstacle.GetPanelPrefab(), obstacle.GetPanelType(), delegate(Panel p) {
			p.Show(obstacle);
		});
	}
	
	public void ShowAnimalsPanel() {
		ShowPanel<AnimalsPanel>(Prefabs.UI_ANIMALS_PANEL, null);
	}

	public void ShowGlobalEventStartedPanel(GlobalEventController ev) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_GLOBAL_EVENT_STARTED_VIEW, delegate(GameObject go) {
			var view = go.GetComponent<GlobalEventStartedView>();
			CreatePanel<NotificationPanel>(Prefabs.UI_NOTIFICATION_PANEL, delegate (NotificationPanel notifPanel) {
				notifPanel.SetContentView(view).Show(ev);
			});
		});
	}

	public void ShowMedalReceivedPanel(GlobalEventMetrics.Medal medal, Action<NotificationPanel> callback) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_MEDAL_RECEIVED_VIEW, delegate(GameObject go) {
			var view = go.GetComponent<MedalReceivedView>();
			CreatePanel<NotificationPanel>(Prefabs.UI_NOTIFICATION_PANEL, delegate (NotificationPanel notifPanel) {
				notifPanel.SetContentView(view).SetOnDismissAction(callback).Show(medal);
			});
		});
	}
	
	public void ShowAchievementUnlockedPanel(Achievement achievement) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_ACHIEVEMENT_UNLOCKED_VIEW, delegate(GameObject go) {
			var achievementUnlockedView = go.GetComponent<AchievementUnlockedView>();
			CreatePanel<NotificationPanel>(Prefabs.UI_NOTIFICATION_PANEL, delegate (NotificationPanel notifPanel) {
				notifPanel.SetContentView(achievementUnlockedView).Show(achievement);
			});
		});
	}

	/// <summary>
	/// Dismissing the notification collects the threshold item and plays its collect animation.
	/// </summary>
	public void ShowFarmLevelTresholdPanel(ProductCount tresholdItem) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_FARM_LEVEL_TRESHOLD_VIEW, delegate (GameObject go) {
			var levelTresholdView = go.GetComponent<LevelTresholdView>();
			CreatePanel<NotificationPanel>(Prefabs.UI_NOTIFICATION_PANEL, delegate(NotificationPanel notifPanel) {
				notifPanel.SetContentView(levelTresholdView).SetOnDismissAction(p => tresholdItem.CollectAndAnimate()).Show(tresholdItem);
			});
		});
	}

	public void ShowGlobalEventRewardPanel(Type rewardType) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_COMPETITION_REWARD_VIEW, delegate(GameObject go) {
			var globalEventRewardView = go.GetComponent<GlobalEventRewardView>();
			CreatePanel<NotificationPanel>(Prefabs.UI_NOTIFICATION_PANEL, delegate(NotificationPanel notifPanel) {
				notifPanel.SetContentView(globalEventRewardView).Show(rewardType);
			});
		});
	}

	public void ShowTreasureChestsPanel() {
	}

	public void ShowUnlockedItemsPanel(int farmLevel) {
		ShowPanel<NewFarmLevelPanel>(Prefabs.UI_NEW_FARM_LEVEL_PANEL, farmLevel, null, true, true);
	}

	public void ShowUpcomingLevelItems() {
		ObjectPool.GetObjectAsync<GameObject>("Prefabs/UI/UnlockedItems/UpcomingLevelItemsView", delegate(GameObject o) {
			var view = o.GetComponent<UpcomingLevelItemsView>();
			CreatePanel<Dialog>(Prefabs.UI_DIALOG, delegate(Dialog d) {
				// Shows the items coming at the next farm level, one above the current level.
				d.SetContentView(view).Show(GameController.farmLevel + 1, null, false);
			});
		});
	}
	
	public void ShowCurrencyShopPanel(int tabIndex, bool shownByUser) {
		CreatePanel<CurrencyShopPanel>(Prefabs.UI_CURRENCY_PANEL, delegate(CurrencyShopPanel p) {
			p.SetFromUser(shownByUser).Show(tabIndex);
		});
	}

	public void ShowFishCaughtPanel(Fish fish) {
		ShowPanel<FishCaughtPanel>(Prefabs.UI_FISH_CAUGHT_PANEL, fish, null, true, true);
	}
	
	public void ShowNetFishingFinishedPanel(FishingNet net) {
		ShowPanel<NetFishingFinishedPanel>(Prefabs.UI_NET_FISHING_FINISHED_PANEL, net, null, true, true);
	}

	public void ShowCurrencyShopPanel(Product product) {
		var currency = StoreInventory.GetCurrencyForProduct(product);
		ShowCurrencyShopPanel(currency);
	}
	
	/// <summary>
	/// Any active time-limited discount sends the shop to tab 0. Otherwise gems open tab 1 and any
	/// other currency opens tab 2.
	/// </summary>
	public void ShowCurrencyShopPanel(Currency currency) {
		int tabIndex = GameController.timeLimitedOffersManager.activeDiscount == null ? (currency == Currency.Gems ? 1 : 2) : 0;
		ShowCurrencyShopPanel(tabIndex, false);
	}
	
	/// <summary>
	/// Opens the special offer only when purchasing is available; otherwise the offline alert is
	/// shown.
	/// </summary>
	public void ShowTimeLimitedOfferPanel(IAPDiscount discount, Action<Panel> dismissCallback) {
        if (GameController.store.purchasingAvailable)
        {
            ShowPanel<SpecialOfferPanel>(Prefabs.UI_SPECIAL_OFFER_PANEL, discount, null, true, true);
        }
        else
        {
            ShowOfflineAlert();
        }
	}
	
	public void ShowIapSalePanel(IAPSale sale) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_IAP_SALE_VIEW, delegate(GameObject o) {
			var view = o.GetComponent<IAPSaleView>();
			CreatePanel<AlertDialog>(Prefabs.UI_ALERT_DIALOG, delegate (AlertDialog d) {
				d
				.AddCallback(delegate(AlertDialog dialog) {
					ShowCurrencyShopPanel(1, false);
					return true;
				}).SetPositiveButtonText(Utils.GetLocalized("UI.Buy")).SetTextButtonChecked(true).SetContentView(view)
				.SetTitle(Utils.GetLocalized("IAPSale")).Show(sale);
			});
		});
	}

	/// <summary>
	/// Both rate panels use RateUsPanel and differ only in prefab and the boolean passed as the
	/// panel's object.
	/// </summary>
	public void ShowRateUsPanel() {
		ShowPanel<RateUsPanel>(Prefabs.UI_RATE_US_PANEL, false, null, true, true);
	}
	
	public void ShowRateUsTownPanel() {
		ShowPanel<RateUsPanel>(Prefabs.UI_RATE_US_TOWN_PANEL, true, null, true, true);
	}

	public void ShowChristmasGiftPanel(ChristmasGiftBox gift) {
		ShowPanel<ChristmasGiftPanel>(Prefabs.UI_CHRISTMAS_GIFT_PANEL, gift, null, true, true);
	}
	
	public void ShowDiscoPanel(DiscoHummer discoHummer, Action<Panel> callback) {
		CreatePanel<DiscoPanel>(Prefabs.UI_DISCO_PANEL, delegate(DiscoPanel p) {
			p.Show(discoHummer);
			callback.Invoke(p);
		});
	}

	public void ShowTrainStationPanel(Train train) {
		ShowPanel<TrainStationPanel>(Prefabs.UI_TRAIN_STATION_PANEL, train, null, true, true);
	}

	public void ShowTrainAwaitPanel(Train train, ProductCount rushPrice, Predicate<AlertDialog> callback) {
		ObjectPool.GetObjectAsync<GameObject>("Prefabs/UI/TrainStation/TrainAwaitView", delegate(GameObject o) {
			var view = o.GetComponent<TrainAwaitView>();
			CreatePanel<AlertDialog>(Prefabs.UI_ALERT_DIALOG, delegate(AlertDialog d) {
				d.AddCallback(callback).SetValue(rushPrice).
					SetContentView(view).SetTitle(Utils.GetLocalized("UI.PleaseWait")).Show(train);
			});
		});
	}

	public void ShowTrainCastOffPanel(Predicate<AlertDialog> onClickCallback, Panel parent) {
		CreatePanel<AlertDialog>(Prefabs.UI_ALERT_DIALOG, delegate(AlertDialog p) {
			p.AddCallback(onClickCallback).SetDefaultText(SmartLocalization.LanguageManager.Instance.GetTextValue("Panel.Train.CastOffDescription"))
				.SetPositiveButtonText(SmartLocalization.LanguageManager.Instance.GetTextValue("Panel.Train.CastOff")).SetTitle(Utils.GetLocalized("UI.PleaseConfirm"))
				.Show(null, parent);
		});
	}

	public void ShowTreasureChestContentPanel(Type treasureChest, ProductCount price, Panel parent, Predicate<AlertDialog> callback) {
		ObjectPool.GetObjectAsync<GameObject>("Prefabs/UI/IAP/TreasureChestView", delegate (GameObject o) {
			var view = o.GetComponent<TreasureChestContentView>();
			CreatePanel<AlertDialog>(Prefabs.UI_ALERT_DIALOG, delegate (AlertDialog d) {
				d.AddCallback(callback).SetValue(price).
					SetContentView(view).SetTitle(Utils.GetLocalized("UI.PleaseConfirm")).Show(treasureChest, parent, false, true);
			});
		});
	}

	/// <summary>
	/// Uses MonoBehaviour.Invoke by name, so function must exactly match the name of a method on
	/// this class or nothing is called.
	/// </summary>
	public void ShowPanelWithDelay(string function, float delay) {
		Invoke(function, delay);
	}

	/// <summary>
	/// Parents the pooled disco layer to the main canvas without keeping world position and makes
	/// it the first sibling, so it draws behind the other canvas children.
	/// </summary>
	public void AddDiscoLayer() {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_DISCO_LAYER, delegate(GameObject o) {
			o.transform.SetParent(_canvas.transform, false);
			o.transform.SetAsFirstSibling();
		});
	}

	public void RemoveDiscoLayer() {
		// Removes the first DiscoLayer found under the main canvas.
		_canvas.transform.GetComponentInChildren<DiscoLayer>().Destroy();
	}

	public void ShowTimeLimitedOfferButton(bool pulseEnabled) {
		_hud.timeLimitedOfferButton.Show(GameController.timeLimitedOffersManager.currentEvent, pulseEnabled);
	}
	
	public void HideTimeLimitedOfferButton() {
		_hud.timeLimitedOfferButton.gameObject.SetActive(false);
	}
	
	public void ShowIAPSaleButton(bool pulseEnabled) {
	}
	
	public void HideIAPSaleButton() {
		_hud.iapSaleButton.gameObject.SetActive(false);
	}

	public void ShowConfirmUseLastDialog(Panel panel, List<Ingredient> ingredients, Predicate<LastIngredientsDialog> onClickCallback) {
		CreatePanel<LastIngredientsDialog>(Prefabs.UI_LAST_INGREDIENT_DIALOG, delegate(LastIngredientsDialog p) {
			p.SetCallback(onClickCallback).Show(ingredients, panel, false);
		});
	}

	public void ShowConfirmBuyProductDialog(Panel panel, IEnumerable<Ingredient> ingredients, ProductCount price, Predicate<AlertDialog> onClickCallback) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_INGREDIENTS_VIEW, delegate(GameObject o) {
			var view = o.GetOrAddComponent<IngredientsView>();
			// Labels each ingredient with the amount still missing from storage. Example: 5 needed
			// with 2 stored shows +3.
			view.formatter = i => {
				return string.Format("+{0}", i.count - i.product.GetStorageCount()); 
			};

			CreatePanel<AlertDialog>(Prefabs.UI_ALERT_DIALOG, delegate(AlertDialog d) {
				d.AddCallback(onClickCallback).SetValue(price).SetTitle(Utils.GetLocalized("UI.Warning")).
					SetContentView(view).Show(ingredients, panel, true);
			});
		});
	}
	
	/// <summary>
	/// The callback receives the typed text whether the dialog is confirmed or closed another way.
	/// The dismiss listener skips the call when the action button was clicked, because the confirm
	/// callback already made it.
	/// </summary>
	public void ShowGatePanel(Action<string> callback) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_GATE_VIEW, delegate(GameObject o) {
			var view = o.GetOrAddComponent<GateView>();
			CreatePanel<AlertDialog>(Prefabs.UI_ALERT_DIALOG, delegate(AlertDialog d) {
				d.AddCallback(delegate(AlertDialog dialog) {
					callback(view.inputText);
					return true;
				})
				.SetContentView(view).SetTitle(Utils.GetLocalized("UI.PleaseConfirm"))
				.AddDismissListener(p => {
					if (!((AlertDialog)p).actionClicked) {
						callback(view.inputText);
					}
				}).Show();
			});
		});
	}

	public void ShowRedeemCodePanel(Panel parent) {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_REDEEM_CODE_VIEW, delegate(GameObject o) {
			var view = o.GetOrAddComponent<RedeemCodeView>();
			// Redeemed items are handed straight to the store's CollectItem.
			view.redeemedItemCallback = GameController.store.CollectItem;
			CreatePanel<AlertDialog>(Prefabs.UI_ALERT_DIALOG, delegate(AlertDialog d) {
				d.SetContentView(view).SetTitle(Utils.GetLocalized("UI.RedeemCode")).Show(null, parent);
			});
		});
	}
	
	public void ShowRecoveryCodePanel() {
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_RECOVERY_CODE_VIEW, delegate(GameObject o) {
			var view = o.GetOrAddComponent<RecoveryCodeView>();
			CreatePanel<AlertDialog>(Prefabs.UI_ALERT_DIALOG, delegate(AlertDialog d) {
				d.SetContentView(view).SetTitle("Recover").Show();
			});
		});
	}

	public void ShowChangeFarmGatePanel() {
		CreatePanel<HomePanel>(Prefabs.UI_HOME_PANEL, delegate (HomePanel p) {
			p.Show(Prefabs.UI_DECORATIONS_STORAGE_PANEL);
			// After the home panel opens on decorations storage, the camera locks onto the farm
			// gate inside the screen area the panel leaves free.
			CameraController.instance.LockOnTarget(GameController.farmGate.gameObject, p.GetScreenFreeSpace());
		});
	}

	public void ShowLockedMapObjectPanel(MapObject mo) {
		ShowPanel<UpcomingFeaturePanel>(Prefabs.UI_UPCOMING_FEATURE_PANEL, mo, null, true, true);
	}
	
	public void ShowRepairBuildingPanel(Building repairableBuilding) {
		ShowPanel<UpcomingFeaturePanel>(Prefabs.UI_UPCOMING_FEATURE_PANEL, repairableBuilding, null, true, true);
	}
	
	public void ShowRoadsideShopPanel(RoadsideShop shop, Panel parent = null) {
		ShowPanel<RoadsideShopPanel>(Prefabs.UI_ROADSIDE_SHOP_PANEL, shop, parent, true, true);
	}

	public void ShowSaleCreatorPanel(Action<RoadShopItem> callback, Panel parent) {
		CreatePanel<SaleCreatorPanel>(Prefabs.UI_SALE_CREATOR_PANEL, delegate (SaleCreatorPanel p) {
			p.SetCallback(callback).Show(null, parent, false, true);
		});
	}

    public void ShowAdsPanel(AdsPoint adsPoint)
    {
        ShowPanel<AdsPanel>(Prefabs.UI_ADS_PANEL, adsPoint, null, true, true);
    }

	public void ShowFishingBookPanel() {
		ShowPanel<FishingBookPanel>(Prefabs.UI_FISHING_BOOK_PANEL, null, null, true, true);
	}

	public void ShowCancelSaleDialog(Panel parent, ProductCount cancelPrice, Predicate<AlertDialog> onClickCallback) {
		CreatePanel<AlertDialog>(Prefabs.UI_ALERT_DIALOG, delegate(AlertDialog p) {
			p.SetValue(cancelPrice).AddCallback(onClickCallback).SetDefaultText(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.CancelSalePrompt"))
				.SetTitle(SmartLocalization.LanguageManager.Instance.GetTextValue("UI.CancelSale")).Show(null, parent, false);
		});
	}

    /// <summary>
    /// Chooses the panel from the running event's type. For fishing and generic events a tab index
    /// of 0 or more is applied once the panel shows; the default -1 leaves the panel's own tab.
    /// </summary>
    public void ShowEventsPanel(GlobalEventController controller, int tab = -1) {
		var ev = controller.currentEvent;
		if (ev is GlobalBonus) {
			ShowPanel<GlobalBonusPanel>(Prefabs.UI_GLOBAL_BONUS_PANEL, controller, null, true, true);
		} else if (ev is FishingEvent) {
			CreatePanel<FishingEventPanel>("Prefabs/UI/Events/FishingEventPanel", delegate(FishingEventPanel p) {
				p.AddOnShowListener(delegate(Panel panel) {
                    if (tab >= 0)
                    {
                        p.ShowTab(tab);
                    }
				}).Show(controller);
			});
		} else {
			CreatePanel<EventsPanel>(Prefabs.UI_EVENTS_PANEL, delegate(EventsPanel p) {
                p.AddOnShowListener(delegate(Panel panel) {
                    if (tab >= 0)
                    {
                        p.ShowTab(tab);
                    }
				}).Show(controller);
			});
		}
	}

	public void ShowQuitGamePanel(Predicate<AlertDialog> onClickCallback) {
		CreatePanel<AlertDialog>(Prefabs.UI_ALERT_DIALOG, delegate(AlertDialog p) {
			p.AddCallback(onClickCallback).SetDefaultText(Utils.GetLocalized("UI.QuitConfirm"))
				.SetTitle(Utils.GetLocalized("UI.Quit")).Show();
		});
	}

	/// <summary>
	/// A null dismiss callback is replaced with an empty one so that AddDismissListener always
	/// receives a delegate.
	/// </summary>
	public void ShowAlert(string message, string buttonText = "OK", Action<Panel> dismissCallback = null) {
		if (dismissCallback == null) {
			dismissCallback = delegate (Panel p) {
				//Do nothing.
			};
		}
		CreatePanel<AlertDialog>(Prefabs.UI_ALERT_DIALOG, delegate(AlertDialog p) {
			p.SetDefaultText(message).SetPositiveButtonText(buttonText).AddDismissListener(dismissCallback).Show();
		});
	}

	/// <summary>
	/// An instruction popup already on screen is refreshed with the new quest and task instead of
	/// opening a second one. In that case onDismiss is not attached.
	/// </summary>
	public void ShowTutorialInstructionPanel(Quest quest, Task task, Action<Panel> onDismiss = null) {
		if (Panel.IsShowing<QuestInstructionPopup>()) {
			Panel.current.Refresh(new Pair<Quest, Task>(quest, task));
		} else {
			CreatePanel<QuestInstructionPopup>("Prefabs/UI/DailyQuests/InstructionPopup", delegate(QuestInstructionPopup popup) {
				if (onDismiss !=null) {
					popup.AddDismissListener(onDismiss);
				}
				popup.Show(new Pair<Quest, Task>(quest, task));
			});
		}
	}

	/// <summary>
	/// Uses the same prefab as the quest popup but requires an InstructionPopup component, which
	/// CreatePanel swaps in. The popup closes on an outside tap.
	/// </summary>
	public void ShowInstructionPanel(string category, string text, bool ignoreGlobalBehaviour = false, Action<Panel> onDismiss = null) {
		CreatePanel<InstructionPopup>("Prefabs/UI/DailyQuests/InstructionPopup", delegate(InstructionPopup popup) {
			if (onDismiss != null) {
				popup.AddDismissListener(onDismiss);
			}
			popup.ignoreGlobalBehaviour = ignoreGlobalBehaviour;
			popup.dismissOutside = true;
			popup.Show(new Pair<string, string>(category, text));
		});
	}

	/// <summary>
	/// Quests waiting on priority open the upcoming-pets panel. A quest whose first task is
	/// PET_CHOSEN opens pet selection unless it is already showing, which requires at least one
	/// task.
	/// </summary>
	public void ShowQuestPanel(Quest quest) {
		if (quest.waitingPriority) {
			ShowPanel<PetsUpcomingPanel>(Prefabs.UI_PETS_UPCOMING_FEATURE_PANEL, quest, null, true, true);
		} else if (quest.tasks[0].action == GameEvent.Type.PET_CHOSEN) {
			if (!Panel.IsShowing<PetSelectionPanel>()) {
				ShowPanel<PetSelectionPanel>(Prefabs.UI_PET_SELECTION_PANEL, quest, null, true, true);
			}
		} else {
			ShowPanel<QuestPanel>(Prefabs.UI_QUEST_PANEL, quest, null, true, true);
		}
	}

	public void ShowPromoGuyPanel(PromoGuyEvent promoEvent) {
		ShowPanel<PromoGuyPanel>(Prefabs.UI_PROMO_GUY_PANEL, promoEvent, null, true, true);
	}

	public static void ShowToastMessage(string text) {
		ShowToastMessage(text, Input.mousePosition);
	}

	/// <summary>
	/// Drops a toast whose text equals the previous one until the UI delay between toasts has
	/// passed. A different text always shows at once and restarts the timer.
	/// </summary>
	public static void ShowToastMessage(string text, Vector3 position) {
		if (_lastToastMessageText != text || DateTime.Now.Subtract(_lastToastMessageTime) > Values.UI_DELAY_BETWEEN_TOAST_MESSAGES) {
			_lastToastMessageTime = DateTime.Now;
			_lastToastMessageText = text;
			ToastMessage.Show(text, position);
		}
	}

    /// <summary>
    /// Bonus toasts use font size 12 and are shown on the camera-space canvas.
    /// </summary>
    public static void ShowBonusToast(string text, Vector3 position)
    {
        ToastMessage.ShowBonus(text, position, (t) =>
        {
            t.fontSize = 12;
            t.Show(position,true,canvas3D);
        });
    }

    public static void ShowProductToast(Type type, int count, Vector3 position) {
		// Formats the count as a loss, so 3 becomes -3.
		var amount = string.Format("-{0}", count);
		ToastMessage3D.Create(amount, type, delegate(ToastMessage3D t) {
			t.Show(position, false);
		});
	}

	/// <summary>
	/// Staggers one toast per product by 0.3 seconds: three products appear at 0, 0.3 and 0.6
	/// seconds. The coroutines run on the instance, so they stop if it is destroyed.
	/// </summary>
	public static void ShowProductToast(IEnumerable<ProductCount> products, Vector3 position) {
		float delay = 0; 
		foreach (var p in products) {
			instance.StartCoroutine(ShowProductToastDelayed(p, position, delay));
			delay += 0.3f;
		}
	}

	public void ShowOfflineAlert() {
		// The reason text and the version check are read before the async load and captured by the
		// callbacks.
		var message = BackendManager.instance.offlineReasonText;
		var needsUpdate = BackendManager.instance.offlineReason == GameEvent.Type.INCOMPATIBLE_VERSION_ERROR;
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.UI_UPDATE_INFO_VIEW, delegate(GameObject o) {
			var view = o.GetComponent<MessageView>();
			view.SetText(message);
			CreatePanel<AlertDialog>(Prefabs.UI_ALERT_DIALOG, delegate(AlertDialog d) {
				// For an incompatible version, the positive button opens the store link from the
				// RATE_GAME_IOS game parameter.
				if (needsUpdate) {
					d.AddCallback(
						delegate {
							Application.OpenURL(Params.GetGeneralGameParam<string>("RATE_GAME_IOS"));
							return true;
						}
					).SetPositiveButtonText(Utils.GetLocalized("UI.AppStore"));
				}
				d.SetContentView(view).SetTitle(Utils.GetLocalized("UI.YoureOffline")).Show();
			});
		});
	}

	public bool isIPhone5 () {
		return ((Screen.width >= 1136) && (Screen.height >= 640) && (Screen.dpi == 326));
	}

    public void ShowDeviceStorageFullAlert()
    {
        CreatePanel<AlertDialog>(Prefabs.UI_ALERT_DIALOG, (p) =>
        {
            // The save-error alert is flagged as a priority panel.
            p.SetDefaultText(Utils.GetLocalized("Panel.SaveError")).SetPositiveButtonText("OK").SetPriorityPanel(true).Show();
        });
    }

	public void ShowStorageFullAlert(ProductCount pc) {
		var storage = Storage.ForType(pc.type);
		// The localization key is built from the storage name, as UI. followed by the name
		// followed by IsFull.
		ShowToastMessage(Utils.GetLocalized("UI." + storage.name + "IsFull"));
	}

	private static IEnumerator ShowProductToastDelayed(ProductCount pc, Vector3 position, float delay) {
		yield return new WaitForSeconds(delay);
		ShowProductToast(pc.type, pc.count, position);
	}

	public void SetVIPSprites( bool visible)
	{
		hud.VIPHUD.SetActive(visible);
	}
	public void HandleVipUI()
	{
	}
	public void SetHUDVisibility( bool visible)
	{
		// The null check lets intro events arrive before the HUD reference exists.
		if ( hud != null)
		{
			hud.gameObject.SetActive(visible);
		}
	}

    /// <summary>
    /// Custom yield instruction used by ShowAndWaitForPanelClose. It keeps waiting while no panel
    /// has been handed over yet and, after that, while the panel's GameObject is still active.
    /// </summary>
    public class WaitForPanelClose : CustomYieldInstruction {
		private Panel _panel;

		public void Callback(Panel panel) {
			_panel = panel;
		}

		public override bool keepWaiting {
			get {
				return _panel == null || _panel.gameObject.activeSelf;
			}
		}
	}

	public static HUD hud {
		get { return instance._hud; }
	}

	/// <summary>
	/// Backed by a static field set in Initialize, so it stays null until initialization reaches
	/// that step.
	/// </summary>
	public static HUDItemAnimator hudItemAnimator {
		get { return _hudItemAnimator; }
	}

	public static Transform tractorPanel {
		get { return instance._tractorPanel; }
	}	
	
	public static Transform boatPanel {
		get { return instance._boatPanel; }
	}

	/// <summary>
	/// Same integer division as GetScreenCenter, returned as a Vector2.
	/// </summary>
	public static Vector2 screenCenter {
		get { return new Vector2(Screen.width / 2, Screen.height / 2); }
	}
}
