/*
 * Tracks the player's experience within the current farm level and turns it into level-ups,
 * threshold gifts and unlocks. GainExperience only adds to the stored count and may queue a
 * pending threshold gift. The level-up itself happens when the progress bar reports, through
 * OnProgressBarValueChanged, that its value reached the level's requirement. OnLevelUp then raises
 * GameController.farmLevel, carries surplus experience into the new level, grants what the
 * LevelRewards sheet lists for it, and redraws the bar and threshold markers. Only the
 * current-level experience is saved; the requirement and the sum of earlier levels are rebuilt
 * from farmLevel after loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/**
 * Manages farm/player level
 */
public class FarmLevelController : ClickableComponent, SerializableObject {

	/// <summary>
	/// Delay, in seconds, passed to Invoke before the total experience is sent to the global
	/// leaderboard.
	/// </summary>
	private const int LEADERBOARD_UPDATE_DELAY = 5;
	/// <summary>
	/// Totals at or above this value are not sent to the leaderboard; UpdateGlobalLeaderboard only
	/// logs a warning for them.
	/// </summary>
	public const int EXP_SCORE_LIMIT = 30000000;

	private static BezierInterpolator _farmLevelInterpolator = GetFarmLevelInterpolator();
	/// <summary>
	/// GetFarmExperienceForLevel multiplies the interpolator's result by this value before
	/// rounding.
	/// </summary>
	private readonly static int MAX_EXP_PER_LEVEL = 1000000;

	// Estado
	private int _currentLevelExperience;
	/// <summary>
	/// Experience needed to complete the current level; recomputed from farmLevel on wake, on state
	/// load and after each level-up.
	/// </summary>
	private int _farmExperienceToNextLevel;
	/// <summary>
	/// Sum of the requirements of levels 0 to farmLevel - 1; added to _currentLevelExperience it
	/// gives totalExperience.
	/// </summary>
	private int _totalExperienceToCurrentLevel;

	// Barra de progreso
	private ProgressBar _progressBar;
	private ProgressBarIndicator _indicator;
	/// <summary>
	/// Pending threshold gift, or null when none; only one is held, so a later crossing replaces an
	/// uncollected one.
	/// </summary>
	private Treshold _tresholdToCollect;
	/// <summary>
	/// Number of markers on the bar, farmLevel / 10, so level 25 gives 2 and levels below 10 give
	/// none.
	/// </summary>
	private int _tresholdCount;
    private RectTransform _tresholdsPanel;
    private Text _farmLevelText;
	private Transform _collectPoint;

	/// <summary>
	/// A gift paired with the point on the current level's bar at which its panel is shown.
	/// </summary>
	private class Treshold {
		public ProductCount gift;
		public int requiredExp;
		public Treshold(ProductCount gift, int exp) {
			this.gift = gift.WithSpecialAnimation();
			this.requiredExp = exp;
		}
	}

	#region Inicializacion
	protected override int GetInitStepsCount() {
		return 1;
	}

	protected override void Awake() {
		_tresholdsPanel = transform.Find("ProgressBar/TresholdsPanel") as RectTransform;
		_farmLevelText = transform.Find("FarmLevel/LevelText").GetComponent<Text>();
		// Read before the bar's maxValue is set, since that maximum is this requirement.
		_farmExperienceToNextLevel = GetFarmExperienceToNextLevel();

        _progressBar = transform.Find("ProgressBar").GetComponent<ProgressBar>();
		_progressBar.onProgressListener = OnProgressBarValueChanged;
		_progressBar.maxValue = _farmExperienceToNextLevel;
		_progressBar.SetFormatter(new ProgressBar.SlashFormatter(_progressBar));

		_indicator = GetComponent<ProgressBarIndicator>();
		_collectPoint = transform.Find("CollectPoint");
		base.Awake();
    }

