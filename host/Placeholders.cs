using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using static Make;

/// <summary>
/// Blank prefabs for the Resources paths the game loads, made when first asked for: each carries
/// the component its path implies and the children the code reads from it. Art stays blank.
/// </summary>
public static class Placeholders
{
	static readonly Regex Particles = new Regex(@"^Prefabs/FX/|Particles|Emit|Explosion|Dust|Splash|Sparkles|Fireworks|Quad$");
	static readonly Regex BuildingModel = new Regex(@"^Prefabs/Buildings/[^/]*/(\w+?)(Level|Construction|Stage)(\d+)$");

	// Built by path.
	static readonly Dictionary<string, Action<GameObject>> _paths = new Dictionary<string, Action<GameObject>>(StringComparer.OrdinalIgnoreCase)
	{
		{ "Prefabs/LoaderCanvas", SceneBuilder.LoaderCanvas },
		{ "Prefabs/UI/IntroSequence", r => Spec(r, "WrapperA/Curtain:Image; WrapperA/Curtain/Skip:Button; WrapperA/Curtain/Skip/Text:Text; " +
			"WrapperB/Curtain:Image; WrapperB/Image/IntroText:Text; BackgroundImage:Image; :IntroSequenceController") },
		{ "Prefabs/UI/HUD/BonusToast", r => Spec(r, "Text:Text; Image:Image; :Animation,ToastMessage") },
		{ "Prefabs/UI/IconicItem", r => {
			Spec(r, ":Image; Icon:Image; Arrow:Image; Text:Text; Badge:BadgedButton; Badge/Label:Text; Badge/Icon:Image; Badge/Badge:Image; Badge/Badge/Text:Text; :ListItem");
			r.GetComponent<ListItem>().dragObject = r.transform.Find("Icon").gameObject;
		} },
		{ "Prefabs/UI/FloatingPanel", r => Spec(r, "Frame/DropTarget; PieSlice/Regular:MaskedImage; PieSlice/Small:MaskedImage; PieSlice/PageSwitch:Button; " +
			"Panel; SidePanel; TopPanel; BottomPanel; List:PieSliceList") },
	};

	// Prefabs by the type the last part of their path names: "path:Component,Component; path; ..." (an
	// empty path is the root), from Placeholders.txt next to the program.
	static Dictionary<string, string> _specs;

