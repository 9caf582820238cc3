// The start's two scenes, laid out in code as the editor would have (there are no scene files): the objects, their
// scripts and every field the scripts read. Art is left out: materials, sprites, meshes and scenery are blank placeholders.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	public const int RouteLength = 200;	// waypoints in a route
	public const int RouteStart = 185;	// each route starts behind the station of the route before it
	const float Spacing = 15;			// between waypoints: one car and its coupling
	public static Image loadingBar;

	public static void Register ()
	{
		Engine.AddScene (0, Garage);
		Engine.AddScene (1, Game);
	}

	static GameObject Make (string name, Transform parent)
	{
		GameObject g = new GameObject (name);
		g.transform.SetParent (parent);
		return g;
	}

	static T Add<T> (string name, Transform parent) where T : Component, new ()
	{
		return Make (name, parent).AddComponent<T> ();
	}

	static Text Label (string name, Transform parent, string text)
	{
		Text label = Add<Text> (name, parent);
		label.text = text;
		return label;
	}

	static GameObject Hidden (GameObject g)
	{
		g.SetActive (false);
		return g;
	}

	static Material[] Colours ()
	{
		return new[] { "Red", "Blue", "Green", "Yellow", "Black" }.Select (n => new Material (n)).ToArray ();
	}

	// A car: child 0 is the coupler that the car behind aims at; the mesh takes the colour.
	static TrainController Car (string name, Transform parent, int position, Material[] colours)
	{
		TrainController car = Add<TrainController> (name, parent);
		Make ("Coupler", car.transform).transform.localPosition = new Vector3 (0, 0, -3);
		car.renderMesh = Make ("Mesh", car.transform);
		car.renderMesh.AddComponent<Renderer> ().material = colours [0];
		car.position = position;
		car.mat = colours;
		car.transform.position = new Vector3 (0, 0, -Spacing * position);
		return car;
	}

	// A trigger box over the track from one waypoint to another.
	static T Trigger<T> (string name, Transform parent, Transform from, Transform to) where T : Component, new ()
	{
		GameObject box = Make (name, parent);
		box.transform.position = (from.position + to.position) * 0.5f;
		Collider collider = box.AddComponent<Collider> ();
		collider.isTrigger = true;
		Vector3 d = to.position - from.position;
		collider.size = new Vector3 (Math.Abs (d.x) + 4, 4, Math.Abs (d.z) + 4);
		return box.AddComponent<T> ();
	}

	static void Garage ()
	{
		GameObject services = Make ("Services", null);
		services.AddComponent<Preserver> ();
		services.AddComponent<LANRIDORFlurry> ();
		services.AddComponent<GBNHZshow> ();

		Transform ui = Make ("GarageCanvas", null).transform;
		MM mm = Add<MM> ("Garage", null);
		mm.moneyText = Label ("moneyText", ui, "");
		mm.arrow_L = Label ("arrow_L", ui, "<").gameObject;
		mm.arrow_R = Label ("arrow_R", ui, ">").gameObject;
		mm.CostText = Label ("CostText", ui, "200").gameObject;
		mm.btn_Buy = Label ("btn_Buy", ui, "BUY").gameObject;
		mm.btn_Play = Label ("btn_Play", ui, "PLAY").gameObject;
		string[] grades = { "Engine", "Acceleration", "Brakes", "Wagons" };
		mm.sliders = grades.Select (g => Add<Slider> (g + "Level", ui)).ToArray ();
		mm.costGrade = grades.Select (g => Label (g + "Cost", ui, "")).ToArray ();
		mm.btn_buyGrade = grades.Select (g => Label (g + "Upgrade", ui, "+").gameObject).ToArray ();
		mm.blockImages = new GameObject[5];
		mm.stars = new GameObject[5];
		for (int i = 0; i < 5; i++) {
			mm.blockImages [i] = Label ("Mission" + (i + 1) + "Lock", ui, "LOCKED").gameObject;
			mm.stars [i] = Hidden (Label ("Mission" + (i + 1) + "Star", ui, "*").gameObject);
		}
		mm.Loading = Hidden (Label ("Loading", ui, "LOADING").gameObject);

		Material[] colours = Colours ();
		Transform train = Make ("DisplayTrain", null).transform;
		Car ("Locomotive", train, 0, colours);
		mm.Vagons = Enumerable.Range (1, 3).Select (i => Car ("Wagon" + i, train, i, colours).gameObject).ToArray ();
	}

	static void Game ()
	{
		// Prefabs are kept under an inactive object: they get no messages and are not found.
		Transform prefabs = Hidden (Make ("Prefabs", null)).transform;
		Material[] colours = Colours ();
		TrainController locomotive = Car ("Locomotive", prefabs, 0, colours);
		locomotive.tag = "Player";
		locomotive.gameObject.AddComponent<Collider> ().size = new Vector3 (4, 4, 4);
		Add<Camera> ("CabinCamera", locomotive.transform).enabled = false;
		Add<Camera> ("LocoCamera", locomotive.transform).enabled = false;
		TrainController[] wagons = Enumerable.Range (1, 4).Select (i => Car ("Wagon" + i, prefabs, i, colours)).ToArray ();
		Add<Camera> ("WagonCamera", wagons [0].transform);
		GameObject location = Make ("Location", prefabs);
		GameObject genericBase = Make ("GenericBase", prefabs);
		foreach (var (kind, count) in new[] { ("Tree", 350), ("Pole", 250), ("House", 150) }) {
			Transform prefab = Make (kind, prefabs).transform;
			Add<ParentManager> (kind + "s", genericBase.transform).childsInfo = Enumerable.Range (0, count).Select (i => new ParentManager.ChildInfo {
				prefab = prefab, position = new Vector3 (-30, 0, 20 * i), rotation = Quaternion.identity, scale = Vector3.one
			}).ToArray ();
		}

		// One track closed into a ring, so that the last route leads on into the first.
		Transform track = Make ("Track", null).transform;
		int waypoints = 18 * RouteStart;
		double radius = waypoints * Spacing / (2 * Math.PI);
		for (int i = 0; i < waypoints; i++) {
			double a = 2 * Math.PI * i / waypoints;
			Make ("Waypoint" + i, track).transform.position = new Vector3 ((float)(radius * (1 - Math.Cos (a))), 0, (float)(radius * Math.Sin (a)));
		}
		Transform routes = Make ("Routes", null).transform;
		for (int r = 0; r < 18; r++) {
			ReflexRoute route = Add<ReflexRoute> ("Route" + (r + 1), routes);
			int first = r * RouteStart;
			Func<int, Transform> at = j => track.GetChild ((first + j) % waypoints);
			bool wraps = first + RouteLength > waypoints;
			route.waypointsParent = wraps ? new[] { track, track } : new[] { track };
			route.waypointsFirst = wraps ? new[] { at (0), track.GetChild (0) } : new[] { at (0) };
			route.waypointsLast = wraps ? new[] { track.GetChild (waypoints - 1), at (RouteLength - 1) } : new[] { at (RouteLength - 1) };
			route.isReversed = new bool[route.waypointsParent.Length];
			Trigger<SpeedBorder> ("SpeedBorder", route.transform, at (100), at (100)).limit = 70;
			// The station: a stop border where it begins, the stopping stretch, and its far end.
			Trigger<SpeedBorder> ("StopBorder", route.transform, at (RouteLength - 11), at (RouteLength - 11)).limit = 0;
			Trigger<WinGame> ("Station", route.transform, at (RouteLength - 11), at (RouteLength - 6)).routeID = r + 1;
			Trigger<LoseGame> ("StationEnd", route.transform, at (RouteLength - 5), at (RouteLength - 5)).routeID = r + 1;
		}

		GameObject controllerM = Hidden (Make ("ControllerM", null));
		MenuScript ms = controllerM.AddComponent<MenuScript> ();
		ms.adsScript = controllerM.AddComponent<AdsScript> ();
		GameObject controllerG = Hidden (Make ("ControllerG", null));
		GM gm = controllerG.AddComponent<GM> ();
		ms.gm = gm;
		gm.ms = ms;
		ms.routesParent = routes;
		ms.menuMusic = Add<AudioSource> ("MenuMusic", null);
		ms.locomotion = locomotive.gameObject;
		ms.vagon0 = wagons [0].gameObject;
		ms.vagon1 = wagons [1].gameObject;
		ms.vagon2 = wagons [2].gameObject;
		ms.vagon3 = wagons [3].gameObject;

		Transform menu = Make ("MenuCanvas", null).transform;
		ms.menuCanvas = menu.gameObject;
		ms.windowOrigin = Make ("windowOrigin", menu);
		ms.btnStartGame = Label ("btnStartGame", ms.windowOrigin.transform, "START").gameObject;
		ms.moneyShop = Label ("moneyShop", menu, "");
		ms.rewardButton = Label ("rewardButton", menu, "VIDEO FOR MONEY").gameObject;
		ms.CHEATPanel = Label ("CHEATPanel", menu, "CHEATS").gameObject;
		ms.windowShop = Make ("windowShop", menu);
		Transform shop = ms.windowShop.transform;
		ms.prevTrain = Label ("prevTrain", shop, "<").gameObject;
		ms.nextTrain = Label ("nextTrain", shop, ">").gameObject;
		ms.btnPlay = Label ("btnPlay", shop, "PLAY").gameObject.AddComponent<Image> ();
		ms.trainBuyPanel = Make ("trainBuyPanel", shop);
		ms.trainCost = Label ("trainCost", ms.trainBuyPanel.transform, "");
		ms.trainBuyBtn = Label ("trainBuyBtn", ms.trainBuyPanel.transform, "BUY").gameObject.AddComponent<Image> ();
		string[] stats = { "Speed", "Acceleration", "Brakes", "Wagons" };
		Sprite off = new Sprite ("BarOff"), on = new Sprite ("BarOn"), disable = new Sprite ("BarDisabled");
		ms.shopBars = stats.Take (3).Select (s => {
			ShopBarScript bar = Add<ShopBarScript> (s + "Bar", shop);
			for (int i = 0; i < 5; i++) {
				Add<Image> (s + "Bar" + i, bar.transform);
			}
			bar.stateOff = off;
			bar.stateOn = on;
			bar.disable = disable;
			return bar;
		}).ToArray ();
		ms.shopItemTexts = stats.Select (s => Label (s + "Cost", shop, "")).ToArray ();
		ms.shopItemButtons = stats.Select (s => Label (s + "Buy", shop, "+").gameObject.AddComponent<Image> ()).ToArray ();
		ms.vagonShop = Label ("vagonShop", shop, "");

		Transform game = Make ("GameCanvas", null).transform;
		ms.gameCanvas = game.gameObject;
		gm.slider = Add<Slider> ("slider", game);
		gm.speedLimitText = Label ("speedLimitText", game, "");
		gm.speedText = Label ("speedText", game, "");
		gm.scoreText = Label ("scoreText", game, "");
		gm.additionalScore = Label ("additionalScore", game, "");
		gm.AttentionText = Label ("AttentionText", game, "");
		gm.txtMoney = Label ("txtMoney", game, "");
		gm.kilometrage = Label ("kilometrage", game, "");
		gm.txtDistance = Label ("txtDistance", game, "").gameObject;
		gm.FD_Text = Hidden (Label ("FD_Text", game, "").gameObject);
		gm.Cabine = Hidden (Make ("Cabine", game));
		gm.Panel_TempoLose = Hidden (Label ("Panel_TempoLose", game, "OUT OF POINTS").gameObject);
		gm.Panel_WinLose = Hidden (Make ("Panel_WinLose", game));
		Transform panel = gm.Panel_WinLose.transform;
		gm.txtLoseHeader = Label ("txtLoseHeader", panel, "");
		gm.txtLoseBonusOrPenalty = Label ("txtLoseBonusOrPenalty", panel, "");
		gm.txtLoseBonusOrPenaltyValue = Label ("txtLoseBonusOrPenaltyValue", panel, "");
		gm.txtLoseIncome = Label ("txtLoseIncome", panel, "");
		gm.txtLoseDistance = Label ("txtLoseDistance", panel, "");
		gm.txtLoseTotal = Label ("txtLoseTotal", panel, "");
		gm.wheelsSound = Add<AudioSource> ("WheelsSound", null);
		gm.brakesSound = Add<AudioSource> ("BrakesSound", null);

		// Made last, so that the shop bars have woken before the loader starts the menu, which hides the shop.
		LoadingManager loader = Add<LoadingManager> ("Loader", null);
		loader.panelLoading = Make ("panelLoading", Make ("LoadingCanvas", null).transform);
		loader.txtLoading = Label ("txtLoading", loader.panelLoading.transform, "");
		loader.loadingProgress = loadingBar = Add<Image> ("loadingProgress", loader.panelLoading.transform);
		loader.menuMusic = ms.menuMusic;
		loader.location = location;
		loader.genericBase = genericBase;
		loader.routesBase = routes.gameObject;
		loader.controllerM = controllerM;
		loader.controllerG = controllerG;
	}
}
