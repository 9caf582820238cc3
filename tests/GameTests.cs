/*
 * Drives the mission scene through World and checks what the scripts leave behind: the loading
 * screen, the train shop in the menu, the start of a run, then driving with its speed limits,
 * score, cameras, pause and stations. Each test starts from a fresh garage with PlayerPrefs
 * cleared and seeded by the lambda it passes, so saved money and stats are exactly what the test
 * sets. Frames are 0.02 seconds, so World.Run(20) is a thousand frames and RunUntil bounds are
 * budgets in seconds. Most asserts read text widgets, where the scripts show their state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests
{
	/// <summary>
	/// Names of the cameras that are switched on; comparing the whole array proves only one view
	/// renders at a time.
	/// </summary>
	static string[] EnabledCameras ()
	{
		return Object.FindObjectsOfType<Camera> ().Where (c => c.enabled).Select (c => c.name).ToArray ();
	}

	/// <summary>
	/// The ReflexRoute on the given child of the menu's routes parent; tests compare GM's waypoint
	/// list with its ways by reference.
	/// </summary>
	static ReflexRoute Route (MenuScript ms, int child)
	{
		return ms.routesParent.GetChild (child).GetComponent<ReflexRoute> ();
	}

	[Fact]
	public void LoadingFlattensRoutesMakesTheSceneryInBlocksThenShowsTheMenu ()
	{
		// One frame after PlayMission the loader scene is up and every route has already been
		// flattened to Scenes.RouteLength waypoints.
		World.Garage ().PlayMission (1);
		World.Run (0.02f);
		LoadingManager loader = Object.FindObjectOfType<LoadingManager> ();
		Assert.Equal ("LOADING", loader.txtLoading.text);
		Assert.All (loader.routesBase.GetComponentsInChildren<ReflexRoute> (), r => Assert.Equal (Scenes.RouteLength, r.ways.Count));

		List<float> fills = new List<float> ();
		List<string> texts = new List<string> ();
		// Records the fill and the text each frame until the loading panel hides, allowing two
		// seconds at most.
		World.RunUntil (() => {
			fills.Add (loader.loadingProgress.fillAmount);
			texts.Add (loader.txtLoading.text);
			return !loader.panelLoading.activeSelf;
		}, 2);
		// More than three distinct partial fills means the bar advanced over several frames
		// instead of jumping from empty to full.
		Assert.True (fills.Where (f => f > 0 && f < 1).Distinct ().Count () > 3);
		Assert.Contains ("LOADING.", texts);
		// Every ParentManager has built one child per childsInfo entry.
		Assert.All (loader.genericBase.GetComponentsInChildren<ParentManager> (), p => Assert.Equal (p.childsInfo.Length, p.transform.childCount));
		Assert.False (loader.gameObject.activeSelf);
		Assert.True (loader.menuMusic.isPlaying);
		MenuScript ms = Object.FindObjectOfType<MenuScript> ();
		Assert.Equal (new[] { ms.menuCamera.name }, EnabledCameras ());
	}

	[Fact]
	public void BrowsingTrainsRefreshesTheShopAndRebuildsTheTrain ()
	{
		MenuScript ms = World.Menu ();
		// Kept to check that switching destroys the previous train object.
		GameObject oldTrain = ms.gm.go [0];
		ms.OnNextTrainClick ();
		World.Run (0.02f);
		// Train 1 costs 500 and isn't owned, so its buy panel replaces the start button and its
		// stat prices are hidden.
		Assert.Equal ("500", ms.trainCost.text);
		Assert.True (ms.trainBuyPanel.activeSelf);
		Assert.False (ms.btnStartGame.activeSelf);
		Assert.False (ms.shopItemTexts [0].gameObject.activeSelf);
		// Train 1's second stat bar: one level on, two more up to its limit of three off, the last
		// two disabled.
		Assert.Equal (new[] { "BarOn", "BarOff", "BarOff", "BarDisabled", "BarDisabled" },
			ms.shopBars [1].GetComponentsInChildren<UnityEngine.UI.Image> (true).Select (i => i.sprite.name));
		// A destroyed object compares equal to null.
		Assert.True (oldTrain == null);
		Assert.Equal ("Blue", ms.gm.go [1].GetComponent<TrainController> ().renderMesh.GetComponent<Renderer> ().material.name);
		Assert.Equal (new[] { ms.menuCamera.name }, EnabledCameras ());

		// Five clicks from train 1 stop at index 4, where the next arrow hides; five back stop at
		// 0 with the previous arrow hidden, and train 0's first price reads 180 again.
		for (int i = 0; i < 5; i++) {
			ms.OnNextTrainClick ();
		}
		Assert.Equal (4, ms.playerTrainID);
		Assert.False (ms.nextTrain.activeSelf);
		for (int i = 0; i < 5; i++) {
			ms.OnPrevTrainClick ();
		}
		Assert.Equal (0, ms.playerTrainID);
		Assert.False (ms.prevTrain.activeSelf);
		Assert.Equal ("180", ms.shopItemTexts [0].text);
	}

	[Fact]
	public void BuyingATrainPaysOwnsSavesAndShowsAnAd ()
	{
		// 600 covers train 1's price: 600 - 500 leaves the 100 checked below, and ownership is
		// saved under train_1_owned.
		MenuScript ms = World.Menu (() => PlayerPrefs.SetInt ("playerMoney", 600));
		ms.OnNextTrainClick ();
		string log = World.Log (ms.OnBuyTrainClick);
		Assert.Contains ("Player Buys Train N: 1", log);
		Assert.Contains ("[ads]", log);
		Assert.Equal (100, PlayerPrefs.GetInt ("playerMoney"));
		Assert.Equal (1, PlayerPrefs.GetInt ("train_1_owned"));
		Assert.True (ms.btnStartGame.activeSelf);
		Assert.False (ms.trainBuyPanel.activeSelf);

		// Train 2 costs more than the 100 left, so the click logs nothing and money stays put.
		ms.OnNextTrainClick ();
		Assert.Equal ("", World.Log (ms.OnBuyTrainClick));
		Assert.Equal (100, ms.playerMoney);
	}

	[Fact]
	public void StatsCostByLevelUpToTheTrainsLimitAndWagonsRebuildTheTrain ()
	{
		// Stat 3 at level 0 costs 360 (1100 to 740) and raises the ones digit of the packed stats,
		// 10000 to 10001; the wagon text reads 1 / 3 and a car appears at go[2].
		MenuScript ms = World.Menu (() => PlayerPrefs.SetInt ("playerMoney", 1100));
		ms.OnBuyStatClick (3);
		World.Run (0.02f);
		Assert.Equal (740, ms.playerMoney);
		Assert.Equal (10001, PlayerPrefs.GetInt ("train_0_stats"));
		Assert.Equal ("1 / 3", ms.vagonShop.text);
		Assert.NotNull (ms.gm.go [2]);

		// Four clicks on stat 0 but only three levels fit under the limit: 10001 becomes 13001,
		// the three cost 690 together (740 to 50), and the fourth is refused with FULL shown and
		// the button hidden.
		for (int i = 0; i < 4; i++) {
			ms.OnBuyStatClick (0);
		}
		Assert.Equal (50, ms.playerMoney);
		Assert.Equal (13001, PlayerPrefs.GetInt ("train_0_stats"));
		Assert.Equal ("FULL", ms.shopItemTexts [0].text);
		Assert.False (ms.shopItemButtons [0].gameObject.activeSelf);

		// Stat 2 costs 180 with only 50 left, so nothing is bought and its button is dimmed to
		// alpha 127.
		ms.OnBuyStatClick (2);
		Assert.Equal (50, ms.playerMoney);
		Assert.Equal ("180", ms.shopItemTexts [2].text);
		Assert.Equal (127, ms.shopItemButtons [2].color.a);
	}

	[Fact]
	public void RewardAndCheatsAddMoneyAndRewindStartsOver ()
	{
		MenuScript ms = World.Menu ();
		// RewardMoney logs a line with Rewarded; CheatMoney then adds 1000, so 50 + 1000 = 1050 is
		// both shown and saved.
		Assert.Contains ("Rewarded", World.Log (() => ms.RewardMoney (50)));
		ms.CheatMoney ();
		World.Run (0.02f);
		Assert.Equal ("1050", ms.moneyShop.text);
		Assert.Equal (1050, PlayerPrefs.GetInt ("playerMoney"));

		// Rewind clears every saved value and loads the garage scene, which takes two frames here.
		ms.CheatRewind ();
		World.Run (0.04f);
		Assert.False (PlayerPrefs.HasKey ("playerMoney"));
		Assert.NotNull (Object.FindObjectOfType<MM> ());
		Assert.Null (Object.FindObjectOfType<MenuScript> ());
	}

	[Fact]
	public void StartingARunHandsTheStatsToGMAndShowsTheGame ()
	{
		// With 12.5 km driven and stats 12000 (stat 0 at level 2) the run opens at max speed 70,
		// an 80 limit and 2.7 km to the next station.
		MenuScript ms = World.Menu (() => {
			PlayerPrefs.SetFloat ("kmTotal", 12.5f);
			PlayerPrefs.SetInt ("train_0_stats", 12000);
		});
		ms.OnStartGameClick ();
		World.Run (0.02f);
		GM gm = ms.gm;
		// Starting hands over to the game canvas and the cabin camera and stops the menu music.
		Assert.True (ms.adsScript.isRace);
		Assert.True (ms.gameCanvas.activeSelf);
		Assert.False (ms.menuCanvas.activeSelf);
		Assert.False (ms.menuMusic.isPlaying);
		Assert.Equal (70, gm.maxSpeed);
		Assert.Equal ("80", gm.speedLimitText.text);
		Assert.Equal (80, gm.speedLimit);
		Assert.Equal ("12.5 km", gm.kilometrage.text);
		Assert.Equal ("NEXT STATION IN 2.7 KM", gm.txtDistance.GetComponent<UnityEngine.UI.Text> ().text);
		Assert.Equal (new[] { "CabinCamera" }, EnabledCameras ());
		Assert.True (gm.Cabine.activeSelf);
	}

	[Fact]
	public void SpeedFollowsTheThrottleAtTheAccelerationLevelAndTheCarsFollowTheRoute ()
	{
		// Half throttle settles between 15 and 25 after 20 seconds; the display shows speed times
		// two, rounded.
		GM gm = World.Race (0.5f);
		World.Run (10);
		float slow = gm.speed;
		World.Run (10);
		Assert.InRange (gm.speed, 15, 25);
		Assert.Equal (Mathf.Round (gm.speed * 2).ToString (), gm.speedText.text);
		Assert.True (gm.wheelsSound.isPlaying);
		Assert.Equal (gm.missionDistance.ToString ("F1") + " km", gm.kilometrage.text);
		Assert.True (gm.missionDistance > 0.2f);
		// The first two cars stay within 15 units of the waypoint their controllers aim at, so
		// they follow the route.
		for (int i = 0; i < 2; i++) {
			Assert.True (Vector3.Distance (gm.go [i].transform.position, gm.ways [gm.goContrl [i].index].position) <= 15);
		}

		// Stats 10200 put stat 1 at level 2; after the same 10 seconds the train is faster than at
		// level 0.
		gm = World.Race (0.5f, () => PlayerPrefs.SetInt ("train_0_stats", 10200));
		World.Run (10);
		Assert.True (gm.speed > slow);
	}

	[Fact]
	public void LimitsChangeByBandNowOrAfterBlinkingAndBordersSetThemOrStop ()
	{
		// The first route opens at 60. A new 100 limit shows first while 60 still applies; the
		// sign then blinks, and 100 applies after more than five but at most about six further
		// seconds.
		GM gm = World.Race (0.5f);
		Assert.Equal (60, gm.speedLimit);
		Assert.True (World.RunUntil (() => gm.speedLimitText.text == "100", 60));
		Assert.Equal (60, gm.speedLimit);
		Assert.True (World.RunUntil (() => !gm.speedLimitText.gameObject.activeSelf, 1));
		Assert.False (World.RunUntil (() => gm.speedLimit == 100, 5));
		Assert.True (World.RunUntil (() => gm.speedLimit == 100, 1.1f));
		// A drop to 70 applies as soon as it shows.
		Assert.True (World.RunUntil (() => gm.speedLimitText.text == "70", 60));
		Assert.Equal (70, gm.speedLimit);
		// Near the station the warning appears with the limit at 80; the station border then shows
		// stop and sets the limit to 0.
		Assert.True (World.RunUntil (() => gm.FD_Text.activeSelf, 80));
		Assert.StartsWith (">>> STATION IS IN ", gm.FD_Text.GetComponent<UnityEngine.UI.Text> ().text);
		Assert.Equal (80, gm.speedLimit);
		Assert.True (World.RunUntil (() => gm.speedLimitText.text == "stop", 30));
		Assert.Equal (0, gm.speedLimit);
	}

	[Fact]
	public void LongerRoutesAreCutIntoFifthsAndSevenths ()
	{
		GM gm = World.Race (0);
		// Calls DoSpeedRegime directly at chosen distances left instead of driving, on a route
		// made of all five routes' waypoints.
		System.Action<int> at = waysToGo => {
			gm.waysToGo = waysToGo;
			gm.DoSpeedRegime ();
		};
		gm.ways = Enumerable.Range (0, 5).SelectMany (i => Route (gm.ms, i).ways).ToList ();
		// On the long route 900 left gives 40; at 800 the sign already shows 70 while 40 still
		// holds.
		at (900);
		Assert.Equal (40, gm.speedLimit);
		at (800);
		Assert.Equal ("70", gm.speedLimitText.text);
		Assert.Equal (40, gm.speedLimit);

		// Cut to 500 waypoints the bands move: 450 left gives 50 and 350 shows 70.
		gm.ways = gm.ways.Take (500).ToList ();
		at (450);
		Assert.Equal (50, gm.speedLimit);
		at (350);
		Assert.Equal ("70", gm.speedLimitText.text);
	}

	[Fact]
	public void PointsAreAddedUnderTheLimitAndTakenOverItUntilTheGamePauses ()
	{
		// Under the limit at half throttle, 20 seconds earn more than 5 points.
		GM gm = World.Race (0.5f);
		World.Run (20);
		Assert.Equal ("points are added", gm.additionalScore.text);
		Assert.True (int.Parse (gm.scoreText.text) > 5);

		// Full throttle goes over the limit; points are taken until the score is 0, the lose panel
		// opens and time is frozen.
		World.Throttle (gm, 1);
		Assert.True (World.RunUntil (() => gm.additionalScore.text == "points are taken away", 30));
		Assert.True (World.RunUntil (() => gm.Panel_TempoLose.activeSelf, 60));
		Assert.Equal ("0", gm.scoreText.text);
		Assert.Equal (0, Time.timeScale);
	}

	[Fact]
	public void TheEmergencyStopBrakesHardForOnePenaltyThatStopsAtItsFloor ()
	{
		GM gm = World.Race (0.5f);
		World.Run (20);
		int score = int.Parse (gm.scoreText.text);
		// The emergency stop costs 10 points once, shows the penalty text and brake sound, and
		// halts the train within 1.5 seconds with no further loss.
		gm.EmergStop ();
		World.Run (0.02f);
		Assert.Equal (score - 10, int.Parse (gm.scoreText.text));
		Assert.Equal ("force stop penalty!!!", gm.AttentionText.text);
		Assert.True (gm.brakesSound.isPlaying);
		Assert.True (World.RunUntil (() => gm.speed <= 0, 1.5f));
		Assert.Equal (score - 10, int.Parse (gm.scoreText.text));

		// The score is now at most 10, so a second stop leaves 0 and, unlike losing points over
		// the limit, opens no lose panel.
		World.Throttle (gm, 0.5f);
		World.Run (3);
		gm.EmergStop ();
		World.Run (1);
		Assert.Equal ("0", gm.scoreText.text);
		Assert.False (gm.Panel_TempoLose.activeSelf);
	}

	[Fact]
	public void TheCamerasTakeTurnsWithTheCabinOnTheThird ()
	{
		GM gm = World.Race (0);
		World.Run (0.02f);
		List<string> seen = new List<string> ();
		// Three switches from the starting cabin view go wagon, loco, then back to the cabin,
		// which also turns the cabin model on.
		for (int i = 0; i < 3; i++) {
			gm.CamSwitch ();
			seen.Add (EnabledCameras ().Single () + (gm.Cabine.activeSelf ? " with cabin" : ""));
		}
		Assert.Equal (new[] { "WagonCamera", "LocoCamera", "CabinCamera with cabin" }, seen);
	}

	[Fact]
	public void PauseStopsTheTrainUntilResumed ()
	{
		GM gm = World.Race (0.5f);
		World.Run (5);
		// Pause(0) stops movement and the wheel sound; Pause(1) resumes, moving more than one unit
		// in a second.
		gm.Pause (0);
		Vector3 stopped = gm.go [0].transform.position;
		World.Run (1);
		Assert.Equal (0, Vector3.Distance (stopped, gm.go [0].transform.position));
		Assert.False (gm.wheelsSound.isPlaying);
		gm.Pause (1);
		World.Run (1);
		Assert.True (Vector3.Distance (stopped, gm.go [0].transform.position) > 1);
	}

	[Fact]
	public void RunningPastAStationCostsThePenaltyAndStoppingAtTheNextWinsTheBonus ()
	{
		GM gm = World.Race (0.5f);
		// WinLose(2) away from a station shows no panel.
		gm.WinLose (2);
		Assert.False (gm.Panel_WinLose.activeSelf);

		// Left at half throttle the train runs past the first station: the penalty result becomes
		// the saved money, the station ID moves to 1 and time freezes.
		Assert.True (World.RunUntil (() => gm.Panel_WinLose.activeSelf, 200));
		Assert.Equal ("STATION MISSED", gm.txtLoseHeader.text);
		Assert.Equal ("Penalty:", gm.txtLoseBonusOrPenalty.text);
		int missed = int.Parse (gm.txtLoseIncome.text);
		Assert.Equal (missed, PlayerPrefs.GetInt ("playerMoney"));
		Assert.Equal (1, PlayerPrefs.GetInt ("stationID"));
		Assert.Equal (0, Time.timeScale);

		// After Continue, stopping at the next station wins a bonus of 50, adds the income to the
		// money, moves to station 2, shows total km and logs an ad.
		gm.Continue ();
		string log = World.Log (() => World.DriveToStation (gm));
		Assert.Equal ("STATION", gm.txtLoseHeader.text);
		Assert.Equal ("50", gm.txtLoseBonusOrPenaltyValue.text);
		Assert.Equal (missed + int.Parse (gm.txtLoseIncome.text), PlayerPrefs.GetInt ("playerMoney"));
		Assert.Equal (2, PlayerPrefs.GetInt ("stationID"));
		Assert.Equal (PlayerPrefs.GetFloat ("kmTotal").ToString ("F1") + " km", gm.txtLoseTotal.text);
		Assert.Contains ("[ads]", log);
	}

	[Fact]
	public void ATrainResumedPastTheStationStopsAtTheEndOfItsRoute ()
	{
		GM gm = World.Race (0.5f);
		Assert.True (World.RunUntil (() => gm.Panel_WinLose.activeSelf, 200));
		// Resuming from the missed-station panel lets the train run on; it comes to rest five
		// waypoints before the end of its list with no exception logged.
		string log = World.Log (() => {
			gm.Pause (1);
			World.Run (2);
			gm.Pause (1);
			World.Run (3);
		});
		Assert.DoesNotContain ("Exception", log);
		Assert.Equal (gm.ways.Count - 5, gm.goContrl [0].index);
	}

	[Fact]
	public void ContinueTakesTheNextRouteFromWhereTheTrainStands ()
	{
		GM gm = World.Race (0.5f);
		World.DriveToStation (gm);
		string income = gm.txtLoseIncome.text;
		// Continue after a station switches GM to route 1's own list, unfreezes time, opens at 60
		// and places the lead car between waypoints 6 and 12, with 2.8 km carried over.
		gm.Continue ();
		Assert.Same (Route (gm.ms, 1).ways, gm.ways);
		Assert.Equal (1, Time.timeScale);
		Assert.Equal ("60", gm.speedLimitText.text);
		Assert.Equal (income, gm.txtMoney.text);
		Assert.Equal ("2.8 km", gm.kilometrage.text);
		Assert.InRange (gm.goContrl [0].index, 6, 12);
		int waysToGo = gm.waysToGo;

		// The emergency brake holds the throttle at 0 until the train has stopped.
		World.Run (0.1f);
		World.Throttle (gm, 0.5f);
		World.Run (20);
		// waysToGo falling while the lead car stays near its waypoint shows the train drives the
		// new route.
		Assert.True (gm.waysToGo < waysToGo);
		Assert.True (Vector3.Distance (gm.go [0].transform.position, gm.ways [gm.goContrl [0].index].position) <= 15);
	}

	[Fact]
	public void BackToTheMenuResetsTheRun ()
	{
		GM gm = World.Race (0.5f);
		World.DriveToStation (gm);
		MenuScript ms = gm.ms;
		// Menu after a station stop resets the race flag, panels, slider and time scale, shows the
		// saved money, and leaves GM on route 1 for the next run.
		gm.Menu ();
		World.Run (0.02f);
		Assert.False (ms.adsScript.isRace);
		Assert.True (ms.menuCanvas.activeSelf);
		Assert.False (ms.gameCanvas.activeSelf);
		Assert.False (gm.Panel_WinLose.activeSelf);
		Assert.Equal (0, gm.slider.value);
		Assert.Equal (1, Time.timeScale);
		Assert.Same (Route (ms, 1).ways, gm.ways);
		Assert.True (ms.menuMusic.isPlaying);
		Assert.Equal (PlayerPrefs.GetInt ("playerMoney").ToString (), ms.moneyShop.text);
		Assert.Equal (new[] { ms.menuCamera.name }, EnabledCameras ());
	}
}
