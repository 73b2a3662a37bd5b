using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Picks a random weather forecast for each game day. The weather gives a production time bonus to
/// the buildings it favours and shows its effect on the map. The forecast is saved in the map file.
/// </summary>
public class WeatherController : Handler, SerializableObject
{
	public enum WeatherType
	{
		SUNNY,
		CLOUDY,
		RAINY,
		WINDY
	}

	public class WeatherForecast
	{
		public WeatherType weatherType { get; private set; }
		public int temperature { get; private set; }
		public int day { get; private set; }

		public WeatherForecast(WeatherType weatherType, int temperature, int day)
		{
			this.weatherType = weatherType;
			this.temperature = temperature;
			this.day = day;
		}

		/// <summary>
		/// Celsius, or Fahrenheit for players who use imperial units.
		/// </summary>
		public string temperatureDisplay
		{
			get
			{
				if (GameController.instance != null && GameController.settings != null && GameController.settings.convertToLbs)
				{
					return string.Format("{0}°F", Mathf.RoundToInt(temperature * 9f / 5f + 32f));
				}
				return string.Format("{0}°C", temperature);
			}
		}
	}

	/// <summary>
	/// Temperature range in Celsius for each weather, upper bound included.
	/// </summary>
	private static readonly Dictionary<WeatherType, Vector2> TEMPERATURES = new Dictionary<WeatherType, Vector2> {
		{ WeatherType.SUNNY, new Vector2(22, 30) },
		{ WeatherType.CLOUDY, new Vector2(14, 21) },
		{ WeatherType.RAINY, new Vector2(10, 17) },
		{ WeatherType.WINDY, new Vector2(12, 19) },
	};

	private static readonly string EFFECT_PREFAB = "Prefabs/FX/Weather";

	public event Action<WeatherForecast> onWeatherChanged;

	private WeatherForecast _forecast;
	private bool _effectsEnabled = true;
	private GameObject _effect;
	private readonly List<KeyValuePair<Type, Bonus>> _activeBonuses = new List<KeyValuePair<Type, Bonus>>();

	void Awake()
	{
		Events.Register(OnGameEvent, GameEvent.Type.GAME_INIT, GameEvent.Type.GAME_LOAD, GameEvent.Type.GAME_POST_LOAD);
	}

	void OnDestroy()
	{
		Events.Unregister(OnGameEvent, GameEvent.Type.GAME_INIT, GameEvent.Type.GAME_LOAD, GameEvent.Type.GAME_POST_LOAD);
		if (GameController.instance != null && GameController.dutyController != null)
		{
			GameController.dutyController.onDaylightStarted -= OnNewDay;
		}
	}

	private void OnGameEvent(GameEvent ev)
	{
		switch (ev.type)
		{
			case GameEvent.Type.GAME_INIT:
				GameController.dutyController.onDaylightStarted -= OnNewDay;
				GameController.dutyController.onDaylightStarted += OnNewDay;
				break;
			case GameEvent.Type.GAME_LOAD:
				OnNewDay();
				break;
			case GameEvent.Type.GAME_POST_LOAD:
				RefreshEffect();
				break;
		}
	}

	/// <summary>
	/// A forecast belongs to one game day; a new day draws a new one.
	/// </summary>
	private void OnNewDay()
	{
		int day = GameController.dutyController.gameDayNumber;
		if (_forecast == null || _forecast.day != day)
		{
			WeatherType[] types = (WeatherType[])Enum.GetValues(typeof(WeatherType));
			ApplyForecast(CreateForecast(types[Random.Range(0, types.Length)], day));
		}
	}

	private static WeatherForecast CreateForecast(WeatherType type, int day)
	{
		Vector2 range = TEMPERATURES[type];
		return new WeatherForecast(type, Random.Range((int)range.x, (int)range.y + 1), day);
	}