	protected override void OnStateLoaded() {
		base.OnStateLoaded();
		// Only _currentLevelExperience is persisted, so both derived counters are rebuilt here
		// from the loaded level.
		_farmExperienceToNextLevel = GetFarmExperienceToNextLevel();
		_totalExperienceToCurrentLevel = CalculateTotalExperienceForLevel(farmLevel);
	}

	protected override void OnLocalFarmLoaded(SaveData data) {
		base.OnLocalFarmLoaded(data);
		// Saves from older state versions get collectible cards for items already reachable;
		// AddCollectibleCard skips cards that are already unlocked or revealed.
		if (GameController.serializer.stateVersion < 1149) {
			// Game version 1149 adds new collectibles, we need to unlock what is not unlocked yet
			foreach(Type t in Shop.buildings) {
				ShopItem p = Shop.GetProduct(t);
				if (p.ItemLevelReached()) {
					AddCollectibleCard(t);
				}
			}
		}

		if (GameController.serializer.stateVersion < 1252) {
			FishingRegistry.instance.GetFishingRodsList().ForEach(delegate (FishingRod rod) {
				if (rod.GetMinLevel() <= farmLevel) {
					AddCollectibleCard(rod.GetType());
				}
			});
		}
	}

	protected override void OnGamePostLoad() {
		if (GameController.playerManager.IsCurrentPlayerMe()) {
			RefreshFarmExperienceStatus();
			RefreshFarmLevelTresholds();
		}
    }

	// Llamada por el tutorial
	public void OnDemoStarted(int level) {
		// Fakes progress for the tutorial: with a requirement of 10000, the bar starts at 3200,
		// that is 32 percent.
		_farmExperienceToNextLevel = GetFarmExperienceForLevel(level + 1);
		_currentLevelExperience = (int) (_farmExperienceToNextLevel * 0.32f);
	}
	#endregion

	#region Ganancia de experiencia
	public void GainExperience(int experiencePoints) {

		if (GameController.introMode) {
			return;
		}

		// Me fijo si paso de vuelta un treshold así mando mensaje para mostrar panel
		if (_tresholdCount > 0) {
			// Splits the level into _tresholdCount + 1 equal parts. With 10000 required and one
			// threshold, each part is 5000; going from 4000 to 5500 moves the index from 0 to 1,
			// so a gift at 5000 is queued. Min keeps the index at the last marker, so reaching the
			// level's end queues nothing extra.
			int thresholdExp = Mathf.RoundToInt(_farmExperienceToNextLevel / (_tresholdCount + 1));
			int initialThresh = _currentLevelExperience / thresholdExp;
			int thresh = Mathf.Min(_tresholdCount, (_currentLevelExperience + experiencePoints) / thresholdExp);

			if (thresh > initialThresh) {
                _tresholdToCollect = new Treshold(GenerateTresholdReward(), thresholdExp * thresh);
			}
		}

		// Aplico la experiencia
		_currentLevelExperience += experiencePoints;

		// Mando a actualizar el puntaje en el leaderboard sin afectar coso
		// Solo es necesario en el caso de jugador principal
		if (GameController.playerManager.IsCurrentPlayerMe()) {
			// No hacer la llamada cada vez que se aniade XP, solo cada 5s
			Invoke(UpdateGlobalLeaderboard, LEADERBOARD_UPDATE_DELAY);
		}
	}

	private void UpdateGlobalLeaderboard() {
		if (Utils.DEBUG_MODE) {
			Debug.LogFormat("Updating leaderboard experience to {0}", totalExperience);
		}

		int totalExp = totalExperience;
		// The same total is sent only while below EXP_SCORE_LIMIT.
		if (totalExp < EXP_SCORE_LIMIT) {
			GameController.playerManager.UpdateGlobalScore(totalExperience);
		} else {
			Debug.LogWarningFormat("Experience score {0} is over limit", totalExp);
		}
	}

