/*
 * Abstract base for map buildings that tracks a level, a three-value construction state and a
 * visual model held as a child object. Construction runs through the
 * BuildingConstructionController fetched in Awake. StartConstruction sets BUILDING, and the
 * controller later calls back OnConstructionFinished. When a gift box is used, the building only
 * becomes USABLE after OnGiftBoxOpen. Models are swapped through ApplyModel, which takes them from
 * the object pool synchronously while loading and asynchronously otherwise; OnModelChanged then
 * refreshes the animator, shadow, bounds and meshes. WriteState saves level, state and the
 * controller's data, and ReadState reads them back in the same order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class Building : MapObject
{
	/// <summary>
	/// RAW is set on reset and is the state from which a drop starts construction. BUILDING covers
	/// both construction in progress and waiting for the gift box to be opened. USABLE means ready,
	/// and it is what constructionReady reports.
	/// </summary>
	protected enum State
	{
		RAW,
		BUILDING,
		USABLE
	}

	/// <summary>
	/// Starts at _initialLevel in Awake and OnResetState. A value of 0 makes IsRepaired false, so
	/// the click handler offers the repair panel instead of the info panel.
	/// </summary>
	private int _currentLevel;
	[SerializeField]
	private int _initialLevel = 1;
	protected GameObject _model;
	protected BuildingConstructionController _constructionController;

	protected Building.State _state;

	/// <summary>
	/// Invoked from OnNewModelApplied, after a level model has been applied through UpgradeTo or
	/// after a preloaded model was replaced.
	/// </summary>
	public System.Action onUpgradeCompleted;

	[HideInInspector]
	public BuildingGiftBox _buildingGiftBox;

	/// <summary>
	/// Replaced with a fresh instance in OnResetState, so bonuses never carry over a reset.
	/// </summary>
	protected BonusesManager _bonusesManager = new BonusesManager();

	private int _levelBonus;

	public abstract Type GetPanelType();

	/// <summary>
	/// Looks up the localization key "Building." plus the type name, so a type named Foo uses
	/// "Building.Foo". When the key is missing, the bare type name is returned.
	/// </summary>
	public static string TypeToName(Type type)
	{
		string text = string.Format("Building.{0}", type.Name);
		if (LanguageManager.Instance.HasKey(text))
		{
			return LanguageManager.Instance.GetTextValue(text);
		}
		return type.Name;
	}

	public override bool interactable
	{
		get
		{
			return base.interactable;
		}
		set
		{
			// The gift box follows the building's interactable flag, so a disabled building cannot
			// be opened through its box.
			base.interactable = value;
			if (_buildingGiftBox != null)
			{
				_buildingGiftBox.interactable = value;
			}
		}
	}

	public virtual void OnUpgrade()
	{
	}

	public virtual List<BuildingCollectible> GetCollectibleCards()
	{
		return null;
	}

	protected virtual bool ShouldAddBuildingGiftBox()
	{
		return true;
	}

	protected virtual void OnRepairStarted()
	{
	}

	protected virtual void OnRepairFinished()
	{
	}

	public bool isInitial { get; set; }

	protected override int GetInitStepsCount()
	{
		return 1;
	}

	protected override void Awake()
	{
		// The controller is assigned before base.Awake, and the level is reset to the inspector
		// value on every Awake.
		_constructionController = GetComponent<BuildingConstructionController>();
		_currentLevel = _initialLevel;

		base.Awake();
	}

	protected virtual void OnEnable()
	{
		// While enabled, the upgrade notification is re-evaluated whenever a collectible is
		// unlocked or any building levels up. OnDisable unregisters the same two events.
		Events.Register(RefreshNotification, GameEvent.Type.COLLECTIBLE_ITEM_UNLOCKED, GameEvent.Type.BUILDING_LEVEL_UP);
	}

	protected virtual void OnDisable()
	{
		Events.Unregister(RefreshNotification, GameEvent.Type.COLLECTIBLE_ITEM_UNLOCKED, GameEvent.Type.BUILDING_LEVEL_UP);
	}

	protected override IEnumerator Initialize()
	{
		// CheckForPreloadedModel returns null unless it starts a model load. Yielding null in a
		// Unity coroutine just waits one frame before base initialization.
		yield return CheckForPreloadedModel();
		yield return base.Initialize();
	}

	protected override void InitRemoteProperties()
	{
		base.InitRemoteProperties();

		// Read from the "Buildings" parameters under this type's name; exposed through levelBonus.
		_levelBonus = GetParameter<int>(GetType(), Params.LEVEL_BONUS);
	}

	protected override void OnGameInitialized()
	{
		// New-game path: the building is usable immediately. OnBeforeMapPlace adds it to
		// GameController.buildings. isInitial makes IsDisposable false and WasPlacedBeforeUnlock
		// false.
		_state = State.USABLE;

		OnBuildingReadyToUse();

		OnBeforeMapPlace();

		isInitial = true;
	}

	protected override void OnGameLoaded()
	{
		base.OnGameLoaded();
		FixMissingCards();
	}

	/// <summary>
	/// A non-null card list must hold at least one card, because cards[0] is read unconditionally.
	/// The first card is added with the default count only when the building is unlocked and that
	/// card is not yet revealed. Every later card is passed to AddProduct with a count of 0.
	/// </summary>
	private void FixMissingCards()
	{
		var cards = GetCollectibleCards();
		if (cards != null)
		{
			var storage = Storage.collectibles;
			var first = cards[0];
			if (IsUnlocked() && !first.IsRevealed())
			{
				storage.AddProduct(first.GetType());
			}
			for (var i = 1; i < cards.Count; i++)
			{
				storage.AddProduct(cards[i].GetType(), 0);
			}
		}
	}

	protected override void OnGamePostLoad()
	{
		base.OnGamePostLoad();
		RefreshNotification();
	}

	protected virtual void RefreshNotification(GameEvent e = null)
	{
		// Notifications are only shown for the local player. They are shown when the next level's
		// card is unlocked and removed otherwise.
		if (GameController.playerManager.IsCurrentPlayerMe())
		{
			if (IsReadyForUpgrade())
			{
				ShowNotification();
			}
			else
			{
				RemoveNotification();
			}
		}
	}

	/// <summary>
	/// There are three outcomes. In a timed build from BUILDING with gift boxes allowed, the box is
	/// added and shown, the level is forced to 1 and the state stays BUILDING until OnGiftBoxOpen.
	/// In any other timed case the building becomes usable at once. With zero construction time it
	/// becomes usable and sparkles, except for Field.
	/// </summary>
	public virtual void OnConstructionFinished()
	{
		if (GetConstructionTime() > 0)
		{
			if (ShouldAddBuildingGiftBox() && _state == State.BUILDING)
			{
				AddGiftboxIfNeeded();

				// AddGiftboxIfNeeded loads the box asynchronously, so the condition lambda holds
				// back Show until _buildingGiftBox has been set.
				RunWhen(() =>
				{
					_buildingGiftBox.Show();
				}, () => _buildingGiftBox != null, 0);

				_currentLevel = 1;
			}
			else
			{
				_state = State.USABLE;
				OnBuildingReadyToUse();
			}
		}
		else
		{
			_state = State.USABLE;
			OnBuildingReadyToUse();
			if (!(this is Field))
			{
				ShowSparkles();
			}
		}
	}

	public override bool WasPlacedBeforeUnlock()
	{
		// True only for a building that is not from the initial setup, is already on the map and
		// is still locked.
		return !isInitial && isPlacedOnMap && !IsUnlocked();
	}

	protected virtual void OnBuildingReadyToUse()
	{
		// Callers set USABLE before calling this, so here IsRepaired effectively depends on the
		// level being above 0.
		if (IsRepaired())
		{
			OnRepairFinished();
		}

		// Before the game is loaded the refresh is skipped; OnGamePostLoad refreshes once loading
		// ends.
		if (isGameLoaded)
		{
			RefreshNotification();
		}
	}

	/// <summary>
	/// Only the first child tagged "Building" is handled. If its name ends with the current level's
	/// digits, it is adopted as the model and registered in the pool under the level model name.
	/// Otherwise it is destroyed and the correct model is loaded, and the returned coroutine lets
	/// Initialize wait for it. With no such child, or with an existing model, the result is null.
	/// </summary>
	Coroutine CheckForPreloadedModel()
	{
		if (_model == null)
		{
			foreach (Transform child in transform)
			{
				if (child.CompareTag("Building"))
				{
					_state = State.USABLE;
					OnBuildingReadyToUse();

					var modelName = Prefabs.GetBuildingLevel(this, _currentLevel);
					if (child.gameObject.name.EndsWith(_currentLevel.ToString()))
					{
						_model = child.gameObject;
						_model.name = modelName;
						ObjectPool.Register(modelName, _model);
						OnModelChanged(_model);
					}
					else
					{
						Destroy(child.gameObject);
						return ApplyModel(modelName, OnNewModelApplied);
					}
					break;
				}
			}
		}
		return null;
	}

	protected override Transform GetBoundsRoot()
	{
		return _model != null ? _model.transform : base.GetBoundsRoot();
	}

	public virtual Vector3 GetWorldPosition()
	{
		return transform.position;
	}

	public int GetMaxRushPrice()
	{
		return 5;
	}

	/// <summary>
	/// A null name disposes the current model and leaves none. A model that already has the
	/// requested name is kept and only the callback runs. While loading, the pooled object is
	/// fetched synchronously and null is returned. Otherwise the returned coroutine finishes the
	/// swap and callback after an async pool load.
	/// </summary>
	public Coroutine ApplyModel(string modelName, Action callback = null)
	{
		if (modelName == null)
		{
			ObjectPool.Dispose(_model);
			_model = null;
			OnModelRemoved();
		}
		else
		{
			if (_model == null || !_model.name.Equals(modelName))
			{
				if (isLoadingState)
				{
					ApplyModel(modelName, ObjectPool.GetObject<GameObject>(modelName), callback);
					return null;
				}
				return ObjectPool.GetObjectAsync<GameObject>(modelName, m => ApplyModel(modelName, m, callback));
			}

			if (callback != null && _model != null && _model.name.Equals(modelName))
			{
				callback();
			}
		}
		return null;
	}

	void ApplyModel(string modelName, GameObject model, Action callback = null)
	{
		// The previous model is returned to the pool before the new one takes its place.
		if (_model != null)
		{
			ObjectPool.Dispose(_model);
		}
		_model = model;
		_model.name = modelName;
		// worldPositionStays is false, so the pooled model keeps its local transform relative to
		// the building.
		_model.transform.SetParent(transform, false);

		OnModelChanged(_model);

		if (callback != null)
		{
			callback();
		}
	}

	protected virtual void OnModelChanged(GameObject model)
	{
		// Each model carries its own animator, shadow and meshes, so these are re-bound on every
		// swap; _animator and _materialModifier belong to the base class.
		_animator = model.GetComponentInChildren<Animator>();
		if (_animator != null)
		{
			OnAnimatorCreated(_animator);
		}

		OnCreateShadow();

		InvalidateBounds();

		_materialModifier.RefreshMeshes();
	}

	protected virtual void OnModelRemoved()
	{
	}

	protected virtual void OnCreateShadow()
	{
		ApplyStaticShadow(_model.transform.Find("Shadow"), null, true);
	}

	public override bool OnClick(PointerEventData eventData)
	{
		// Below farm level 1, clicks only go to an AbandonedBuilding child and are always
		// consumed.
		if (GameController.farmLevel < 1)
		{
			var abandonedBuilding = GetComponentInChildren<AbandonedBuilding>();
			if (abandonedBuilding != null)
			{
				abandonedBuilding.OnClick(eventData);
			}
			return true;
		}
		if (base.OnClick(eventData))
		{
			return true;
		}
		// Usable and repaired opens the info panel, and usable at level 0 opens the repair panel.
		// A BUILDING state with progress below 1 opens the construction panel. When construction
		// is done but the state is not usable, the click goes to the gift box.
		if (_state == State.USABLE)
		{
			if (IsRepaired())
			{
				UIController.instance.ShowBuildingInfoPanel(this, OnPanelShown);
				OnFocusGained();
			}
			else
			{
				UIController.instance.ShowRepairBuildingPanel(this);
			}
		}
		else if (_state == State.BUILDING && _constructionController.GetProgress() < 1)
		{
			if (!constructionController.stagedConstruction)
			{
				SoundManager.instance.Play("constructionStarted", gameObject);
			}
			UIController.instance.ShowPanel<BuildingConstructionPanel>(Prefabs.UI_BUILDING_CONSTRUCTION_PANEL, this);
			OnFocusGained();
		}
		else if (!constructionReady && _buildingGiftBox != null)
		{
			_buildingGiftBox.OnClick(eventData);
		}
		return true;
	}

	protected virtual void ShowDefaultUnlockMessage()
	{
		UIController.ShowToastMessage(Utils.GetLocalized("UI.BuildingUnlocksAtLevel", buildingName, GetFarmMinLevel()));
	}

	protected virtual void OnPanelShown(Panel p)
	{
	}

	public bool IsRepaired()
	{
		return _currentLevel > 0 && constructionReady;
	}

	/// <summary>
	/// Level 1 is set before construction starts, so the controller applies the level 1 model. An
	/// instant repair also forces USABLE once the controller call returns.
	/// </summary>
	public void Repair(bool instantly = false)
	{
		_currentLevel = 1;

		OnRepairStarted();

		StartConstruction(instantly);

		if (instantly)
		{
			_state = State.USABLE;
		}
	}

	public void StartConstruction(bool constructInstantly)
	{
		_state = State.BUILDING;
		
		// A delayed construction adds the gift box up front, so the box exists by the time
		// OnConstructionFinished shows it.
		if (!constructInstantly)
		{
			// If construction is instant then the GiftBox will be opened the same way and two animations would start simultaneously
			AddGiftboxIfNeeded();
		}

		_constructionController.Construct(constructInstantly);

		Events.Trigger(GameEvent.Type.BUILDING_CONSTRUCTION_STARTED, this);
	}

	protected void AddGiftboxIfNeeded()
	{
		// Nothing is added when subclasses disable gift boxes or one already exists. The reference
		// is only set in the async pool callback, so _buildingGiftBox can still be null right
		// after this call.
		if (ShouldAddBuildingGiftBox() && _buildingGiftBox == null)
		{
			ObjectPool.GetObjectAsync<GameObject>(Prefabs.BUILDING_GIFT_BOX, obj =>
			{
				_buildingGiftBox = obj.GetComponent<BuildingGiftBox>();
				_buildingGiftBox.Attach(this);
			}, obj => _buildingGiftBox == null);
		}
	}

	public virtual void OnGiftBoxOpen()
	{
		// This ends a timed construction: the building becomes usable, experience is granted, and
		// both the gift-box and finished events fire.
		_state = State.USABLE;
		
		OnBuildingReadyToUse();

		ClaimExpForConstruction();

		Events.Trigger(GameEvent.Type.BUILDING_GIFTBOX_OPEN, this);
		Events.Trigger(GameEvent.Type.BUILDING_FINISHED, this);

		ShowSparkles();
	}

	public virtual void ClaimExpForConstruction()
	{
		// The EXPERIENCE parameter is multiplied by the level only above level 1. With 20 exp,
		// level 3 gives 60 and level 1 gives 20. Zero or negative values grant nothing.
		var exp = GetParameter<int>(GetType(), Params.EXPERIENCE);
		if (exp > 0)
		{
			if (_currentLevel > 1)
			{
				exp *= currentLevel;
			}
			var expProduct = ProductCount.Exp(exp);
			MyGameAnalytics.LogResourceGet(expProduct, MyGameAnalytics.RESOURCE_FLOW_WAY.ProductionOrConstruction, GetType().ToString());
			expProduct.CollectAndAnimate(transform.position, true);
		}
	}

	protected void ShowFireworks()
	{
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.FIREWORKS, f =>
		{
			f.transform.position = transform.position + Vector3.up * GetBounds().size.y;
			SoundManager.instance.Play("fireworks");
			ObjectPool.Dispose(f, 4);
		});
	}

	protected void Bounce()
	{
		PlayDefaultFocusAnimation();
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.DROP_DUST, o =>
		{
			var dust = o.GetComponent<ParticleSystem>();
			dust.transform.position = transform.position;
			dust.Play();
			ObjectPool.Dispose(o, 3);
		});
	}

	public virtual Coroutine Upgrade()
	{
		return UpgradeTo(_currentLevel + 1);
	}

	public virtual Coroutine UpgradeTo(int level)
	{
		Coroutine result = null;
		// Levels outside 0..GetMaxLevel are ignored and return null with the level unchanged. The
		// level is stored before ApplyModel so the level model name is built from the new value.
		if (level >= 0 && level <= GetMaxLevel())
		{
			_currentLevel = level;
			
			result = ApplyModel(Prefabs.GetBuildingLevel(this, _currentLevel), OnNewModelApplied);

			if (_currentLevel > 0)
			{
				// Effects only happen after the game has loaded and at level 1 or above. Levels
				// above 1 also add fireworks, experience and, except for Home, the level-up event.
				if (LazyMonoBehaviour.isGameLoaded)
				{
					if (_currentLevel > 1)
					{
						ShowFireworks();
						ClaimExpForConstruction();
						if (!(this is Home))
						{
							Events.Trigger(GameEvent.Type.BUILDING_LEVEL_UP, this);
						}
					}
					ShowSparkles();
					OnUpgrade();
				}
			}
		}
		return result;
	}

	protected void OnNewModelApplied()
	{
		// The bounce is skipped in intro mode. The navigation graph is updated from the new
		// model's bounds, which GetBoundsRoot takes from _model.
		if (!(bool)GameController.introMode)
		{
			Bounce();
		}

		UpdateNavigationGraph(GetBounds());

		if (onUpgradeCompleted != null)
		{
			onUpgradeCompleted();
		}
	}

	public virtual List<Ingredient> GetUpgradeIngredients()
	{
		var ingredients = new List<Ingredient>();
		ingredients.Add(new Ingredient(GetUpgradePrice()));
		return ingredients;
	}

	protected virtual void AddLevelBonuses(int level)
	{
		_bonusesManager.RemoveAll();
		foreach (var bonus in GetBonusesOnLevel(level))
		{
			_bonusesManager.Add(GetType(), bonus);
		}
	}

	public virtual List<Bonus> GetBonusesOnLevel(int level)
	{
		return new List<Bonus>();
	}

	public virtual string GetPanelPrefab()
	{
		return Prefabs.UI_BUILDING_INFO_PANEL;
	}

	public virtual int GetConstructionTime()
	{
		return GetParameter<int>(GetType(), Params.CONSTRUCTION_TIME);
	}

	public virtual int GetMaxLevel()
	{
		return GetParameter<int>(GetType(), Params.MAX_LEVEL);
	}

	public virtual int GetMaxModelLevel()
	{
		return GetMaxLevel();
	}

	public override int GetFarmMinLevel()
	{
		return GetParameter<int>(GetType(), Params.MIN_FARM_LEVEL);
	}

	public virtual bool IsFurtherUpgradePossible()
	{
		return GetMaxLevel() > currentLevel;
	}

	public bool IsReadyForUpgrade()
	{
		return IsReadyForUpgrade(_currentLevel + 1);
	}

	public virtual bool IsReadyForUpgrade(int toLevel)
	{
		// The card for level N sits at index N-1, so upgrading to 3 checks cards[2].
		// IsFurtherUpgradePossible compares the maximum against the current level, not toLevel.
		return toLevel > _currentLevel && IsFurtherUpgradePossible() && GetCollectibleCards() != null && GetCollectibleCards()[toLevel-1].IsUnlocked();
	}

	public ProductCount GetUpgradePrice()
	{
		return GetUpgradePrice(_currentLevel + 1);
	}

	public ProductCount GetUpgradePrice(int forLevel)
	{
		// The price comes from a general parameter keyed per level; for level 4 the key is
		// "BUILDING_UPGRADE_PRICE_LEVEL_4", paid in Coins.
		return new ProductCount(typeof(Coins), Params.GetGeneralGameParam<int>("BUILDING_UPGRADE_PRICE_LEVEL_" + forLevel));
	}

	public ProductCount GetRepairPrice()
	{
		// Keyed by GetType().ToString(), which includes any namespace, whereas GetParameter uses
		// Type.Name.
		var price = GameController.parameters.GetParam<int>("Buildings", GetType().ToString(), Params.PRICE);
		return new ProductCount(new Coins(), price);
	}

	public override bool IsMovable()
	{
		// Buildings cannot be moved while in the BUILDING state.
		return _state == State.RAW || _state == State.USABLE;
	}

	public virtual bool HasMultipleModels()
	{
		return true;
	}

	protected override void OnDropSuccessful()
	{
		base.OnDropSuccessful();
		// Dropping a RAW building starts a timed, non-instant construction.
		if (_state == State.RAW)
		{
			StartConstruction(false);
		}
		SoundManager.instance.Play("dragEnd");
	}

	public override void OnBeforeMapPlace()
	{
		base.OnBeforeMapPlace();
		GameController.buildings.Add(this);
	}

	public override void Dispose()
	{
		// The building leaves the registry and is reset before base disposal.
		GameController.buildings.Remove(this);
		OnResetState();
		base.Dispose();
	}

	public override bool IsDisposable()
	{
		return !isInitial;
	}

	void RemoveGiftbox()
	{
		if (_buildingGiftBox != null)
		{
			_buildingGiftBox.Dispose();
		}
		_buildingGiftBox = null;
	}

	public override void OnFocusGained()
	{
		base.OnFocusGained();
		PlayFocusSound();
	}

	protected virtual void PlayFocusSound()
	{
		PlaySound("Focus");
	}

	protected void PlaySound(string suffix)
	{
		if (GameController.introMode)
		{
			return;
		}
		// Looks for the lowercase type name plus the suffix, such as "foo" plus "Focus" giving
		// "fooFocus", then falls back to "building" plus the suffix. Nothing plays if neither
		// exists or in intro mode.
		var soundName = GetType().Name.ToLower() + suffix;
		var soundManager = SoundManager.instance;
		if (!soundManager.ContainsKey(soundName))
		{
			soundName = "building" + suffix;
		}
		if (soundManager.ContainsKey(soundName))
		{
			var source = GetAudioSource();
			if (source == null)
			{
				soundManager.Play(soundName);
			}
			else
			{
				soundManager.Play(soundName, source);
			}
		}
	}

	protected virtual GameObject GetAudioSource()
	{
		return null;
	}

	public virtual int GetConstructionStagesCount()
	{
		return 0;
	}

	public virtual string GetFamily()
	{
		return GetType().Name;
	}

	public T GetBuildingComponent<T>()
	{
		return _model != null ? _model.GetComponentInChildren<T>() : default(T);
	}

	public override void WriteState(ES2Writer writer)
	{
		base.WriteState(writer);
		// The order is base data, level, state as int, then controller data, and ReadState reads
		// in exactly this order.
		writer.Write(_currentLevel);
		writer.Write((int)_state);
		_constructionController.WriteState(writer);
	}

	protected override void OnResetState()
	{
		base.OnResetState();
		// After this the building has no gift box, no model, its initial level, RAW state, an
		// empty bonuses manager and a cleared controller.
		RemoveGiftbox();
		_constructionController.OnReset();
		ApplyModel(null);
		_currentLevel = _initialLevel;
		_state = State.RAW;
		_bonusesManager = new BonusesManager();
	}

	public override void ReadState(StateReader reader)
	{
		base.ReadState(reader);
		_currentLevel = reader.Read<int>();
		_state = (State)reader.Read<int>();
		// The controller's ReadState calls Build, so an unfinished construction resumes during
		// loading, and a finished one re-applies the level model when HasMultipleModels is true.
		_constructionController.ReadState(reader);
		OnBeforeMapPlace();
		if (_currentLevel > 1)
		{
			OnUpgrade();
		}
	}

	public static T GetParameter<T>(Type type, string param)
	{
		// All building parameters live in the "Buildings" table, keyed by the short type name.
		return GameController.parameters.GetParam<T>("Buildings", type.Name, param);
	}

	public BonusesManager bonuses
	{
		get
		{
			return _bonusesManager;
		}
	}

	public int currentLevel
	{
		get
		{
			return _currentLevel;
		}
		set
		{
			_currentLevel = value;
		}
	}

	public string buildingName
	{
		get
		{
			return TypeToName(GetType());
		}
	}

	public bool constructionReady
	{
		get
		{
			return _state == State.USABLE;
		}
	}

	public Animator animator
	{
		get
		{
			return _animator;
		}
	}

	public int levelBonus
	{
		get
		{
			return _levelBonus;
		}
	}

	public BuildingConstructionController constructionController
	{
		get
		{
			return _constructionController;
		}
	}

	public GameObject model
	{
		get
		{
			return _model;
		}
	}
}