	public void SetWeather(WeatherType type)
	{
		int day = _forecast != null ? _forecast.day : GameController.dutyController.gameDayNumber;
		ApplyForecast(CreateForecast(type, day));
		GameSerializer.TriggerSave();
	}

	private void ApplyForecast(WeatherForecast forecast)
	{
		_forecast = forecast;
		ApplyBonuses();
		if (LazyMonoBehaviour.isGameLoaded)
		{
			RefreshEffect();
		}
		if (onWeatherChanged != null)
		{
			onWeatherChanged(_forecast);
		}
	}

	public WeatherForecast currentForecast
	{
		get { return _forecast; }
	}

	/// <summary>
	/// Production time bonus, in percent, of today's weather; 0 before a forecast exists.
	/// </summary>
	public int percentBonus
	{
		get { return _forecast == null ? 0 : GetPercentBonus(_forecast.weatherType); }
	}

	private static int GetPercentBonus(WeatherType type)
	{
		return Params.GetGeneralGameParam<int>("WEATHER_BONUS_" + type);
	}

	/// <summary>
	/// Sun ripens the fruit trees, rain grows the crops and wind turns the windmills; clouds favour
	/// nothing.
	/// </summary>
	private static IEnumerable<Type> GetFavouredBuildings(WeatherType type)
	{
		switch (type)
		{
			case WeatherType.SUNNY:
				return Shop.buildings.Where(t => typeof(FruitTree).IsAssignableFrom(t));
			case WeatherType.RAINY:
				return new Type[] { typeof(Field) };
			case WeatherType.WINDY:
				return new Type[] { typeof(Windmill) };
			default:
				return new Type[0];
		}
	}

	private void ApplyBonuses()
	{
		BonusesManager bonuses = GameController.instance != null ? GameController.bonuses : null;
		if (bonuses == null)
		{
			return;
		}
		foreach (var active in _activeBonuses)
		{
			bonuses.Remove(active.Key, active.Value);
		}
		_activeBonuses.Clear();

		int percent = percentBonus;
		if (percent <= 0)
		{
			return;
		}
		foreach (Type building in GetFavouredBuildings(_forecast.weatherType))
		{
			Bonus bonus = new RecipeTimeBonus(percent / 100f, building);
			bonuses.Add(building, bonus);
			_activeBonuses.Add(new KeyValuePair<Type, Bonus>(building, bonus));
		}
	}

	public void SetWeatherEffectsEnabled(bool enabled)
	{
		_effectsEnabled = enabled;
		if (LazyMonoBehaviour.isGameLoaded)
		{
			RefreshEffect();
		}
	}

	/// <summary>
	/// Sunny days have no effect; the others show their particles around the camera.
	/// </summary>
	private void RefreshEffect()
	{
		if (_effect != null)
		{
			ObjectPool.Dispose(_effect);
			_effect = null;
		}
		if (!_effectsEnabled || _forecast == null || _forecast.weatherType == WeatherType.SUNNY || Camera.main == null)
		{
			return;
		}
		WeatherType type = _forecast.weatherType;
		ObjectPool.GetObjectAsync<GameObject>(EFFECT_PREFAB + type, o => {
			if (_forecast == null || _forecast.weatherType != type || !_effectsEnabled || _effect != null)
			{
				ObjectPool.Dispose(o);
				return;
			}
			_effect = o;
			_effect.transform.SetParent(Camera.main.transform, false);
		});
	}

	public void WriteState(ES2Writer writer)
	{
		writer.Write(_forecast != null);
		if (_forecast != null)
		{
			writer.Write((int)_forecast.weatherType);
			writer.Write(_forecast.temperature);
			writer.Write(_forecast.day);
		}
	}

	public void ReadState(StateReader reader)
	{
		if (reader.Read<bool>())
		{
			WeatherType type = (WeatherType)reader.Read<int>();
			int temperature = reader.Read<int>();
			int day = reader.Read<int>();
			ApplyForecast(new WeatherForecast(type, temperature, day));
		}
	}
}