	private ProductCount GenerateTresholdReward() {
		// Draws from barn products available at the current level, with the level capped at 30,
		// weighting each by its draw chance; the sum of weights is passed as the total.
		List<Product> productsList = Product.GetProductsForLevel(typeof(BarnProduct), Mathf.Min(30, GameController.farmLevel)).ToList();
		float minModifier = productsList.Sum(p => p.GetDrawChance());

		// Elijo al azar el producto segun su probabilidad
		Product product = Utils.RandomWithWeight(productsList, minModifier, p => p.GetDrawChance());

		// Cantidad de producto que se gana
		return new ProductCount(product, 1);
	}
	#endregion

	#region Experiencia y nivel de jugador
	private void OnProgressBarValueChanged(float progress) {
		// The bar reports a fraction of its maximum, so 0.5 of 10000 is 5000 experience.
		int exp = (int) (_farmExperienceToNextLevel * progress);

        // Pregunto si hay que mostrar el panel de recompensa
        if (_tresholdToCollect != null && exp >= _tresholdToCollect.requiredExp) {
			UIController.instance.ShowFarmLevelTresholdPanel(_tresholdToCollect.gift);
			_tresholdToCollect = null;
		}
		
		// The level-up is driven by the bar's displayed value, not by GainExperience.
		if (exp >= _farmExperienceToNextLevel) {
            OnLevelUp();
		}
	}

	private void OnLevelUp() {
		// Doy recompensas por los items que se desbloquean
		GameController.farmLevel++;

		// Actualizo contadores
		_totalExperienceToCurrentLevel += _farmExperienceToNextLevel;
		// Surplus carries over: 10500 experience against 10000 required leaves 500 in the new
		// level.
		_currentLevelExperience -= _farmExperienceToNextLevel;
		// Must follow farmLevel++ so the requirement is that of the new level.
		_farmExperienceToNextLevel = GetFarmExperienceToNextLevel();

		// Agrego nuevos objetos y doy recompensas
		IterateNewInstances(farmLevel, OnNewObjectUnlocked);
		IterateRewards(farmLevel, OnProductRewarded);
		// Runs after the unlocked instance counts have been added.
		InstancesLimitManager.SyncWithMap();

		// Mostrar efecto
		Invoke("ShowUnlockedItems", 1f);

		// Alerto plataforma de los cambios
		Events.Trigger(GameEvent.Type.FARM_LEVEL, farmLevel);

		// Refresco las tresholds
		RefreshFarmLevelTresholds();

		// Refresco barra de experiencia
		RefreshFarmExperienceStatus(true);
		GameController.playerManager.UpdatePlayer();
	}

	private void OnNewObjectUnlocked(Type type, int count) {
		InstancesLimitManager.Add(type, count);
		AddCollectibleCard(type);
	}

	private void OnProductRewarded(Type type, int count) {
		Storage.ForType(type).AwakeForceMode();
		new ProductCount(type, count).Collect();
	}

	private void ShowUnlockedItems() {
		UIController.instance.ShowUnlockedItemsPanel(farmLevel);
	}

	private void RefreshFarmExperienceStatus(bool animate = false) {
		_progressBar.maxValue = _farmExperienceToNextLevel;
		if (animate) {
			// Toma el residuo y lo aniade
			int residue = _indicator.TakeResidue();
			_indicator.Reset();
			if (residue > 0) {
				_indicator.Animate(new ProductCount(new Experience(), residue));
			}
		} else {
			// Para ver si aniado residuo del indicador
			if (_currentLevelExperience >= _farmExperienceToNextLevel) {
				// Experience past the level end is handed to the indicator as residue, to be
				// animated after the level-up.
				int residue = _currentLevelExperience - _farmExperienceToNextLevel;
				_indicator.AddResidue(residue);
			}

			// Setea la barra segun la cantidad de experiencia que tiene y el numero de nivel del farmer
			_progressBar.SetProgress(_currentLevelExperience - GameController.productBank.GetCount(typeof(Experience)));
		}
        _farmLevelText.text = farmLevel.ToString();
    }

