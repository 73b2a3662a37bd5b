using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Wenzil.Console;

/// <summary>
/// The engine's part of a start: sets the engine stand-in up, builds the scenes the game loads,
/// runs frames, watches the load phases and hands console lines and device input to the game.
/// </summary>
public static class HostScene
{
	public const int MaxLoadFrames = 3000;
	public const float MaxIntroSeconds = 180f;

	static readonly string[] Layers = {
		"Animals", "UI3D", "Vehicle", "Buildings", "MapVehicle", "Crops", "Underwater", "Ground",
		"Obstacles", "WaterVehicle", "IgnoringVehicles", "IgnoreCollisions",
	};

	public static Action<string> Print = System.Console.Out.WriteLine;

	static bool _loading, _loadedSeen;
	public static bool introFinished { get; private set; }

	public static bool QuitRequested { get { return Engine.QuitRequested; } }

	public static void Setup(string dataPath, float step = 1f / 30f, string resourcesPath = null)
	{
		Engine.Reset();
		NewProcess();
		Engine.FixedStep = step;
		Engine.AppVersion = "1.2.55";
		Engine.Setup(dataPath, resourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources"));
		for (int i = 0; i < Layers.Length; i++) LayerMask.SetLayerName(8 + i, Layers[i]);
		Engine.PrefabProvider = Placeholders.Make;
		Engine.SceneLoader = LoadScene;
		Print("data: " + Application.persistentDataPath);
	}

	// A start in the same process (tests) begins like a new one: no event listeners, no panel, no
	// pooled objects or pool loads left over from the engine that was reset.
	static void NewProcess()
	{
		Events.Reset();
		Panel.OnReloadGame();
		LazyMonoBehaviour.initPhase = GameEvent.Type.NONE;
		// The load phases already fired are static as well; a new process starts with none.
		foreach (object phase in ((System.Collections.IDictionary)typeof(LazyMonoBehaviour).GetField("_orderMap", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Values)
			((Pair<int, bool>)phase).value2 = false;
		// The console's time command shifts the game clock for the whole process.
		TimeSync.DEBUG_OFFSET = 0;
		// The achievements, the placement limits and the queue of panels waiting to show are static as well.
		typeof(Achievements).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
		typeof(InstancesLimitManager).GetField("instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
		((System.Collections.IDictionary)typeof(InstancesLimitManager).GetField("_dict", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
		((Queue<Action>)typeof(Panel).GetField("_panelsQueue", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
		// Nor does anything of the reset engine listen to panels being shown or dismissed.
		foreach (string e in new[] { "onBeforePanelShow", "onPanelShow", "onPanelDismiss" })
			typeof(Panel).GetField(e, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, (Action<Panel>)(p => { }));
		foreach (System.Reflection.FieldInfo f in typeof(ObjectPool).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic))
		{
			if (f.FieldType == typeof(int)) f.SetValue(null, 0);
			else if (f.GetValue(null) is System.Collections.IDictionary d) d.Clear();
			else if (f.FieldType.IsClass && !typeof(Delegate).IsAssignableFrom(f.FieldType) && f.GetValue(null) != null && f.FieldType.GetMethod("Clear") != null) f.FieldType.GetMethod("Clear").Invoke(f.GetValue(null), null);
		}
	}

	/// <summary>
	/// The first scene of the game: the loading scene, which loads the farm.
	/// </summary>
	public static void Build()
	{
		LoadScene("LoadScene");
	}

	static void LoadScene(string name)
	{
		Print("scene: " + name);
		if (name == "LoadScene") SceneBuilder.BuildLoadScene();
		else SceneBuilder.BuildFarm();
		_loading = true;
		_loadedSeen = false;
		introFinished = false;
		Events.Register(OnIntroFinished, GameEvent.Type.INTRO_FINISHED);
		Events.Register(OnPhase, Phases);
	}

	static readonly GameEvent.Type[] Phases = {
		GameEvent.Type.GAME_INIT, GameEvent.Type.STATE_LOAD, GameEvent.Type.GAME_LOAD,
		GameEvent.Type.SERVER_CONNECTION_INIT, GameEvent.Type.GAME_POST_LOAD,
	};
	static readonly List<GameEvent.Type> _fired = new List<GameEvent.Type>();

	// A phase handler may fire the next phase from inside its own; printed in phase order after the frame.
	static void OnPhase(GameEvent ev)
	{
		_fired.Add(ev.type);
	}

	static void OnIntroFinished(GameEvent ev)
	{
		introFinished = true;
		Print("phase: INTRO_FINISHED");
	}

	public static void Frame()
	{
		Engine.Frame();
		WatchPhases();
		AnswerTos();
	}

	static void WatchPhases()
	{
		_fired.Sort((a, b) => Array.IndexOf(Phases, a).CompareTo(Array.IndexOf(Phases, b)));
		foreach (GameEvent.Type phase in _fired) Print("phase: " + phase);
		_fired.Clear();
		if (_loading && GameController.instance != null && LazyMonoBehaviour.isGameLoaded && !_loadedSeen)
		{
			_loadedSeen = true;
			_loading = false;
			Print("game loaded");
			PrintCurrencies();
		}
	}

	// The game waits for its terms panel before it goes on; a player taps Accept.
	static bool _answering;
	static void AnswerTos()
	{
		if (_answering || !Panel.IsShowing<TosAcceptPanel>() || !Panel.current.IsVisible()) return;
		_answering = true;
		Print("terms of service: tap Accept");
		try { Device.Tap(Panel.current.transform.Find("Wrapper/Accept").gameObject); }
		finally { _answering = false; }
	}

	public static bool RunUntilLoaded(int maxFrames)
	{
		for (int i = 0; i < maxFrames && !_loadedSeen && !QuitRequested; i++) Frame();
		return _loadedSeen;
	}

	/// <summary>
	/// On a new farm the intro plays after the load; this runs game time until it has ended.
	/// </summary>
	public static bool RunUntilIntroEnds(float maxSeconds)
	{
		if (GameController.introMode == null && !introFinished) return true;
		float end = Time.time + maxSeconds;
		while (!introFinished && Time.time < end && !QuitRequested) Frame();
		if (introFinished) Wait(2f);
		PrintCurrencies();
		return introFinished;
	}

	public static void PrintCurrencies()
	{
		HUD hud = UIController.instance != null ? UIController.hud : null;
		if (hud == null) return;
		Print(string.Format("HUD: coins {0}, gems {1}", Text(hud.coinsIndicator), Text(hud.gemsIndicator)));
	}

	static string Text(Component c)
	{
		UnityEngine.UI.Text t = c != null ? c.GetComponentInChildren<UnityEngine.UI.Text>(true) : null;
		return t != null ? t.text : "?";
	}

	/// <summary>
	/// Lets game time pass at the fixed step.
	/// </summary>
	public static void Wait(float seconds)
	{
		int frames = Mathf.CeilToInt(seconds / Engine.FixedStep);
		for (int i = 0; i < frames && !QuitRequested; i++) Frame();
	}

	/// <summary>
	/// A line from the player: host commands start with ':', anything else goes to the console.
	/// </summary>
	public static void Handle(string line)
	{
		line = line.Trim();
		if (line.Length == 0) return;
		if (line[0] != ':')
		{
			// The console shows its answer in the log itself.
			Submit(line);
			return;
		}
		string[] parts = line.Substring(1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		string cmd = parts.Length > 0 ? parts[0] : "";
		try
		{
			switch (cmd)
			{
				case "tap":
					// The rest of the line is the path: names may hold spaces ("Buildings/Train Station").
					if (parts.Length < 2) { Print("usage: :tap PATH"); return; }
					Print(Device.Tap(line.Substring(line.IndexOf(' ') + 1).Trim()));
					return;
				case "hold":
					if (parts.Length < 2) { Print("usage: :hold PATH"); return; }
					Print(Device.LongPress(line.Substring(line.IndexOf(' ') + 1).Trim()));
					return;
				case "drag":
					if (parts.Length != 3) { Print("usage: :drag FROM TO[@X,Z]"); return; }
					Print(Device.Drag(parts[1], parts[2]));
					return;
				case "type":
					// The field's path, then the text to the end of the line (spaces kept; none types an empty text).
					if (parts.Length < 2) { Print("usage: :type PATH TEXT"); return; }
					string typed = line.Substring(line.IndexOf(parts[1], line.IndexOf(' ')) + parts[1].Length);
					Print(Device.TypeInto(parts[1], typed.Length > 0 ? typed.Substring(1) : ""));
					return;
				case "press": case "move": case "release":
					Print(Device.HeldFinger(parts));
					return;
				case "read":
					if (parts.Length < 2) { Print("usage: :read PATH"); return; }
					Print(Device.Read(line.Substring(line.IndexOf(' ') + 1).Trim()));
					return;
				case "wait":
					float s;
					if (parts.Length != 2 || !float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out s)) { Print("usage: :wait SECONDS"); return; }
					Wait(s);
					Print("waited " + s + " s");
					return;
				case "panel":
					Print(DescribePanel());
					return;
				case "look":
					if (parts.Length < 2) { Print("usage: :look PATH"); return; }
					Print(Look(line.Substring(line.IndexOf(' ') + 1).Trim()));
					return;
				case "quit":
					Engine.Quit();
					return;
				default:
					Print("host commands: :tap PATH | :hold PATH | :drag FROM TO[@X,Z] | :type PATH TEXT | :press PATH [X] | :move X [SECONDS] | :release | :read PATH | :wait SECONDS | :look PATH | :panel | :quit");
					return;
			}
		}
		catch (Exception e)
		{
			Print(":" + cmd + " failed: " + e.Message);
		}
	}

	/// <summary>
	/// The player scrolls the map until the object is in the middle of the screen.
	/// </summary>
	public static string Look(string path)
	{
		GameObject go = Device.Find(path);
		if (go == null) return "no active object " + path;
		CameraController.instance.FocusOnTarget(go);
		Frame();
		for (int i = 0; i < 300 && CameraController.instance.state != CameraController.State.IDLE; i++) Frame();
		return "looking at " + PathOf(go.transform);
	}

	/// <summary>
	/// What the player sees: the panel in front (its type, texts and the buttons to tap) and the
	/// toast messages on screen.
	/// </summary>
	public static string DescribePanel()
	{
		List<string> toasts = new List<string>();
		foreach (ToastMessage toast in UnityEngine.Object.FindObjectsOfType<ToastMessage>())
			foreach (UnityEngine.UI.Text t in toast.GetComponentsInChildren<UnityEngine.UI.Text>())
				if (!string.IsNullOrEmpty(t.text)) toasts.Add(t.text);
		string shown = toasts.Count > 0 ? "\n  toasts: " + string.Join(" | ", toasts) : "";
		Panel panel = Panel.current;
		if (panel == null || !panel.IsVisible()) return "panel: none" + shown;
		List<string> texts = new List<string>(), buttons = new List<string>();
		foreach (UnityEngine.UI.Text t in panel.GetComponentsInChildren<UnityEngine.UI.Text>())
			if (!string.IsNullOrEmpty(t.text)) texts.Add(t.text);
		foreach (UnityEngine.UI.Button b in panel.GetComponentsInChildren<UnityEngine.UI.Button>())
			if (b.interactable) buttons.Add(b.transform == panel.transform ? "(the panel)" : PathOf(b.transform).Substring(PathOf(panel.transform).Length + 1));
		return "panel: " + panel.GetType().Name + "\n  texts: " + string.Join(" | ", texts) + "\n  buttons: " + string.Join(", ", buttons) + shown;
	}

	/// <summary>
	/// Submits the line to the game's console (Canvas/Console) and returns what it answered.
	/// </summary>
	public static string Submit(string line)
	{
		ConsoleUI console = FindConsole();
		if (console == null) return "no console";
		int before = console.output.Length;
		console.OnSubmit(line);
		Frame();
		return console.output.Substring(before).TrimEnd();
	}

	static ConsoleUI FindConsole()
	{
		GameObject canvas = GameObject.Find("/Canvas");
		return canvas != null ? canvas.GetComponentInChildren<ConsoleUI>(true) : null;
	}

	/// <summary>
	/// End of input: the platform pauses and quits the application.
	/// </summary>
	public static void Quit()
	{
		if (!Engine.QuitRequested) Engine.Quit();
		Print("quit");
	}

	/// <summary>
	/// The load stalls when a counted object never reports 100 (an exception in its Awake or
	/// Initialize); this lists them, and the game's panels showing. True when a panel shows.
	/// </summary>
	public static bool PrintStall()
	{
		Print(string.Format("load stalled in {0} (pending pool loads: {1})", LazyMonoBehaviour.initPhase, ObjectPool.pendingLoadCount));
		// The game may have stopped on a panel of its own, e.g. the farm-state error panel (kept out of Panel.current).
		bool panel = false;
		foreach (Panel p in UnityEngine.Object.FindObjectsOfType<Panel>())
			if (p.IsShowing())
			{
				panel = true;
				Print("panel: " + p.GetType().Name + ": " + string.Join(" | ", Array.ConvertAll(p.GetComponentsInChildren<UnityEngine.UI.Text>(true), t => t.text)));
			}
		foreach (LazyMonoBehaviour b in UnityEngine.Object.FindObjectsOfType<LazyMonoBehaviour>())
			if (b != null && b.initProgress < 100) Print(string.Format("  {0} on {1}: {2}%", b.GetType().Name, PathOf(b.transform), b.initProgress));
		return panel;
	}

	public static string PathOf(Transform t)
	{
		string path = t.name;
		for (Transform p = t.parent; p != null; p = p.parent) path = p.name + "/" + path;
		return path;
	}
}
