/*
 * Loads the balance tables from a JSON resource the first time any reader needs them. Each table
 * becomes a dictionary of sheets, each sheet a dictionary of rows keyed by the row's id, and each
 * row a dictionary from column to value. Readers find a row with FindRow, then GetValue converts
 * the cell to the type the caller asks for. FetchRemoteParams can replace whole sheets in the same
 * static cache. A finished flag makes sure done runs once, whether the backend answers, reports an
 * error or times out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The game's balance tables. The sheets ship in Resources/Data/Params.json as arrays of rows;
/// each sheet is served as a dictionary of rows keyed by their "id" column, in file order. The
/// static constants are the column names.
/// </summary>
public class Params : MonoBehaviour {

	/// <summary>
	/// Column names used as keys into row dictionaries; Parse indexes rows by the ID column.
	/// </summary>
	public const string ID = "id";
	public const string VALUE = "value";
	public const string TYPE = "type";
	public const string CATEGORY = "category";
	public const string DESCRIPTION = "description";
	public const string PRICE = "price";
	public const string SELL_PRICE = "sell_price";
	public const string CURRENCY = "currency";
	public const string PRICE_INCREASE_FACTOR = "price_increase_factor";
	public const string DISCOUNT = "discount";
	public const string GEMS = "gems";
	public const string EXPERIENCE = "experience";
	public const string MIN_FARM_LEVEL = "min_farm_level";
	public const string MIN_ANIMAL_LEVEL = "min_animal_level";
	public const string MAX_LEVEL = "max_level";
	public const string LEVEL_BONUS = "level_bonus";
	public const string CAPACITY = "capacity";
	public const string CONSTRUCTION_TIME = "construction_time";
	public const string PRODUCTION_TIME = "production_time";
	public const string TIME = "time";
	public const string DURATION = "duration";
	public const string DATE_START = "date_start";
	public const string DELAY = "delay";
	public const string COUNT = "count";
	public const string INGREDIENTS = "ingredients";
	public const string QUANTITY_MAX = "quantity_max";
	public const string DRAW_CHANCE = "draw_chance";
	public const string POINTS = "points";
	public const string REWARD = "reward";
	public const string OBJECTS = "objects";
	public const string ITEMS = "items";
	public const string IAP_ID = "iap_id";
	public const string GOOGLE_ID = "google_id";
	public const string GROUP_ID = "group_id";
	public const string TARGET = "target";
	public const string TEMPLATE = "template";
	public const string EVENT = "event";
	public const string RESET_EVENT = "reset_event";
	public const string USES_TUTORIAL_CONTROLLER = "uses_tutorial_controller";
	public const string DIFFICULTY = "difficulty";
	public const string FREQUENCY = "frequency";
	public const string TASK_DESCRIPTION = "task_description";
	public const string QUEST_DESCRIPTION = "quest_description";
	public const string MIN_VALUE = "min_value";
	public const string MAX_VALUE = "max_value";
	public const string FED_DECREASE = "fed_decrease";
	public const string HEALTH_DECREASE = "health_decrease";
	public const string FUN_DECREASE = "fun_decrease";
	public const string ENERGY_DECREASE = "energy_decrease";
	public const string ENERGY_WARNING_LEVEL = "energy_warning_level";
	public const string AGILITY = "agility";
	public const string STRENGTH = "strength";
	public const string QUALITY = "quality";
	public const string MIN_MASS = "min_mass";
	public const string MAX_MASS = "max_mass";
	public const string CATCHABILITY = "catchability";
	public const string CATCHABILITY_SPEED = "catchability_speed";
	public const string MAX_MASS_BONUS = "max_mass_bonus";
	public const string MAX_CATCHABILITY_BONUS = "max_catchability_bonus";
	public const string MAX_SPEED_BONUS = "max_speed_bonus";

	private const string DATA_PATH = "Data/Params";
	/// <summary>
	/// Seconds of real time FetchRemoteParams waits for the backend before calling done anyway.
	/// </summary>
	private const float REMOTE_TIMEOUT = 20f;

	/// <summary>
	/// Static, so every instance and every static reader shares one cache; it stays null until the
	/// first read.
	/// </summary>
	private static Dictionary<string, Dictionary<string, object>> _sheets;

	/// <summary>
	/// Loaded on first use, so static readers work before the component exists.
	/// </summary>
	private static Dictionary<string, Dictionary<string, object>> sheets {
		get {
			if (_sheets == null) {
				TextAsset data = Resources.Load<TextAsset>(DATA_PATH);
				// A missing file throws instead of giving empty sheets, so a broken build fails on
				// the first read.
				if (data == null) {
					throw new InvalidOperationException("Game data not found: Resources/" + DATA_PATH);
				}
				_sheets = Parse(data.text);
			}
			return _sheets;
		}
	}

	void Awake() {
		// The sheets are served synchronously from here on (Storage.Init reads them right after).
		var _ = sheets;
	}

	public static T GetGeneralGameParam<T>(string key) {
		// Reads the "value" column of the row named key in the General sheet.
		return GetValue<T>("General", key, VALUE);
	}

	public Dictionary<string, object> GetSheet(string name) {
		Dictionary<string, object> sheet;
		// An unknown sheet gives a new empty dictionary on each call; it is not stored, so
		// anything added to it is lost.
		if (!sheets.TryGetValue(name, out sheet)) {
			Debug.LogWarning("No params sheet " + name);
			sheet = new Dictionary<string, object>();
		}
		return sheet;
	}

	public Dictionary<string, object> GetRow(string sheet, string row) {
		return FindRow(sheet, row);
	}

	/// <summary>
	/// The first row, in sheet order, whose column holds the value.
	/// </summary>
	public Dictionary<string, object> GetRow(string sheet, string column, object value) {
		foreach (object o in GetSheet(sheet).Values) {
			var row = (Dictionary<string, object>) o;
			object cell;
			// Compares string forms, so the int 5 matches a cell stored as the long 5 or as the
			// string "5".
			if (row.TryGetValue(column, out cell) && cell != null && cell.ToString() == value.ToString()) {
				return row;
			}
		}
		return null;
	}

	/// <summary>
	/// A missing row or column gives default(T).
	/// </summary>
	public T GetParam<T>(string sheet, string row, string column) {
		return GetValue<T>(sheet, row, column);
	}

	public bool HasParam(string sheet, string row, string column) {
		var r = FindRow(sheet, row);
		return r != null && r.ContainsKey(column);
	}

	/// <summary>
	/// Asks the backend for newer sheets. Any sheet it sends replaces the shipped one; when the
	/// server cannot be reached the shipped values stay. done is called once either way.
	/// </summary>
	public void FetchRemoteParams(Action done) {
		if (Backend.instance == null || Application.internetReachability == NetworkReachability.NotReachable) {
			done();
			return;
		}
		bool finished = false;
		// Declared before finish so the lambda can capture it and unregister the same delegate.
		Action<GameEvent> onError = null;
		Action finish = () => {
			// The timeout, a backend error and the answer can each reach this point; only the
			// first one gets through.
			if (finished) return;
			finished = true;
			Events.Unregister(onError, GameEvent.Type.BACKEND_ERROR);
			done();
		};
		onError = ev => finish();
		Events.Register(onError, GameEvent.Type.BACKEND_ERROR);
		StartCoroutine(FinishAfter(REMOTE_TIMEOUT, finish));
		Backend.instance.GetGameParameters(json => {
			// Once the timeout or an error has finished the fetch, a late answer is dropped.
			if (!finished && !string.IsNullOrEmpty(json)) {
				try {
					// Parse builds the whole result before the loop starts, so malformed JSON
					// throws before any sheet is replaced.
					foreach (var kv in Parse(json)) {
						// Sheets the answer leaves out keep their shipped rows.
						sheets[kv.Key] = kv.Value;
					}
					Events.Trigger(GameEvent.Type.PARAMS_UPDATED);
				} catch (Exception e) {
					// A bad answer leaves the shipped values in place.
					Debug.LogWarning("Remote params ignored: " + e.Message);
				}
			}
			// Runs for an empty or rejected answer too, so done is always called.
			finish();
		});
	}

	private IEnumerator FinishAfter(float seconds, Action finish) {
		// Real time, so a time scale of 0 cannot hold up the timeout.
		yield return new WaitForSecondsRealtime(seconds);
		finish();
	}

	private static Dictionary<string, object> FindRow(string sheet, string row) {
		Dictionary<string, object> s;
		object r;
		// The null check comes first because Dictionary throws on a null key.
		if (row != null && sheets.TryGetValue(sheet, out s) && s.TryGetValue(row, out r)) {
			return (Dictionary<string, object>) r;
		}
		return null;
	}

	private static T GetValue<T>(string sheet, string row, string column) {
		var r = FindRow(sheet, row);
		object value;
		// A missing row, missing column or JSON null all give default(T); for int that is 0. Use
		// HasParam to tell an absent value from a zero.
		if (r == null || !r.TryGetValue(column, out value) || value == null) {
			return default(T);
		}
		// No conversion is needed when the stored type already matches, as with long, double,
		// string, bool or the parsed List and Dictionary.
		if (value is T) {
			return (T) value;
		}
		// For a nullable T such as int?, the conversion targets int. The boxed int then unboxes
		// into int?.
		Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
		if (type.IsEnum) {
			// An enum cell holds the member name or its number as text; Enum.Parse matches the
			// name case-sensitively.
			return (T) Enum.Parse(type, value.ToString());
		}
		// Invariant culture makes the string "1.5" read the same on every device locale. A double
		// cell 2.7 read as int rounds to 3, and 2.5 rounds to even, giving 2.
		return (T) Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// { "Sheet": [ { "id": ..., column: value, ... }, ... ], ... }. Objects become
	/// Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, whole numbers long, other numbers
	/// double.
	/// </summary>
	private static Dictionary<string, Dictionary<string, object>> Parse(string json) {
		var result = new Dictionary<string, Dictionary<string, object>>();
		// Comments and trailing commas in the file are accepted.
		using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true })) {
			foreach (JsonProperty sheet in doc.RootElement.EnumerateObject()) {
				var rows = new Dictionary<string, object>();
				foreach (JsonElement e in sheet.Value.EnumerateArray()) {
					var row = (Dictionary<string, object>) ToObject(e);
					// Keys are the id's string form, so the numeric id 7 is found as "7". For a
					// duplicate id the later row wins, and a row without an id throws.
					rows[Convert.ToString(row[ID], CultureInfo.InvariantCulture)] = row;
				}
				result[sheet.Name] = rows;
			}
		}
		return result;
	}

	private static object ToObject(JsonElement e) {
		switch (e.ValueKind) {
			case JsonValueKind.Object:
				var dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject()) {
					dict[p.Name] = ToObject(p.Value);
				}
				return dict;
			case JsonValueKind.Array:
				var list = new List<object>();
				foreach (JsonElement item in e.EnumerateArray()) {
					list.Add(ToObject(item));
				}
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				long l;
				// Values that fit a long stay long; others, such as 1.5, become double.
				return e.TryGetInt64(out l) ? (object) l : e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				// JSON null becomes null, which GetValue treats as a missing value.
				return null;
		}
	}
}