	static Dictionary<string, string> Specs()
	{
		if (_specs != null) return _specs;
		_specs = new Dictionary<string, string>();
		foreach (string line in System.IO.File.ReadAllLines(System.IO.Path.Combine(AppContext.BaseDirectory, "Placeholders.txt")))
		{
			int eq = line.IndexOf('=');
			if (line.StartsWith("#") || eq < 0) continue;
			_specs[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
		}
		return _specs;
	}

	// Building models by building type.
	static readonly Dictionary<string, Action<GameObject>> _models = new Dictionary<string, Action<GameObject>>
	{
		{ "Silo", m => Spec(m, "Model/Indicator/Green; Model/Indicator/Yellow") },
		{ "Barn", m => Spec(m, "Model/WingLeft/Wing; Model/WingRight/Wing") },
		{ "FishingStorage", m => Spec(m, "Model/LidWrapper") },
		{ "Well", m => Spec(m, "Model/Well/WellWater; Model/WaterSplash/Particles:ParticleSystem") },
		{ "Fisherman", m => Spec(m, "SpawnPoint/Product") },
		{ "Tractor", m => Spec(m, "Harvester; :Rigidbody,TractorController") },
		{ "Boat", m => {
			Spec(m, "Model:Animator,AnimatorEventListener; RodAnchor; BaitAnchor; :Rigidbody,Buoyancy,FishingController,FishingBoat");
			Field(m.GetComponent<FishingBoat>(), "_rodAnchor", m.transform.Find("RodAnchor"));
			Field(m.GetComponent<FishingBoat>(), "_baitAnchor", m.transform.Find("BaitAnchor"));
		} },
	};

	public static GameObject Make(string path)
	{
		string name = path.Substring(path.LastIndexOf('/') + 1);
		bool ui = path.StartsWith("Prefabs/UI/", StringComparison.OrdinalIgnoreCase) || path == "Prefabs/LoaderCanvas";
		GameObject root = Root(name, ui);
		Type type = GameType(name);
		Action<GameObject> build;
		string spec;
		Match model = BuildingModel.Match(path);
		if (_paths.TryGetValue(path, out build)) build(root);
		else if (model.Success) Model(root, model.Groups[1].Value, model.Groups[2].Value == "Level" ? int.Parse(model.Groups[3].Value) : -1);
		else if (ui)
		{
			// A panel's own component is added by UIController.CreatePanel.
			if (Specs().TryGetValue(name, out spec)) Spec(root, spec);
			else if (type != null && typeof(Panel).IsAssignableFrom(type)) Spec(root, "Wrapper/CloseButton:Button");
			foreach (KeyValuePair<Type, string> b in _bases)
				if (type != null && b.Key.IsAssignableFrom(type)) Spec(root, b.Value);
			if (type != null && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !typeof(Panel).IsAssignableFrom(type)) Obj(root, "", type);
		}
		else if (Particles.IsMatch(path)) Spec(root, ":ParticleSystem; Particles:ParticleSystem");
		else if (path.StartsWith("Prefabs/Animals/Toys/")) Spec(root, "Body:MeshRenderer; :Rigidbody,BoxCollider");
		else if (type != null && typeof(Animal).IsAssignableFrom(type) && !type.IsAbstract) Animal(root, type);
		else if (type != null && typeof(FishingRod).IsAssignableFrom(type)) Rod(root);
		else if (_types.TryGetValue(name, out build)) build(root);
		else if (type != null && typeof(Building).IsAssignableFrom(type)) NewBuilding(root, type);
		else if (Specs().TryGetValue(name, out spec)) Spec(root, spec);
		if (!ui && type != null && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) Obj(root, "", type);
		if (ui) Obj(root, "", typeof(CanvasGroup), typeof(Animator));
		// An input field shows its text and a placeholder in two child texts.
		foreach (InputField input in root.GetComponentsInChildren<InputField>(true))
		{
			input.textComponent = Add<Text>(input.gameObject, "Text");
			input.placeholder = Add<Text>(input.gameObject, "Placeholder");
		}
		Serialized(root);
		Engine.RegisterPrefab(path, root);
		root.SetActive(true);
		return root;
	}

	// What the base classes of a UI prefab's type read.
	static readonly KeyValuePair<Type, string>[] _bases =
	{
		new KeyValuePair<Type, string>(typeof(Panel), "Wrapper/Title:Text"),
		new KeyValuePair<Type, string>(typeof(TabbedPanel), ":CheckableButtonGroup; Wrapper/Header/Title:Text; Wrapper/Content"),
		new KeyValuePair<Type, string>(typeof(TextInputView), "InputField:InputField"),
	};

	// Other prefabs by the last part of their path.
	static readonly Dictionary<string, Action<GameObject>> _types = new Dictionary<string, Action<GameObject>>
	{
		{ "NPCVehicle", NpcVehicle },
		{ "NPCVehicle2", NpcVehicle },
		{ "NPCVehicle3", NpcVehicle },
	};

	static Type GameType(string name)
	{
		return typeof(GameController).Assembly.GetType(name);
	}

	/// <summary>
	/// Builds the children a spec names under root: "path:Component,Component; path; ...".
	/// Components are the game's own or the engine's (UnityEngine, UnityEngine.UI, TMPro).
	/// </summary>
	public static void Spec(GameObject root, string spec)
	{
		foreach (string entry in spec.Split(';'))
		{
			string e = entry.Trim();
			if (e.Length == 0) continue;
			int colon = e.IndexOf(':');
			string path = colon < 0 ? e : e.Substring(0, colon);
			List<Type> types = new List<Type>();
			if (colon >= 0)
				foreach (string t in e.Substring(colon + 1).Split(','))
				{
					Type c = ComponentType(t.Trim());
					// A button or toggle shows through an image.
					if (typeof(Selectable).IsAssignableFrom(c) && !types.Contains(typeof(Image))) types.Add(typeof(Image));
					types.Add(c);
				}
			GameObject go = Obj(root, path, types.ToArray());
			Text text = go.GetComponent<Text>();
			if (text != null && text.text == null) text.text = "";
		}
	}

	static Type ComponentType(string name)
	{
		Type t = GameType(name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name) ?? typeof(Image).Assembly.GetType("UnityEngine.UI." + name)
			?? typeof(Animator).Assembly.GetType("UnityEngine." + name) ?? typeof(TMPro.TextMeshProUGUI).Assembly.GetType("TMPro." + name);
		if (t == null) throw new ArgumentException("no component type " + name);
		return t;
	}

	// A building's model: tagged Building, with a Shadow, a body with a renderer and a collider; at
	// level 0 it is the ruin the player repairs.
	public static void Model(GameObject root, string type, int level)
	{
		root.tag = "Building";
		root.layer = LayerMask.NameToLayer("Buildings");
		if (level == 0) Obj(root, "", typeof(AbandonedBuilding));
		Obj(root, "Shadow");
		Obj(root, "Body", typeof(MeshRenderer)).Box(4, 3, 4);
		Action<GameObject> build;
		if (_models.TryGetValue(type, out build)) build(root);
	}

	// A building placed from the shop: its construction and, for a production building, its
	// production controller; the model comes by level like those of the scene.
	static void NewBuilding(GameObject root, Type type)
	{
		Obj(root, "", typeof(BuildingConstructionController));
		Type production = GameType(type.Name + "ProductionController")
			?? (typeof(QueuedProductionBuilding).IsAssignableFrom(type) ? typeof(QueuedProductionController)
			: typeof(ProductionBuilding).IsAssignableFrom(type) ? typeof(BuildingProductionController) : null);
		if (production != null) Obj(root, "", production);
		root.Box(4, 3, 4).Layer("Buildings");
	}

	// A fishing rod: its rope from the tip down to the bait.
	static void Rod(GameObject root)
	{
		RopeControllerRealistic rope = Obj(root, "Rope", typeof(LineRenderer), typeof(RopeControllerRealistic)).GetComponent<RopeControllerRealistic>();
		rope.whatTheRopeIsConnectedTo = Obj(root, "Tip").transform;
		rope.whatIsHangingFromTheRope = Obj(root, "Bait").transform;
		rope.lineRenderer = rope.GetComponent<LineRenderer>();
		Obj(root, "", typeof(FishingRodComponent));
	}

	static void NpcVehicle(GameObject root)
	{
		Spec(root, "Body:MeshRenderer; Shadow; :Rigidbody,NPCVehicleMovementController,NPCVehicle");
		root.Box(2, 2, 4).Layer("Vehicle");
	}

	// An animal: its model with an animator, a renderer and the wearable places, a shadow, its
	// movement and, for a pet, the controller of its behaviour.
	static void Animal(GameObject root, Type type)
	{
		root.tag = "Animal";
		root.layer = LayerMask.NameToLayer("Animals");
		Spec(root, "Model:Animator; Model/Body:SkinnedMeshRenderer; Model/Glasses:Animator; Model/Hat:Animator; Shadow; SleepingParticles:ParticleSystem; SelfiePoint");
		Type movement = typeof(Pet).IsAssignableFrom(type) ? typeof(PetMovementController) : GameType(type.Name + "MovementController") ?? typeof(AnimalMovementController);
		Obj(root, "", typeof(Rigidbody), movement).Box(1, 1, 1);
		Type controller = GameType(type.Name + "Controller");
		if (controller != null && typeof(PetController).IsAssignableFrom(controller))
			Obj(root, "Controller", typeof(SphereCollider), controller);
		string spec;
		if (Specs().TryGetValue(type.Name, out spec)) Spec(root, spec);
		Obj(root, "", type);
	}
}
