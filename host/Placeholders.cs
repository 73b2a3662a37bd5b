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
			// Its width is the width of the swipe it makes across the map (tree and animal panels):
			// a finger's width there, less than a tree.
			((RectTransform)r.transform).sizeDelta = new Vector2(1f, 1f);
		} },
		// The content of an animal's panel; its tabs in the order of the panel's action categories.
		{ "Prefabs/UI/Floating/AnimalPanelContent", r => AnimalContent(r, "ActionSwitch/Feed:CheckableButton; ActionSwitch/Feed/Icon:Image; HelpButton:Button; " +
			"StatusBar/Idle/Text:Text; StatusBar/Product/Image:Image; StatusBar/ProgressBar:ProgressBar; StatusBar/ProgressBar/Text:Text; " +
			"StatusBar/RushButton/Button/Background/Image:Image; StatusBar/RushButton/Button/Background/Text:Text; StatusBar/RushButton/Button:Button; StatusBar/RushButton:RushButton",
			"ActionSwitch/Feed", "ActionSwitch/Hats", "ActionSwitch/Glasses") },
		{ "Prefabs/UI/Floating/PetPanelContent", r => AnimalContent(r, "FunStatus:CheckableButton,ProgressButton; FunStatus/Image:Image; FunStatus/Text:Text; FeedStatus:CheckableButton,ProgressButton; FeedStatus/Image:Image; FeedStatus/Text:Text; " +
			"HealthStatus:CheckableButton,ProgressButton; HealthStatus/Image:Image; HealthStatus/Text:Text; EnergyStatus:CheckableButton,ProgressButton; EnergyStatus/Image:Image; EnergyStatus/Text:Text",
			"ActionSwitch/Hats", "ActionSwitch/Glasses", "FunStatus", "FeedStatus", "HealthStatus", "EnergyStatus") },
		// The diary's book shows one page a side.
		{ "Prefabs/UI/FarmersDiary/FarmersDiaryPanel", r => {
			Spec(r, Specs()["FarmersDiaryPanel"]);
			Book book = r.GetComponentInChildren<Book>(true);
			Field(book, "_rows", 1);
			Field(book, "_columns", 1);
		} },
		// The frame shows the object in the panel's middle; the slice of actions lies to its left, so
		// an action is dragged out rightwards onto the object.
		{ "Prefabs/UI/FloatingPanel", r => {
			Spec(r, "Frame/DropTarget; PieSlice/Regular:MaskedImage; PieSlice/Small:MaskedImage; PieSlice/PageSwitch:Button; " +
				"Panel; SidePanel; TopPanel; BottomPanel; List:PieSliceList");
			r.transform.Find("PieSlice").localPosition = r.transform.Find("List").localPosition = new Vector3(-300f, 0f, 0f);
		} },
		// Its views find the panel in their Awake, so it carries its component; a product row of the
		// order's info and a view of each of the board's nine slots.
		{ "Prefabs/UI/OrdersBoard/OrdersBoardPanel", r => {
			Spec(r, Specs()["OrdersBoardPanel"]);
			Spec(Obj(r, "Wrapper/Info/OrderInfoPanel"), Specs()["OrderInfoPanel"]);
			Spec(Obj(r, "Wrapper/Info/NoOrderInfoPanel"), Specs()["NoOrderInfoPanel"]);
			for (int i = 0; i < OrdersGenerator.TRUCK_ORDER_ITEMS_MAX; i++) Spec(Obj(r, "Wrapper/Info/OrderInfoPanel/Products/Product" + i), Specs()["OrderProduct"]);
			for (int i = 0; i < 9; i++) Spec(Obj(r, "Wrapper/OrdersPanel/Order" + i), Specs()["OrderView"]);
		} },
		// Its tabs follow Shop.MAIN_CATEGORIES and, on the category panel, Shop.DECORATION_CATEGORIES;
		// the list is a scroll view that can be locked while an item is dragged out onto the map.
		{ "Prefabs/UI/ShopPanel", r => {
			Spec(r, ":TabGroup; Panel/CategoryPanel:TabGroup; Panel/ListView:DragObjectList; Panel/ListView/Viewport/Content:RecyclerLayout; CloseButton:Button");
			foreach (string tab in new[] { "Tabs/Buildings", "InactiveTabs/Animals", "InactiveTabs/Decorations" }) Badged(r, tab);
			foreach (string tab in new[] { "Tabs/Plants", "InactiveTabs/PathsFences", "InactiveTabs/Miscellaneous", "InactiveTabs/PetHouses" }) Badged(Obj(r, "Panel/CategoryPanel"), tab);
			// The list runs down the whole panel, so every row of a category is on screen.
			foreach (string part in new[] { "Panel", "Panel/ListView", "Panel/ListView/Viewport" }) Fill(r.transform.Find(part));
		} },
		// A row of the shop: the item's picture is what the player drags out onto the map.
		{ "Prefabs/UI/ShopItem", r => {
			Spec(r, ":Image,Button,ListItem; Avatar/Image:Image,Shadow,ButtonTransitionAnimator; Description/Name:Text; Description/Description:Text; " +
				"Description/Price:Text; Description/PriceIcon:Image; Description/Stored:Text; Description/StoredIcon:Image; Description/Used:Text; " +
				"Description/UnlockLabel:Text; UnlockBadge:Image; Status/Padlock:Image; Status/Arrow:Image");
			r.GetComponent<ListItem>().dragObject = r.transform.Find("Avatar").gameObject;
		} },
		// The fishing book shows one fish a page (the panel opens the page of a fish by its index).
		{ "Prefabs/UI/Fishing/FishingBookPanel", r => {
			Spec(r, Specs()["FishingBookPanel"]);
			Book book = r.GetComponentInChildren<Book>(true);
			typeof(Book).GetField("_rows", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(book, 1);
			typeof(Book).GetField("_columns", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(book, 1);
		} },
		// A fishing sector's panel: a toggle a fish of the sector (FishingSector max level), its picture a button.
		{ "Prefabs/UI/Floating/FishingSectorInfoPanelContent", r => {
			Spec(r, Specs()["ProductionBuildingPanelContent"] + "; Fish:ToggleBar; StatusBar/Capacity:ProgressBar; StatusBar/Capacity/Text:Text");
			for (int i = 0; i < 5; i++)
			{
				Spec(r, "Fish/Fish" + i + ":Toggle; Fish/Fish" + i + "/Image:Button");
				r.transform.Find("Fish/Fish" + i).GetComponent<Toggle>().graphic = r.transform.Find("Fish/Fish" + i + "/Image").GetComponent<Image>();
			}
		} },
		// A thrown net: its model in place (the net, its throw animated), a mesh for each kind of net.
		{ "Prefabs/Buildings/FishingNet/FishingNet", r => {
			NewBuilding(r, typeof(FishingNet));
			Model(Obj(r, "FishingNetLevel1"), "FishingNet", 1);
			Spec(r, "FishingNetLevel1/Net:Animator,MeshFilter");
			Field(Obj(r, "", typeof(FishingNet)).GetComponent<FishingNet>(), "_netMeshes", Array.ConvertAll(new[] { "RegularNet", "ProfessionalNet", "MagicNet" }, n => new Mesh { name = n }));
		} },
		// The train's panel with a view a wagon.
		{ "Prefabs/UI/TrainStation/TrainStationPanel", r => {
			Spec(r, Specs()["TrainStationPanel"]);
			for (int i = 0; i < 6; i++) Spec(Obj(r, "Wrapper/OrdersPanel/Wagon" + i), Specs()["TrainWagonView"]);
		} },
		// The notifications tab waits hidden until it is chosen: its toggles come a frame after it wakes.
		{ "Prefabs/UI/Settings/SettingsView", r => {
			Spec(r, Specs()["SettingsView"] + "; :SettingsView");
			GameObject notifications = Obj(r, "Content/NotificationsPanel");
			Spec(notifications, Specs()["NotificationsPanel"]);
			notifications.SetActive(false);
		} },
		// The social panel's tabs in the order of its TAB_ constants; it holds three of them in its fields.
		{ "Prefabs/UI/Social/SocialPanel", r => {
			Spec(r, ":TabGroup; Wrapper/Content; Wrapper/Header/Title:Text; Wrapper/CloseButton:Button");
			string[] tabs = { "Tabs/Facebook", "InactiveTabs/Global", "InactiveTabs/Likes", "InactiveTabs/Medals" };
			foreach (string tab in tabs) Badged(r, tab);
			SocialPanel panel = Obj(r, "", typeof(SocialPanel)).GetComponent<SocialPanel>();
			Field(panel, "_facebookButton", r.transform.Find(tabs[0]).GetComponent<BadgedButton>());
			Field(panel, "_likesButton", r.transform.Find(tabs[2]).GetComponent<BadgedButton>());
			Field(panel, "_medalsButton", r.transform.Find(tabs[3]).GetComponent<BadgedButton>());
		} },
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
		{ "Barn", m => Spec(m, ":Animator; Model/WingLeft/Wing; Model/WingRight/Wing") },
		{ "FishingStorage", m => Spec(m, "Model/LidWrapper") },
		{ "Well", m => Spec(m, "Model:Animator; Model/Well/WellWater; Model/WaterSplash/Particles:ParticleSystem") },
		{ "Fisherman", m => Spec(m, "SpawnPoint/Product") },
		// A flat field: its two grounds, the anchor of the growing crop, a body the swipe tools hit.
		{ "Field", m => { Spec(m, "GroundPlowed; GroundUnplowed; Crop"); m.transform.Find("Body").gameObject.Box(3, 0.5f, 3).Layer("Crops"); } },
		{ "Tractor", m => Spec(m, "Harvester; :Rigidbody,TractorController") },
		{ "Boat", m => {
			Spec(m, "Model:Animator,AnimatorEventListener; RodAnchor; BaitAnchor; FishCatch:Animator; FishCatch/Wrapper; Engine; Particles:ParticleSystem; :Rigidbody,Buoyancy,FishingController,FishingBoat");
			Field(m.GetComponent<FishingBoat>(), "_fishCatchAnimator", m.transform.Find("FishCatch").GetComponent<Animator>());
			Field(m.GetComponent<FishingBoat>(), "_engine", m.transform.Find("Engine"));
			Field(m.GetComponent<FishingBoat>(), "_rodAnchor", m.transform.Find("RodAnchor"));
			Field(m.GetComponent<FishingBoat>(), "_baitAnchor", m.transform.Find("BaitAnchor"));
		} },
	};

	public static GameObject Make(string path)
	{
		string name = path.Substring(path.LastIndexOf('/') + 1);
		bool ui = path.StartsWith("Prefabs/UI/", StringComparison.OrdinalIgnoreCase) || path == "Prefabs/LoaderCanvas";
		GameObject root = Root(name, ui);
		Type type;
		if (!path.StartsWith("Prefabs/Animals/") || !_wildAnimals.TryGetValue(name, out type)) type = GameType(name);
		Action<GameObject> build;
		string spec;
		Match model = BuildingModel.Match(path);
		if (_paths.TryGetValue(path, out build)) build(root);
		else if (model.Success && model.Groups[2].Value == "Stage") Stage(root, model.Groups[1].Value);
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
		else if (path.StartsWith("Prefabs/Products/")) Product(root, name);
		else if (type != null && typeof(Animal).IsAssignableFrom(type) && !type.IsAbstract) Animal(root, type);
		else if (type != null && typeof(FishingRod).IsAssignableFrom(type)) Rod(root);
		else if ((type != null && typeof(Fish).IsAssignableFrom(type)) || name == "GenericFish") FishModel(root);
		else if (type != null && typeof(Obstacle).IsAssignableFrom(type) && !type.IsAbstract) Obstacle(root, type);
		else if (type != null && typeof(BasePathDecoration).IsAssignableFrom(type) && !type.IsAbstract) PathPiece(root, type);
		// A decoration stands on one sector of the map.
		else if (type != null && typeof(Decoration).IsAssignableFrom(type) && !type.IsAbstract)
		{
			root.Box(Map.SECTOR_SIZE, 1, Map.SECTOR_SIZE);
			// One that draws birds holds the place a bird perches on, on top of it.
			if (type.GetMethod("AttractsBirds").DeclaringType != typeof(Decoration)) Obj(root, "Model/SpawnPoint").transform.localPosition = new Vector3(0f, 0.5f, 0f);
		}
		else if (_types.TryGetValue(name, out build)) build(root);
		else if (type != null && typeof(Building).IsAssignableFrom(type)) NewBuilding(root, type);
		else if (Specs().TryGetValue(name, out spec)) Spec(root, spec);
		if (!ui && type != null && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) Obj(root, "", type);
		if (ui) Obj(root, "", typeof(CanvasGroup), typeof(Animator));
		// A panel covers the canvas it is shown on.
		if (type != null && typeof(Panel).IsAssignableFrom(type) && !type.IsAbstract) Fill(root.transform);
		// An input field shows its text and a placeholder in two child texts.
		foreach (InputField input in root.GetComponentsInChildren<InputField>(true))
		{
			input.textComponent = Add<Text>(input.gameObject, "Text");
			input.placeholder = Add<Text>(input.gameObject, "Placeholder");
		}
		// A scroll view moves the content inside its viewport.
		foreach (ScrollRect scroll in root.GetComponentsInChildren<ScrollRect>(true))
			if (scroll.content == null) scroll.content = Obj(scroll.gameObject, "Viewport/Content").transform as RectTransform;
		// A speaking visitor's text goes with the image of the visitor beside it.
		foreach (TextSpeechAnimator speech in root.GetComponentsInChildren<TextSpeechAnimator>(true))
			if (speech.image == null && speech.transform.Find("Image") != null) speech.image = speech.transform.Find("Image").GetComponent<Image>();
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

	// The wild animals the wildlife spawns under names of their own: kinds of water bird, butterfly colours.
	static readonly Dictionary<string, Type> _wildAnimals = new Dictionary<string, Type>
	{
		{ "Duck", typeof(WaterBird) }, { "Swan", typeof(WaterBird) },
		{ "ButterflyRed", typeof(Butterfly) }, { "ButterflyBlue", typeof(Butterfly) }, { "ButterflyWhite", typeof(Butterfly) },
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
			// The prefab's serialized target graphic, there before any Awake (a parent's OnEnable may read it first).
			foreach (Selectable s in go.GetComponents<Selectable>()) if (s.targetGraphic == null) s.targetGraphic = go.GetComponent<Image>();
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
		// A queued production building animates its product out of the model's product node.
		Type building = GameType(type);
		if (level > 0 && building != null && typeof(QueuedProductionBuilding).IsAssignableFrom(building) && root.GetComponentInChildren<Animator>() == null)
			Spec(root, "Model:Animator; Model/Product");
	}

	// A growth stage: a field's crop is a mesh; a fruit tree's is a tree whose grown stage holds
	// the three places its fruits hang in, inside the tree's bounds (FruitTree.GetBounds).
	static void Stage(GameObject root, string type)
	{
		if (!typeof(FruitTree).IsAssignableFrom(GameType(type)))
		{
			Spec(root, "Body:MeshRenderer");
			return;
		}
		Spec(root, "Model:Animator; Model/Body:MeshRenderer; Leaves:ParticleSystem; Shadow; :Tree");
		for (int i = 0; i < 3; i++) Obj(root, "Model/SpawnPoints/Point" + i).transform.localPosition = new Vector3(0.25f * (i - 1), 0.4f, 0f);
	}

	// A product on the map: its model, and a body that falls and is hit; a fruit hangs where the
	// harvest swipe looks for crops.
	static void Product(GameObject root, string type)
	{
		Spec(root, "Model:Animator; Model/Body:MeshRenderer; :Rigidbody");
		bool fruit = typeof(Fruit).IsAssignableFrom(GameType(type));
		root.Box(fruit ? 0.2f : 0.4f, fruit ? 0.2f : 0.4f, fruit ? 0.2f : 0.4f);
		if (fruit) root.Layer("Crops");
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

	// An obstacle (Prefabs/Scene/<Type>, also laid out on the farm by the scene): a body on the
	// Obstacles layer, the model its clearing hides, and for a tree what sways and drops leaves and
	// the place a bird perches on, at the top of its crown.
	public static GameObject Obstacle(GameObject root, Type type)
	{
		if (typeof(TreeObstacle).IsAssignableFrom(type))
		{
			Spec(root.Box(2, 4, 2), "Model:Animator,MeshRenderer; Model/SpawnPoint; Leaves:ParticleSystem; Shadow; :Tree");
			root.transform.Find("Model/SpawnPoint").localPosition = new Vector3(0f, 2f, 0f);
		}
		else if (typeof(AreaForSale).IsAssignableFrom(type)) root.Box(8, 1, 8);
		else Spec(root.Box(2, 1, 2), "Model:MeshRenderer; Shadow");
		return Obj(root.Layer("Obstacles"), "", type);
	}

	// A path or fence piece: a mesh for each shape its neighbours give it (11 path shapes, 4 fence
	// shapes), the filter that shows one, its body and, for a fence, the second body of a corner and
	// the shadow place of each shape.
	static void PathPiece(GameObject root, Type type)
	{
		bool fence = typeof(FenceDecoration).IsAssignableFrom(type);
		Spec(root, "Model:MeshFilter,MeshRenderer; " + (fence ? "Shadow0; Shadow1; Shadow2; Shadow3" : "Shadow"));
		root.Box(1.5f, 0.1f, 1.5f);
		if (fence) root.AddComponent<BoxCollider>();
		Mesh[] variants = new Mesh[fence ? 4 : 11];
		for (int i = 0; i < variants.Length; i++)
			variants[i] = new Mesh { name = type.Name + i, bounds = new Bounds(new Vector3(0f, fence ? 0.5f : 0.05f, 0f), new Vector3(1.5f, fence ? 1f : 0.1f, 1.5f)) };
		Field(Obj(root, "", type).GetComponent(type), "_variants", variants);
	}

	// A fishing rod: its rope from the tip down to the bait.
	static void Rod(GameObject root)
	{
		RopeControllerRealistic rope = Obj(root, "Rope", typeof(LineRenderer), typeof(RopeControllerRealistic)).GetComponent<RopeControllerRealistic>();
		rope.whatTheRopeIsConnectedTo = Obj(root, "Tip").transform;
		rope.whatIsHangingFromTheRope = Obj(root, "Bait").transform;
		rope.lineRenderer = rope.GetComponent<LineRenderer>();
		Field(Obj(root, "", typeof(FishingRodComponent)).GetComponent<FishingRodComponent>(), "_bait", rope.whatIsHangingFromTheRope);
	}

	// A fish in the water: its model's material is what its panic swimming changes.
	static void FishModel(GameObject root)
	{
		Obj(root, "Model", typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Fish"));
		Obj(root, "", typeof(Rigidbody), typeof(FishMovementController));
	}

	static void AnimalContent(GameObject root, string spec, params string[] tabs)
	{
		Spec(root, "Name:InputField; Hearts:ToggleBar; ActionSwitch/Hats:CheckableButton; ActionSwitch/Hats/Icon:Image; ActionSwitch/Glasses:CheckableButton; ActionSwitch/Glasses/Icon:Image; " + spec);
		Field(Add<CheckableButtonGroup>(root, ""), "_group", new List<CheckableButton>(Array.ConvertAll(tabs, t => root.transform.Find(t).GetComponent<CheckableButton>())));
	}

	static void NpcVehicle(GameObject root)
	{
		Spec(root, "Body:MeshRenderer; Shadow; :Rigidbody,NPCVehicleMovementController,NPCVehicle");
		root.Box(2, 2, 4).Layer("Vehicle");
	}

	// An animal: its model with an animator, a renderer and the wearable places, a shadow, its
	// movement and, for a pet, the controller of its behaviour.
	public static void Animal(GameObject root, Type type)
	{
		root.tag = "Animal";
		root.layer = LayerMask.NameToLayer("Animals");
		Spec(root, "Model:Animator; Model/Body:SkinnedMeshRenderer; Model/Glasses:Animator; Model/Hat:Animator; Shadow; SleepingParticles:ParticleSystem; SelfiePoint");
		// The body is a metre high and wide: the animal's size comes from it.
		root.transform.Find("Model/Body").GetComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh { bounds = new Bounds(new Vector3(0f, 0.5f, 0f), Vector3.one) };
		// A bird or butterfly flies: its body is moved by its flight, not by gravity.
		bool flies = typeof(Bird).IsAssignableFrom(type) || typeof(Butterfly).IsAssignableFrom(type);
		Type movement = typeof(Pet).IsAssignableFrom(type) ? typeof(PetMovementController) : flies ? typeof(FlyingMovementController)
			: GameType(type.Name + "MovementController") ?? typeof(AnimalMovementController);
		Obj(root, "", typeof(Rigidbody), movement).Box(1, 1, 1).GetComponent<Rigidbody>().isKinematic = flies;
		Type controller = GameType(type.Name + "Controller");
		if (controller != null && typeof(PetController).IsAssignableFrom(controller))
			Obj(root, "Controller", typeof(SphereCollider), controller);
		string spec;
		if (Specs().TryGetValue(type.Name, out spec)) Spec(root, spec);
		Obj(root, "", type);
		// Where worn hats and glasses go, and a pet's mouth for its crumbs.
		Component animal = root.GetComponent(type);
		if (animal is FarmAnimal)
		{
			Field(animal, "glassesLocation", root.transform.Find("Model/Glasses"));
			Field(animal, "hatLocation", root.transform.Find("Model/Hat"));
		}
		if (animal is Pet) Field(animal, "mouth", Obj(root, "Model/Mouth").transform);
		// A water bird's panic changes the material of its model; the ground is what it does not sail into.
		if (animal is WaterBird)
		{
			root.GetComponentInChildren<MeshRenderer>(true).sharedMaterial = new Material(Shader.Find("WaterBird"));
			Field(root.GetComponent<AnimalMovementController>(), "_collisionMask", (LayerMask)LayerMask.GetMask("Ground"));
		}
	}
}
