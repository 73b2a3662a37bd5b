using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Wenzil.Console;
using static Make;

/// <summary>
/// Builds in code the two scenes of the game: the loading scene and the farm, with the objects
/// the scripts look up, named as they name them and carrying the components they fetch. Art stays
/// blank. Roots are built inactive and woken in scene order, the GameController first.
/// </summary>
public static class SceneBuilder
{
	static readonly List<GameObject> _roots = new List<GameObject>();

	static GameObject R(string name, bool ui = false)
	{
		GameObject go = Root(name, ui);
		_roots.Add(go);
		return go;
	}

	static void Wake()
	{
		foreach (GameObject go in _roots) Serialized(go);
		foreach (GameObject go in _roots) go.SetActive(true);
		_roots.Clear();
	}

	public static void BuildLoadScene()
	{
		LoaderCanvas(R("LoaderCanvas", true));
		Obj(R("LanguageSetter"), "", typeof(LanguageSetter));
		Wake();
	}

	/// <summary>
	/// The loading screen (also the prefab Prefabs/LoaderCanvas): a canvas with the Loader and
	/// its progress bar.
	/// </summary>
	public static void LoaderCanvas(GameObject root)
	{
		Obj(root, "", typeof(Canvas));
		Obj(root, "Loader", typeof(Loader));
		Label(root, "Loader/ProgressBar/Text", "0");
		Obj(root, "Loader/ProgressBar", typeof(ProgressBar));
	}

	public static void BuildFarm()
	{
		GameControllerObject(R("GameController"));
		MainCamera(R("Main Camera"));
		Obj(R("Directional Light"), "", typeof(Light));
		Obj(R("EventSystem"), "", typeof(EventSystem), typeof(InputModule));
		Obj(R("UIController"), "", typeof(UIController), typeof(HUDItemAnimator));
		Obj(R("SoundManager"), "", typeof(AudioSource), typeof(SoundManager));
		// The rewarded-video gate the ad callers reach through AdManager.instance.
		Obj(R("AdManager"), "", typeof(AdManager));
		DynamicResourcesObject(R("DynamicResources"));
		Canvas(R("Canvas", true));
		Canvas3D(R("Canvas3D", true));
		PlayArea(R("PlayArea"));
		Board(R("Board"));
		Buildings(R("Buildings"));
		Objects(R("Objects"));
		Lake(R("Lake"));
		City(R("City"));
		Obstacles(R("Obstacles"));
		WildLife(R("WildLifeController"));
		Waypoints();
		OrderRoads();
		if (Loader.demoMode) DemoFarm();
		Wake();
		if (Loader.demoMode) PlaceDemoObjects();
	}

	// The showcase farm DemoMode works on (scene 2): fields sown with their default crop, fruit
	// trees, animal buildings with their producing animals (children tagged Animal), the pets and
	// the workshop the tractor is parked by.
	static void DemoFarm()
	{
		GameObject buildings = Built("Buildings"), map = Built("PlayArea");
		int[] crops = { 0, 1, 4 };
		for (int i = 0; i < crops.Length; i++)
			Building(buildings, "DemoField" + i, typeof(Field), typeof(BuildingProductionController), 1).At(15 + 5 * i, 0, 0).GetComponent<Field>().defaultTypeIndex = crops[i];
		Building(buildings, "AppleTree", typeof(AppleTree), typeof(BuildingProductionController), 1).At(15, 0, -5);
		Building(buildings, "CherryTree", typeof(CherryTree), typeof(BuildingProductionController), 1).At(18, 0, -5);
		Type[][] pens = { new[] { typeof(Henhouse), typeof(Chicken) }, new[] { typeof(Cowshed), typeof(Cow) } };
		for (int p = 0; p < pens.Length; p++)
		{
			GameObject pen = Building(buildings, pens[p][0].Name, pens[p][0], null, 1).At(30 + 5 * p, 0, 0);
			for (int i = 0; i < 2; i++) Placeholders.Animal(Obj(pen, pens[p][1].Name + i).At(29.5f + 5 * p + i, 0, 0), pens[p][1]);
		}
		Placeholders.Animal(Obj(map, "Dog").At(5, 0, 5), typeof(Dog));
		Placeholders.Animal(Obj(map, "Cat").At(7, 0, 5), typeof(Cat));
		Obj(map, "Workshop", typeof(Workshop)).At(5, 0, 10).Box(Map.SECTOR_SIZE, 1, Map.SECTOR_SIZE);
	}