	private int GetFarmExperienceToNextLevel() {
		return GetFarmExperienceForLevel(farmLevel);
	}

	/// <summary>
	/// Level 0 requires 3. Other levels sample the curve at 0.01 * (level + 2), scale by
	/// MAX_EXP_PER_LEVEL and round, then drop the last digit: a product of 12345 becomes 12340.
	/// </summary>
	private int GetFarmExperienceForLevel(int level) {
		if (level == 0) {
			return 3;
		}

		int exp = Mathf.RoundToInt(_farmLevelInterpolator.GetInterpolation(0.01f * (level + 2)) * MAX_EXP_PER_LEVEL);
        exp -= exp % 10;
		return exp;
    }

    /// <summary>
    /// Subtracts requirements from level 1 upward until nothing is left. If levels 1 and 2 needed
    /// 100 and 200, 250 gives 150, then -50, so the result is 2; exactly 100 gives 1, and 0 gives
    /// 0.
    /// </summary>
    public int ExperienceToLevel(int experience) {
        int lvl = 1;
        while (experience > 0) {
            experience -= GetFarmExperienceForLevel(lvl++);
        }
        return lvl - 1;
    }

    private static BezierInterpolator GetFarmLevelInterpolator() {
		return new BezierInterpolator(new Vector2(0.42f, 0), new Vector2(0.42f, 0));
	}

	private void RefreshFarmLevelTresholds() {
        _tresholdCount = farmLevel / 10;
        PaintTresholdIndicators(_tresholdCount);
    }

	private void PaintTresholdIndicators(int tresholdsCount) {
		ClearTresholdIndicators();

		// Spaces the markers evenly across the panel: width 300 and 2 markers give separation 100,
		// so markers centre at 100 and 200.
		float separation = (_tresholdsPanel.rect.width / (tresholdsCount + 1));
		for (int i = 0; i < tresholdsCount; i++) {
			// Declared inside the loop so each asynchronous callback keeps its own position.
			float pos = separation * (i + 1);
			ObjectPool.GetObjectAsync(Prefabs.UI_FARM_LEVEL_TRESHOLD, delegate (GameObject obj) {
				RectTransform rt = obj.transform as RectTransform;
				rt.SetParent(_tresholdsPanel, false);
				rt.anchoredPosition = new Vector2(pos - rt.rect.width / 2, 0);
				obj.SetActive(true);
			});
		}
	}

	private void ClearTresholdIndicators() {
		// Old markers go back to the pool before new ones are requested.
		foreach (Transform tr in _tresholdsPanel) {
			ObjectPool.Dispose(tr.gameObject);
		}
	}
	#endregion

	#region Diccionarios de nivel <-> columna
	public Reward GetLevelUpReward(int forLevel) {
		Dictionary<string, object> dict = GameController.parameters.GetParam<Dictionary<string, object>>("LevelRewards", forLevel.ToString(), Params.REWARD);
		return Reward.FromParams(dict);
	}

	/// <summary>
	/// Collects types whose sheet row has a minimum farm level equal to forLevel, each with count
	/// 0, drops UnlockableFeature types, then overlays the counts from the level's OBJECTS column.
	/// </summary>
	public Dictionary<Type, int> GetUnlockedObjects(int forLevel) {
		Dictionary<Type, int> map = new Dictionary<Type, int>();
		Params p = GameController.parameters;

		CollectObjectsForLevel(map, forLevel, p.GetSheet("Buildings"));
		CollectObjectsForLevel(map, forLevel, p.GetSheet("Products"));
		CollectObjectsForLevel(map, forLevel, p.GetSheet("Decorations"));
		CollectObjectsForLevel(map, forLevel, p.GetSheet("Animals"));
		CollectObjectsForLevel(map, forLevel, p.GetSheet("Fish"));

		var noFeatures = from kvp in map
						 where !typeof(UnlockableFeature).IsAssignableFrom(kvp.Key)
						 select kvp;

		map = noFeatures.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

		// Objetos que nunca tendran decorado
		IterateNewInstances(forLevel, delegate (Type type, int count) {
			map[type] = count;
		});

		return map;
	}

	private void IterateNewInstances(int level, Action<Type, int> callback) {
		IterateTypes(level, Params.OBJECTS, callback);
	}

	private void IterateRewards(int level, Action<Type, int> callback) {
		IterateTypes(level, Params.REWARD, callback);
	}

	private void IterateTypes(int level, string column, Action<Type, int> callback) {
		Dictionary<string, object> dict = GameController.parameters.GetParam<Dictionary<string, object>>("LevelRewards", level.ToString(), column);

		// A level with no entry in the column yields no callbacks.
		if (dict != null) {
			// Agrego nuevos objetos y doy recompensas
			foreach(string type in dict.Keys) {
				Type productType = Type.GetType(type);
				callback(productType, Utils.Cast<int>(dict[type]));
			}
		}
	}

	private void AddCollectibleCard(Type type) {
		Type realType = null;
		// Buildings map to a card type named after them with Level1Card; fishing rods are their
		// own card; other types get no card.
		if (typeof(Building).IsAssignableFrom(type)) {
			string cardName = string.Format("{0}Level1Card", type.Name);
			realType = Type.GetType(cardName);
		} else if (typeof(FishingRod).IsAssignableFrom(type)) {
			realType = type;
		}

		if (realType != null) {
			CollectibleProduct p = Product.FromType<CollectibleProduct>(realType);
			// Cards already unlocked or revealed are left alone, so repeated calls add nothing
			// twice.
			if (!p.IsUnlocked() && !p.IsRevealed()) {
				Storage.collectibles.AddProduct(realType, 1);
				Storage.collectibles.AddMetadata(realType, Storage.Metadata.WAITING_FOR_REVEAL);
			}
		}
	}

	private void CollectObjectsForLevel(Dictionary<Type,int> map, int level, Dictionary<string, object> sheet) {
		foreach (object id in sheet.Values) {
			Dictionary<string, object> row = (Dictionary<string, object>) id;
			// Rows match only on an exact level, not on anything at or below it.
			if (level == Utils.Cast<int>(row[Params.MIN_FARM_LEVEL])) {
				map[Type.GetType(Utils.Cast<string>(row[Params.ID]))] = 0;
			}
		}
	}
    #endregion

    #region Guardado
    /// <summary>
    /// ReadState must read the same single value in this order.
    /// </summary>
    public void WriteState(ES2Writer writer) {
		writer.Write(_currentLevelExperience);
	}

	public void ReadState(StateReader reader) {
		_currentLevelExperience = reader.Read<int>();
	}
    #endregion

    public int experience {
		get { return _currentLevelExperience; }
	}

	/// <summary>
	/// Devuelve la cantidad de experiencia total obtenida (incluso en niveles anteriores)
	/// </summary>
	public int totalExperience {
		get { return _totalExperienceToCurrentLevel + _currentLevelExperience; }
	}

	private int CalculateTotalExperienceEarned() {
		return CalculateTotalExperienceForLevel(farmLevel) + _currentLevelExperience;
	}

	/// <summary>
	/// Sums requirements for levels 0 to level - 1; level 0 gives 0, level 2 gives 3 plus the level
	/// 1 requirement.
	/// </summary>
	private int CalculateTotalExperienceForLevel(int level) {
		int exp = 0;
        for (int i = 0; i < level; i++) {
            exp += GetFarmExperienceForLevel(i);
        }
		return exp;
	}

    public Transform collectPoint {
		get { return _collectPoint; }
	}

    public override bool OnClick(UnityEngine.EventSystems.PointerEventData eventData) {
        return true;
    }

    private int farmLevel {
		get { return GameController.farmLevel; }
	}

	public int experienceForNextLevel {
		get { return _farmExperienceToNextLevel; }
	}
}