	// Once awake, the scene's pets and decorations are placed on the map as those of a saved farm
	// are when read (ES2UserType_Pet, ES2UserType_Decoration); its buildings place themselves.
	static void PlaceDemoObjects()
	{
		foreach (MapObject o in GameObject.Find("/PlayArea").GetComponentsInChildren<MapObject>()) o.OnBeforeMapPlace();
	}

	static void GameControllerObject(GameObject go)
	{
		Obj(go, "", typeof(GameController), typeof(DutyController), typeof(Quests), typeof(TimeLimitedOffersManager),
			typeof(DailyRewards), typeof(StoreInventory), typeof(PooController), typeof(Notifications), typeof(GameSettings),
			typeof(TrafficController), typeof(WeatherController), typeof(Backend));
	}

	static void MainCamera(GameObject go)
	{
		go.tag = "MainCamera";
		go.At(0, 30, -30).transform.rotation = Quaternion.Euler(45, 0, 0);
		Obj(go, "", typeof(Camera), typeof(AudioListener), typeof(CameraController));
		// The frame counter the console's fps command toggles; off until then.
		Obj(go, "", typeof(FPSCounter)).GetComponent<FPSCounter>().enabled = false;
	}

	// Its inspector fields are art (sprites, materials, shaders, fonts); each gets a blank asset.
	static void DynamicResourcesObject(GameObject go)
	{
		DynamicResources res = Add<DynamicResources>(go, "");
		Serialized(go);
		foreach (System.Reflection.FieldInfo f in typeof(DynamicResources).GetFields())
			if (f.FieldType == typeof(Material)) f.SetValue(res, new Material(Shader.Find(f.Name)) { name = f.Name });
			else if (f.FieldType == typeof(Shader)) f.SetValue(res, Shader.Find(f.Name));
			else if (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)) f.SetValue(res, Resources.Load(f.Name, f.FieldType));
			else if (f.FieldType == typeof(DynamicResources.TMPAsset))
				f.SetValue(res, new DynamicResources.TMPAsset { font = Resources.Load<TMPro.TMP_FontAsset>(f.Name), outlineMaterial = new Material(Shader.Find(f.Name + "Outline")) });
	}

	static void Canvas(GameObject go)
	{
		Obj(go, "", typeof(Canvas));
		// A screen-space canvas covers the screen.
		RectTransform rt = (RectTransform)go.transform;
		rt.sizeDelta = new Vector2(Screen.width, Screen.height);
		rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		VehiclePanel(Obj(go, "TractorInputPanel"));
		GameObject fishing = VehiclePanel(Obj(go, "FishingInputPanel"));
		Button(fishing, "FishingButton");
		Obj(fishing, "FishingRodInput/Slider", typeof(Slider), typeof(VelocitySlider));
		Obj(fishing, "FishingRodInput/ProgressBar/Background", typeof(Image));
		// The band of the rod's catchability inside the resistance bar.
		Fill(Obj(fishing, "FishingRodInput/ProgressBar/Background/Band", typeof(Image)).transform);
		Obj(fishing, "FishingRodInput/ProgressBar", typeof(ProgressBar));
		Obj(fishing, "FishingRodInput/CatchBar", typeof(Image), typeof(ProgressButton));
		Obj(fishing, "CatchIndicator", typeof(ProgressBar));
		Obj(fishing, "", typeof(Animator));
		Obj(go, "IntroImage", typeof(Image), typeof(IntroImageFadeInOutEffect)).SetActive(false);
		Obj(go, "Dim", typeof(Image), typeof(CanvasDim));
		Obj(go, "Console", typeof(ConsoleUI));
		Obj(go, "CameraGesturesLayer", typeof(Image), typeof(CameraGestures)).SetActive(false);
	}

	// The controls of a driven vehicle.
	static GameObject VehiclePanel(GameObject go)
	{
		Obj(go, "Throttle", typeof(Slider), typeof(BoatThrottle));
		Button(go, "InfoButton");
		Button(go, "StopEngineButton");
		Obj(go, "Wheel", typeof(Image), typeof(SteeringWheel));
		return go;
	}

	static void Canvas3D(GameObject go)
	{
		Obj(go, "", typeof(Canvas));
		Obj(go, "Dim", typeof(Image), typeof(CanvasDim));
		Hud(Obj(go, "HUD"));
	}

	static void Hud(GameObject hud)
	{
		GameObject level = Obj(hud, "FarmLevelIndicator");
		Button(level, "Button");
		Label(level, "ProgressBar/Text", "0");
		Obj(level, "ProgressBar/TresholdsPanel");
		Obj(level, "ProgressBar", typeof(ProgressBar));
		Label(level, "FarmLevel/LevelText", "0");
		Obj(level, "CollectPoint");
		Obj(level, "", typeof(FarmLevelIndicator), typeof(FarmLevelController));

		GameObject capacity = Obj(hud, "CapacityIndicator");
		Obj(capacity, "Image", typeof(Image));
		Label(capacity, "Image/CapacityText");
		Obj(capacity, "Image/Panel/Arrow", typeof(Image));
		Obj(capacity, "Image/StorageSprite", typeof(Image));
		Obj(capacity, "", typeof(CapacityIndicator));
		capacity.SetActive(false);

		Currency(Obj(hud, "CoinsIndicator"));
		Currency(Obj(hud, "GemsIndicator"));

		GameObject love = Obj(hud, "FarmLoveIndicator");
		Label(love, "Text", "0");
		Obj(love, "CollectPoint");
		Badged(love, "BadgedButton", typeof(BadgedButton), typeof(ButtonTransitionAnimator));
		Obj(love, "BadgedButton/ChestIcon", typeof(Image));
		Obj(love, "Love", typeof(FarmLoveController));
		// A pet that wants attention shows its picture here.
		Button(love, "ButtonAttention", null, typeof(ButtonTransitionAnimator));
		Obj(love, "ButtonAttention/Image", typeof(Image));
		Obj(love, "", typeof(LoveIndicator));

		GameObject competition = Obj(hud, "CompetitionIndicator");
		Label(competition, "Text", "0");
		Obj(competition, "CollectPoint");
		Badged(competition, "BadgedButton");
		Obj(competition, "BadgedButton/ChestIcon", typeof(Image));
		Obj(competition, "", typeof(CompetitionIndicator));

		Button(hud, "OfflineButton");
		Button(hud, "SaveFailButton");
		Button(hud, "ButtonHome", null, typeof(HomeButtonIndicator));
		Badged(hud, "ButtonShop", null, typeof(ShopIndicator));
		Badged(hud, "SettingsButton");
		Badged(hud, "ButtonSocial");
		Badged(hud, "ButtonFarmersDiary");

		GameObject task = Obj(hud, "DailyTaskIndicator");
		Obj(task, "Background/TaskStatus/Frame", typeof(Image));
		Obj(task, "Background/TaskStatus/Checkmark", typeof(Image));
		Label(task, "Background/TaskStatus/Text");
		Label(task, "Background/TaskStatus/Progress/Text", "0");
		Obj(task, "Background/TaskStatus/Progress", typeof(ProgressBar));
		Obj(task, "", typeof(DailyTaskIndicator));

		GameObject info = Obj(hud, "FarmInfoPanel");
		Button(info, "SubPanel/InfoButton");
		Button(info, "SubPanel/ReportButton");
		Button(info, "SubPanel/LikeButton");
		Label(info, "SubPanel/LikeButton/Text");
		Label(info, "SubPanel/LikeMeter/Text", "0");
		Obj(info, "SubPanel/LikeMeter/Particles", typeof(ParticleSystem));
		Obj(info, "Avatar/Image", typeof(Image));
		Label(info, "Avatar/FarmLevel/LevelText", "0");
		Label(info, "Name");
		for (int i = 1; i <= 3; i++) Label(info, "MedalsCount/Level" + i, "0");
		Button(info, "Medals", typeof(CheckableButton));

		Badged(hud, "PromoButtons/TimeLimitedOfferButton", typeof(TimeLimitedOfferButton), typeof(ButtonTransitionAnimator));
		// The sale button shows only when the game shows it.
		Badged(hud, "PromoButtons/IAPSaleButton", typeof(TimeLimitedOfferButton), typeof(ButtonTransitionAnimator)).SetActive(false);
		Badged(hud, "PromoButtons/GiftButton", typeof(BadgedButton), typeof(ButtonTransitionAnimator));
		// An offer button shows the chest of its offer.
		Obj(hud, "PromoButtons/TimeLimitedOfferButton/TreasureChestImage", typeof(Image), typeof(Animator), typeof(TreasureChestImage));
		Obj(hud, "PromoButtons/IAPSaleButton/TreasureChestImage", typeof(Image), typeof(Animator), typeof(TreasureChestImage));
		for (int i = 0; i < 4; i++) Badged(hud, "QuestButtons/QuestButton" + i, typeof(BadgedButton), typeof(ButtonTransitionAnimator)).SetActive(false);
		Button(hud, "DebugButtons/ButtonHideHud");
		Obj(hud, "VIPHUD");

		Obj(hud, "", typeof(CanvasGroup), typeof(HUD));
	}

	static void Currency(GameObject go)
	{
		Label(go, "Text", "0");
		Obj(go, "CollectPoint");
		Button(go, "Button");
		Obj(go, "", typeof(CurrencyIndicator));
	}

	static void PlayArea(GameObject go)
	{
		Obj(go, "", typeof(Map)).Box(80, 1, 80).Layer("Ground").tag = "Ground";
		// The ground is the top of the play area, at height 0 where objects stand.
		go.GetComponent<BoxCollider>().center = new Vector3(0, -0.5f, 0);
		Obj(go, "VehicleRespawnPoints/Point0").At(-38, 0, -38);
		Obj(go, "FieldWaypoint", typeof(Waypoint)).At(-10, 0, 10);
		Obj(go, "TruckWaypoint", typeof(Waypoint)).At(30, 0, -30);
	}

	static void Board(GameObject go)
	{
		GameObject parking = Obj(go, "Parking").At(20, 0, -20);
		for (int i = 0; i < 6; i++) Slot(parking, "Slot" + i).At(20 + 2 * i, 0, -20);
		Slot(parking, "DeliveryTruckSlot").At(34, 0, -20);
		Obj(parking, "", typeof(FarmVisitorParking));

		GameObject gate = Obj(go, "Gate").At(0, 0, -38);
		Obj(gate, "Text", typeof(TextMesh));
		Obj(gate, "", typeof(Gate));

		GameObject stand = Obj(go, "PromoGuyStand").At(25, 0, 10);
		Obj(stand, "PromoTent/default/Boxes");
		Obj(stand, "Shadow");
		Slot(stand, "Parking/Slot0");
		Obj(stand, "Parking", typeof(Parking));
		Obj(stand, "", typeof(PromoGuyEventController), typeof(PromoGuyStand)).Box(3, 2, 3);

		Visitor(Obj(go, "PromoGuy"), typeof(PromoGuyVisitor));
		HomeRoad(go, "PromoGuy");

		// The camera reads the width and depth of its bounds; they lie under the ground, as the play area.
		Obj(go, "CameraBounds/Bounds").Box(80, 1, 80).GetComponent<BoxCollider>().center = new Vector3(0, -0.5f, 0);
		Obj(go, "CameraBoundsVisitor/Bounds").Box(80, 1, 80).GetComponent<BoxCollider>().center = new Vector3(0, -0.5f, 0);
		Obj(go, "Trees");

		Obj(go, "DiscoHummer/Model");
		Obj(go, "DiscoHummer", typeof(Animator), typeof(AudioSource), typeof(DiscoHummer)).At(-20, 0, -10).Box(2, 2, 4);
	}

	// A parking slot is a road: a waypoint in and a waypoint out.
	static GameObject Slot(GameObject parent, string path)
	{
		GameObject go = Obj(parent, path);
		Waypoint into = Add<Waypoint>(go, "In"), outOf = Add<Waypoint>(go, "Out");
		into.next = new[] { outOf };
		ParkingSlot slot = Add<ParkingSlot>(go, "");
		Field(slot, "_incoming", into);
		Field(slot, "_outgoing", outOf);
		return go;
	}

	// The road a visitor drives home on, named by its category (Map.GetRoad): a waypoint in and a waypoint out.
	static void HomeRoad(GameObject parent, string category)
	{
		GameObject go = Obj(parent, "Roads/" + category);
		Waypoint into = Add<Waypoint>(go, "In"), outOf = Add<Waypoint>(go, "Out");
		into.next = new[] { outOf };
		outOf.next = new Waypoint[0];
		Road road = Add<Road>(go, "");
		Field(road, "_incoming", into);
		Field(road, "_outgoing", outOf);
	}

	static void Visitor(GameObject go, Type type)
	{
		Obj(go, "VisitorModel", typeof(Animator));
		Obj(go, "VisitorModel/Walker", typeof(VisitorWalkController));
		Obj(go, "VisitorModel/Shadow");
		Obj(go, "SpawnPoint");
		Obj(go, "", typeof(Rigidbody), typeof(BoxCollider), type).Layer("MapVehicle");
	}

	// A new farm: its buildings stand unrepaired (level 0) until the player repairs them.
	static void Buildings(GameObject go)
	{
		GameObject home = Building(go, "Home", typeof(Home)).At(0, 0, 0);
		Obj(home, "RewardSpawnPoint").At(3, 0, -3);
		Obj(home, "Marker/Ground", typeof(MeshRenderer));
		Obj(home, "Marker", typeof(MissionMarker)).At(4, 0, -4).Box(3, 1, 3).GetComponent<BoxCollider>().isTrigger = true;
		Obj(go, "OrdersBoard", typeof(OrdersBoard)).At(10, 0, -10).Box(3, 2, 1);
		for (int i = 0; i < 9; i++) Obj(go, "OrdersBoard/Slots/Slot" + i);

		GameObject station = Building(go, "Train Station", typeof(TrainStation)).At(-30, 0, 20);
		Obj(station, "StartPoint").At(-38, 0, 30);
		Obj(station, "StopPoint").At(-30, 0, 30);
		Obj(station, "DeliveryPoint").At(-30, 0, 28);
		GameObject train = Obj(station, "Train");
		// The long wheel follows a point of the locomotive while the engine runs; the smoke is its particles.
		Field(Add<TrainLongWheelObject>(train, "Locomotive/TrainWheelLongObject"), "_posReferenceObj", Obj(train, "Locomotive/WheelReference").transform);
		Obj(train, "Locomotive/Smoke", typeof(ParticleSystem));
		Obj(train, "Shadow");
		// A wagon an order of the train (Train.NUMBER_OF_WAGONS).
		for (int i = 0; i < 6; i++)
		{
			Obj(train, "Wagon" + i + "/Shadow");
			Obj(train, "Wagon" + i, typeof(TrainWagon)).transform.localPosition = new Vector3(-3 * (i + 1), 0, 0);
		}
		Obj(train, "", typeof(Rigidbody), typeof(TrainMovementController), typeof(Train));

		Building(go, "Silo", typeof(Silo)).At(-10, 0, -5);
		Building(go, "Barn", typeof(Barn)).At(-15, 0, -5);
		// Two fields, locked until level 1, where the tutorial's second quest sows its wheat.
		Building(go, "Field1", typeof(Field), typeof(BuildingProductionController), 1).At(-15, 0, 10);
		Building(go, "Field2", typeof(Field), typeof(BuildingProductionController), 1).At(-20, 0, 10);
		Building(go, "FishingStorage", typeof(FishingStorage)).At(15, 0, 25);
		GameObject market = Obj(go, "Market").At(15, 0, -25);
		Obj(market, "MyRoadsideShop/Shadow");
		Obj(market, "MyRoadsideShop", typeof(MyRoadsideShop)).Box(3, 2, 3);
		Obj(market, "ForeignRoadsideShop/Shadow");
		// Active as the scene holds it: the GameController finds it at its start, and it hides itself on GAME_INIT.
		Obj(market, "ForeignRoadsideShop", typeof(ForeignRoadsideShop)).Box(3, 2, 3);
		Building(go, "Bridge", typeof(Bridge)).At(5, 0, 30);
		Building(go, "Well", typeof(Well), typeof(BuildingProductionController)).At(-5, 0, 8);
		Building(go, "Fisherman", typeof(Fisherman), typeof(QueuedProductionController)).At(20, 0, 30);
		// Moored on the lake, over its first fishing sector (the one open on a new farm), where a cast lands.
		Building(go, "Boat", typeof(Boat)).At(15, 0, 45);
		Building(go, "Tractor", typeof(Tractor)).At(-10, 0, 15);
		// The post box shakes (its animator) when new shops come in.
		Obj(go, "PostBox", typeof(Animator), typeof(AdsPoint)).At(5, 0, -15).Box(1, 1, 1);
		// On the lake shore by the fisherman: his rod shop and the monument holding the fishing book.
		Obj(go, "FishingShop", typeof(FishingShop)).At(27, 0, 28).Box(2, 2, 2);
		Obj(go, "FishingBookMonument", typeof(FishingBookMonument)).At(9, 0, 24).Box(2, 2, 2);
	}

	// The building with its model in place (a child tagged Building named after its level), as the
	// scene holds it.
	static GameObject Building(GameObject parent, string name, Type type, Type controller = null, int level = 0)
	{
		GameObject go = Obj(parent, name);
		Placeholders.Model(Obj(go, type.Name + "Level" + level), type.Name, level);
		Obj(go, "", typeof(BuildingConstructionController));
		if (controller != null) Obj(go, "", controller);
		Field(Obj(go, "", type).Box(4, 3, 4).Layer("Buildings").GetComponent(type), "_initialLevel", level);
		return go;
	}

	static void Objects(GameObject go)
	{
		TrainBarrier(Obj(go, "TrainBarrier").At(-25, 0, 30));
		TrainBarrier(Obj(go, "TrainBarrier2").At(-35, 0, 30));
		GameObject truck = Obj(go, "DeliveryTruck").At(12, 0, -12);
		Obj(truck, "Model/default/DeliveryBoxes/Boxes");
		Obj(truck, "Model/default/DeliveryReward/Reward");
		Obj(truck, "Model/default/Body", typeof(MeshRenderer));
		Obj(truck, "Shadow");
		Obj(truck, "", typeof(Rigidbody), typeof(DeliveryTruckMovementController), typeof(DeliveryTruck)).Box(2, 2, 4).Layer("MapVehicle");
	}

	// What a new farm's land holds to be cleared: a tree, a stump and rocks for the farm tools, and
	// a plot for sale bought with land deeds.
	static void Obstacles(GameObject go)
	{
		Placeholders.Obstacle(Obj(go, "Tree").At(-20, 0, -30), typeof(TreeSmallObstacle));
		Placeholders.Obstacle(Obj(go, "Stump").At(-25, 0, -30), typeof(TrunkSmallObstacle));
		Placeholders.Obstacle(Obj(go, "Rocks").At(-15, 0, -30), typeof(StonesSmallObstacle));
		Placeholders.Obstacle(Obj(go, "AreaForSale").At(-30, 0, 5), typeof(AreaForSale));
	}

	// The wild life: the spawn points of each kind, out beyond the edges of the farm by the tree, the
	// fields and the lake (frogs on its far shore, water birds on its far side, kept on the water by
	// its banks); the pet patron's rabbits come out at the points of his house.
	static void WildLife(GameObject go)
	{
		WildLifeController wildLife = Add<WildLifeController>(go, "");
		Field(wildLife, "_frogsSpawnPoints", Points(go, "Frogs", new Vector3(5, 0, 54), new Vector3(20, 0, 54), new Vector3(35, 0, 54)));
		Field(wildLife, "_foxSpawnPoints", Points(go, "Foxes", new Vector3(-62, 0, -35), new Vector3(-62, 0, 30)));
		Field(wildLife, "_rabbitsSpawnPoints", Points(go, "Rabbits", new Vector3(-60, 0, 10), new Vector3(-60, 0, 18), new Vector3(-40, 0, -55)));
		Field(wildLife, "_butterfliesSpawnPoints", Points(go, "Butterflies", new Vector3(-58, 0, 14), new Vector3(-30, 0, -55), new Vector3(55, 0, 30)));
		Field(wildLife, "_waterBirdSpawnPoints", Points(go, "WaterBirds", new Vector3(8, 0, 48), new Vector3(22, 0, 48), new Vector3(36, 0, 48)));
		// The banks round the lake's water (Lake), flush with the ground.
		Vector3[] banks = { new Vector3(20, 29, 42), new Vector3(20, 51, 42), new Vector3(-1, 40, 2), new Vector3(41, 40, 2) };
		for (int i = 0; i < banks.Length; i++)
			Obj(go, "LakeBanks/Bank" + i).At(banks[i].x, -0.5f, banks[i].y).Box(banks[i].z, 1, i < 2 ? 2 : 22).Layer("Ground").tag = "Ground";
		Points(Built("City/Buildings/PetPatronHouse/housePetPatroneA"), "SpawnPoints", new Vector3(-3, 0, -63), new Vector3(3, 0, -63), new Vector3(-3, 0, -57), new Vector3(3, 0, -57), new Vector3(0, 0, -64));
	}

	static Transform[] Points(GameObject parent, string name, params Vector3[] at)
	{
		Transform[] points = new Transform[at.Length];
		for (int i = 0; i < at.Length; i++) points[i] = Obj(parent, name + "/Point" + i).At(at[i].x, at[i].y, at[i].z).transform;
		return points;
	}

	static void TrainBarrier(GameObject go)
	{
		Obj(go, "Barrier");
		Obj(go, "StopWaypoint", typeof(Waypoint));
		Obj(go, "", typeof(TrainBarrier)).Box(1, 1, 1);
	}

	static void Lake(GameObject go)
	{
		go.At(20, 0, 40);
		WaterController water = Add<WaterController>(go, "");
		Field(water, "_water", Obj(go, "Water").Box(40, 1, 20).Layer("Water"));
		Field(water, "_waterFallback", Obj(go, "WaterFallback"));
		Field(water, "_riverShader", Shader.Find("River"));
		Field(water, "_riverShaderFallback", Shader.Find("RiverFallback"));
		Field(water, "noise", new Texture2D(16, 16));
		GameObject board = Obj(go, "EventsBoard");
		Obj(board, "Poster");
		Obj(board, "", typeof(FishingEventController), typeof(FishingEventsBoard)).Box(2, 2, 1);
		// The fishing sectors of the lake, by index (the fish of each come from FishingSector). Only
		// the first is open on a new farm (Fisherman.OnRepairStarted fills the one repaired sector);
		// the others wait at level 0 behind a lock bought with land deeds, its obstacles in its first
		// child, on the water beyond the play area.
		for (int i = 1; i <= 6; i++)
		{
			GameObject sector = Building(go, "FishingSectors/Sector" + i, typeof(FishingSector), typeof(BuildingProductionController), i == 1 ? 1 : 0).At(10 + 5 * i, 0, 45);
			Field(sector.GetComponent<FishingSector>(), "_index", i);
			if (i == 1) continue;
			GameObject sectorLock = Obj(go, "FishingSectorLocks/Lock" + i).At(10 + 5 * i, 0, 45);
			Obj(sectorLock, "Obstacles/Model", typeof(MeshRenderer));
			Obj(sectorLock, "Obstacles").Box(4, 1, 4);
			FishingSectorLock lockComponent = Add<FishingSectorLock>(sectorLock.Layer("Obstacles"), "");
			Field(lockComponent, "_fishingSector", sector.GetComponent<FishingSector>());
			Field(lockComponent, "_ignoreOutOfPlayBounds", true);
		}
	}

	static void City(GameObject go)
	{
		go.At(0, 0, -60);
		Obj(go, "", typeof(Town));
		GameObject board = Obj(go, "City/EventsBoard");
		Obj(board, "Poster");
		Obj(board, "", typeof(GlobalEventController), typeof(EventsBoard)).Box(2, 2, 1);
		foreach (string key in VisitorKeys())
		{
			// The pet patron's quests let the player choose a pet.
			Visitor(Obj(go, "Visitors/Visitor" + key), key == "PetPatron" ? typeof(PetPatronVisitor) : typeof(QuestVisitor));
			HomeRoad(go, key);
		}
		// The houses of the visitors, by the citizen name each registers in the Town.
		CityHouse(go, "MajorHouse", typeof(MajorHouse), "Tutorial", "default/Flags");
		CityHouse(go, "FarmerHouse", typeof(FarmerHouse), "Farmer", "Fields");
		CityHouse(go, "BusinessmanHouse", typeof(CityBuilding), "Businessman");
		CityHouse(go, "HipsterHouse", typeof(HipsterHouse), "Hipster");
		CityHouse(go, "PetPatronHouse", typeof(PetPatronHouse), "PetPatron", "housePetPatroneA/SpawnPoints");
		Obj(go, "Buildings/Cinema/CinemaGlow");
		Building(go, "Buildings/Cinema", typeof(Cinema)).At(-10, 0, -70);
		Obj(go, "Buildings/Casino/CasinoGlow");
		Building(go, "Buildings/Casino", typeof(Casino)).At(10, 0, -70);
	}

	static void CityHouse(GameObject city, string name, Type type, string citizen, string child = null)
	{
		GameObject go = Obj(city, "Buildings/" + name);
		if (child != null) Obj(go, child);
		Field(Obj(go, "", type).Box(4, 3, 4).GetComponent(type), "_citizenName", citizen);
	}

	// One visitor a row of the sheet QuestVisitorDescriptions, as GameController.Initialize looks them up.
	static IEnumerable<string> VisitorKeys()
	{
		TextAsset data = Resources.Load<TextAsset>("Data/Params");
		if (data == null) yield break;
		using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(data.text))
		{
			System.Text.Json.JsonElement sheet;
			if (!doc.RootElement.TryGetProperty("QuestVisitorDescriptions", out sheet)) yield break;
			foreach (System.Text.Json.JsonElement row in sheet.EnumerateArray()) yield return row.GetProperty("id").GetString();
		}
	}

	static GameObject Built(string path)
	{
		string root = path.Split('/')[0];
		GameObject go = _roots.Find(r => r.name == root);
		return root == path ? go : go.transform.Find(path.Substring(root.Length + 1)).gameObject;
	}

	// The roads of the board's orders. A truck leaves its parking slot to a junction, ends its way at
	// the order's road, comes back from it and parks; a tractor order's road holds the marker the
	// tractor stops in, like the silo, the barn and the home. The tractor's field path (the intro and
	// the console's dt drive it) passes these markers in the order a tractor order needs them.
	static void OrderRoads()
	{
		GameObject roads = R("OrderRoads");
		Transform slot = Built("Board/Parking/DeliveryTruckSlot").transform;
		Waypoint slotIn = slot.Find("In").GetComponent<Waypoint>(), slotOut = slot.Find("Out").GetComponent<Waypoint>();
		slotIn.destinationFlags = Waypoint.Destination.FarmDeliveryTruck;
		Waypoint junction = Add<Waypoint>(roads, "Junction"), back = Add<Waypoint>(roads, "Return");
		junction.gameObject.At(45, 0, -20);
		back.gameObject.At(45, 0, -22);
		back.destinationFlags = Waypoint.Destination.FarmDeliveryTruck;
		back.next = new[] { slotIn };
		slotOut.next = new[] { junction };
		Waypoint.Destination[] destinations = {
			Waypoint.Destination.OrdersSchool, Waypoint.Destination.OrdersGroceriesShop, Waypoint.Destination.OrdersFactory,
			Waypoint.Destination.OrdersRestaurant, Waypoint.Destination.OrdersHotel, Waypoint.Destination.OrdersCandyShop,
		};
		List<Waypoint> ends = new List<Waypoint>();
		for (int i = 0; i < destinations.Length; i++)
		{
			GameObject road = Obj(roads, destinations[i].ToString().Substring("Orders".Length)).At(60, 0, 5 - 10 * i);
			Waypoint into = Add<Waypoint>(road, "In"), outOf = Add<Waypoint>(road, "Out");
			into.destinationFlags = destinations[i];
			outOf.next = new[] { back };
			junction.destinationFlags |= destinations[i];
			ends.Add(into);
			OrderRoad(road, into, outOf, true);
		}
		junction.next = ends.ToArray();

		Vector3[] path = { new Vector3(-15, 0, -10), new Vector3(-10, 0, -10), new Vector3(-30, 0, -15), new Vector3(-30, 0, -25), new Vector3(4, 0, -4), new Vector3(-5, 0, 12) };
		Marker(Built("Buildings/Barn"), path[0]);
		Marker(Built("Buildings/Silo"), path[1]);
		Marker(OrderRoad(Obj(roads, "Mill"), null, null, false), path[2]);
		Marker(OrderRoad(Obj(roads, "Bakery"), null, null, false), path[3]);
		Waypoint field = Built("PlayArea/FieldWaypoint").GetComponent<Waypoint>();
		for (int i = 0; i < path.Length; i++)
		{
			Waypoint w = Add<Waypoint>(Built("PlayArea"), "FieldPath/Point" + i);
			w.gameObject.At(path[i].x, path[i].y, path[i].z);
			field.next = new[] { w };
			field = w;
		}
	}

	static GameObject OrderRoad(GameObject go, Waypoint into, Waypoint outOf, bool truck)
	{
		Road road = Add<Road>(go, "");
		Field(road, "_incoming", into);
		Field(road, "_outgoing", outOf);
		Field(road, truck ? "_isTruckOrderRoad" : "_isTractorOrderRoad", true);
		return go;
	}

	static void Marker(GameObject parent, Vector3 at)
	{
		Obj(parent, "Marker/Ground", typeof(MeshRenderer));
		Obj(parent, "Marker", typeof(MissionMarker)).At(at.x, at.y, at.z).Box(3, 1, 3).GetComponent<BoxCollider>().isTrigger = true;
	}

	static void Waypoints()
	{
		// A road through the farm for the traffic: in at an entry, out at its end.
		GameObject roads = R("Roads");
		Waypoint entry = Add<Waypoint>(roads, "Entry"), middle = Add<Waypoint>(roads, "Middle"), exit = Add<Waypoint>(roads, "Exit");
		entry.gameObject.At(-40, 0, -45);
		middle.gameObject.At(0, 0, -45);
		exit.gameObject.At(40, 0, -45);
		entry.generalFlags = Waypoint.Flag.Entry;
		entry.next = new[] { middle };
		middle.next = new[] { exit };

		// The camera shots of the console's cm command: a spot to look at, then one to move to.
		GameObject spots = R("CameraSpots");
		for (int i = 1; i <= 7; i++) Obj(spots, "Spot" + i).At(-30 + 10 * (i - 1), 0, (i % 2 == 0 ? 20 : -20));

		GameObject spawn = R("SpawnPoints");
		Obj(spawn, "CameraIntro").At(0, 0, 0);
		Obj(R("DogWaypoint"), "", typeof(Waypoint)).At(3, 0, 3);
		Obj(R("DogWaypoint2"), "", typeof(Waypoint)).At(-8, 0, 12);
	}
}
