/*
 * Drives a train along a list of waypoint transforms and scores the driver. FixedUpdate moves each
 * car toward its controller's current waypoint at the shared speed. When car 1 reaches a waypoint,
 * it adds distance, counts down waysToGo and re-picks the speed limit. Update scores the driver
 * against that limit and handles the out-of-points panel and the stop banner. WinLose writes
 * money, station and kilometres to PlayerPrefs and freezes time, and Continue then reads the next
 * route from those prefs and places the cars on it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GM : MonoBehaviour
{
	public MenuScript ms;
	[Header ("Slider")]
	public Slider slider;

	public List<Transform> ways;
	/// <summary>
	/// Waypoints still ahead of car 1. Continue sets it to ways.Count minus car 1's index, and each
	/// arrival of car 1 decrements it; at zero or below DoSpeedRegime and UpdateSpeedLimitDelay do
	/// nothing.
	/// </summary>
	public int waysToGo;
	public int index;
	private Transform tr;
	public TrainController[] TC;
	/// <summary>
	/// Internal speed; the screen shows it doubled, and speedLimit is in the same doubled units,
	/// which is why Scorer compares against speedLimit / 2.
	/// </summary>
	public float speed;
	public int accelLevel;
	public int brakesLevel;
	public GameObject[] go;
	public TrainController[] goContrl;
	Camera[] cams;
	int camNumber;
	/// <summary>
	/// FixedUpdate visits indices 0 to VagonsNumber + 1, so go and goContrl need at least
	/// VagonsNumber + 2 entries.
	/// </summary>
	public int VagonsNumber;
	/// <summary>
	/// Lerp factor that Accelerator keeps adding to on every step; only Speed() resets it to 0.
	/// </summary>
	float slerper;
	public Text speedLimitText;
	public Text speedText;
	public float startingDistance;
	public float missionDistance;
	private float score;
	public Text scoreText;
	public Text additionalScore;
	public Text txtMoney;
	public Text kilometrage;
	public Text txtLoseHeader;
	public Text txtLoseBonusOrPenalty;
	public Text txtLoseBonusOrPenaltyValue;
	public Text txtLoseIncome;
	public Text txtLoseDistance;
	public Text txtLoseTotal;
	public GameObject Panel_WinLose;
	public GameObject Panel_TempoLose;
	public AudioSource wheelsSound;
	public AudioSource brakesSound;
	public GameObject txtDistance;
	public bool calculateOncePerStay;
	public bool isStopKran; //true при использовании аварийного тормоза, false иначе
	bool penaltyForStopKran;
	public float maxSpeed = 100;
	public int speedLimit = 100;
	/// <summary>
	/// Starts at -1 so the out-of-points check can fire at once; once it fires, the check is held
	/// off for the next 15 seconds.
	/// </summary>
	private float tempoLoseTimer = -1;
	public bool isWin = true;
	/// <summary>
	/// -1 means no limit change is pending; a positive value is the seconds left before the shown
	/// limit becomes the enforced one.
	/// </summary>
	private float speedLimitDelay = -1;
	/// <summary>
	/// One flag per regime band (15 in all); only the last applied band is true, so each band is
	/// applied once when it is entered.
	/// </summary>
	bool[] speedRegimeStates;
	public Text AttentionText;
	public GameObject FD_Text;
	public GameObject Cabine;


	void Start ()
	{
		cams = null;
		index = 6;
		speed = 0;
		camNumber = 1;
		score = 0.4f;
		TC = FindObjectsOfType<TrainController> ();
	}
	void FixedUpdate ()
	{
		// Nothing moves or brakes unless the ads script reports a race in progress.
		if (!ms.adsScript.isRace)
			return;
		
		for (int i = 0; i <= VagonsNumber + 1; i++) {
			if (goContrl [i] != null) {
				goContrl [i].rotator += Time.deltaTime;
				// A car has arrived when it is within 0.1 squared units (about 0.32 units) of its
				// waypoint. Indices from ways.Count - 5 on never advance, so cars stop at that
				// waypoint.
				if ((go [i].transform.position - ways [goContrl [i].index].position).sqrMagnitude < 0.1 && goContrl [i].index < ways.Count - 5) {
					// Only car 1 drives the mileage, the waypoint countdown and the speed regime;
					// the other cars just step their own index.
					if (i == 1) {
						if (waysToGo > 1) {
							// Segment length in scene units divided by 1000, shown with a km
							// suffix.
							missionDistance += Vector3.Distance (ways [goContrl [i].index].position, ways [goContrl [i].index + 1].position) / 1000;
							kilometrage.text = (startingDistance + missionDistance).ToString ("F1") + " km";
						}
						waysToGo--;
						DoSpeedRegime ();
					}
					goContrl [i].index++;
					goContrl [i].rotator = 0;
					goContrl [i].wayPoint = ways [goContrl [i].index];
				}
				// MoveTowards never overshoots the waypoint, so the 0.1 arrival test is reached.
				go [i].transform.position = Vector3.MoveTowards (go [i].transform.position, ways [goContrl [i].index].position, speed * Time.deltaTime);
				go [i].transform.LookAt (goContrl [i].aim);
			}
		}
		Accelerator ();
		// Below speed 3 the wheel sound stops; above it, volume scales linearly, e.g. speed 50
		// with maxSpeed 100 gives 0.5.
		if (speed > 3) {
			wheelsSound.volume = speed / maxSpeed;
			if (!wheelsSound.isPlaying) {
				wheelsSound.Play ();
			}
		} else {
			if (wheelsSound.isPlaying) {
				wheelsSound.Stop ();
			}
		}
	}
	void Update ()
	{
		Scorer ();
		UpdateSpeedLimitDelay ();
		if (tempoLoseTimer > 0) {
			tempoLoseTimer -= Time.deltaTime;
		}
		// Pause(0) sets timeScale to 0, so deltaTime stays 0 and the 15 s hold only runs down once
		// play resumes.
		if (tempoLoseTimer < 0 && score <= 0) {
			Pause (0);
			Panel_TempoLose.SetActive (true);
			if (wheelsSound.isPlaying) {
				wheelsSound.Stop ();
			}
			if (brakesSound.isPlaying) {
				brakesSound.Stop ();
			}
			tempoLoseTimer = 15f;
		}
		// Under speed 1 the next-station distance is worked out once per stop, then re-armed when
		// the train moves again.
		if (speed < 1) {
			if (!calculateOncePerStay) {
				calculateOncePerStay = true;
				txtDistance.GetComponent<Text> ().text = "NEXT STATION IN " + (GetDistanceToTeBeginningOfNextStation ()).ToString ("F1") + " KM";
			}
			txtDistance.SetActive (true);
		} else {
			calculateOncePerStay = false;
			txtDistance.SetActive (false);
		}
	}

	/// <summary>
	/// Accelerator takes the 10-point penalty once and brakes until speed is no longer positive,
	/// which clears isStopKran.
	/// </summary>
	public void EmergStop ()
	{
		isStopKran = true;
		penaltyForStopKran = true;
	}

	/// <summary>
	/// Clears every flag except the given one, so leaving a band re-arms it.
	/// </summary>
	void triggerRegimeState (int index)
	{
		if (speedRegimeStates == null) {
			speedRegimeStates = new bool[15];
		}
		for (int i = 0; i < 15; i++) {
			speedRegimeStates [i] = (i == index);
		}
	}

	/// <summary>
	/// Chooses a limit band from the fraction of waypoints left: thirds for routes under 400
	/// points, fifths under 900, otherwise sevenths. With 300 points, waysToGo 250 is above 200, so
	/// band 0 applies 0.6 at once; at 150, band 1 schedules 1.0. A band already flagged returns
	/// early.
	/// </summary>
	public void DoSpeedRegime ()
	{
		// proverka valid
		if (ways == null || waysToGo <= 0)
			return;

		// The metre countdown banner shows only while 11 to 39 waypoints remain.
		if (waysToGo < 40 && (waysToGo > 10)) {
			FD_Text.SetActive (true);
			FD_Text.GetComponent<Text> ().text = ">>> STATION IS IN " + ((int)((GetDistanceToTeBeginningOfNextStation ()) * 1000)).ToString () + " M <<<";
		} else {
			FD_Text.SetActive (false);
		}


		if (speedRegimeStates == null) {
			speedRegimeStates = new bool[15];
		}
		if (ways.Count < 400) {

			if (waysToGo > 2 * ways.Count / 3) {
				if (speedRegimeStates [0])
					return;
				SetSpeedRegimeNow (0.6f);
				triggerRegimeState (0);
			} else if (waysToGo > 1 * ways.Count / 3) {
				if (speedRegimeStates [1])
					return;
				SetSpeedRegimeDelayed (1);
				triggerRegimeState (1);
			} else {
				if (speedRegimeStates [2])
					return;
				SetSpeedRegimeDelayed (0.8f);
				triggerRegimeState (2);
			}
		} else if (ways.Count < 900) {

			if (waysToGo > 4 * ways.Count / 5) {
				if (speedRegimeStates [3])
					return;
				SetSpeedRegimeNow (0.5f);
				triggerRegimeState (3);
			} else if (waysToGo > 3 * ways.Count / 5) {
				if (speedRegimeStates [4])
					return;
				SetSpeedRegimeDelayed (0.7f);
				triggerRegimeState (4);
			} else if (waysToGo > 2 * ways.Count / 5) {
				if (speedRegimeStates [5])
					return;
				SetSpeedRegimeDelayed (1);
				triggerRegimeState (5);
			} else if (waysToGo > 1 * ways.Count / 5) {
				if (speedRegimeStates [6])
					return;
				SetSpeedRegimeDelayed (0.8f);
				triggerRegimeState (6);
			} else {
				if (speedRegimeStates [7])
					return;
				SetSpeedRegimeDelayed (0.6f);
				triggerRegimeState (7);
			}
		} else {
			if (waysToGo > 6 * ways.Count / 7) {
				if (speedRegimeStates [8])
					return;
				SetSpeedRegimeNow (0.4f);
				triggerRegimeState (8);
			} else if (waysToGo > 5 * ways.Count / 7) {
				if (speedRegimeStates [9])
					return;
				SetSpeedRegimeDelayed (0.7f);
				triggerRegimeState (9);
			} else if (waysToGo > 4 * ways.Count / 7) {
				if (speedRegimeStates [10])
					return;
				SetSpeedRegimeNow (0.4f);
				triggerRegimeState (10);
			} else if (waysToGo > 3 * ways.Count / 7) {
				if (speedRegimeStates [11])
					return;
				SetSpeedRegimeDelayed (0.7f);
				triggerRegimeState (11);
			} else if (waysToGo > 2 * ways.Count / 7) {
				if (speedRegimeStates [12])
					return;
				SetSpeedRegimeDelayed (1);
				triggerRegimeState (12);
			} else if (waysToGo > 1 * ways.Count / 7) {
				if (speedRegimeStates [13])
					return;
				SetSpeedRegimeDelayed (0.8f);
				triggerRegimeState (13);
			} else {
				if (speedRegimeStates [14])
					return;
				SetSpeedRegimeDelayed (0.6f);
				triggerRegimeState (14);
			}
		}
	}

	/// <summary>
	/// Limit is regime × 2 × maxSpeed rounded down to tens: 0.7 with maxSpeed 95 gives 133, stored
	/// as 130. It takes effect at once and cancels any pending delay.
	/// </summary>
	void SetSpeedRegimeNow (float regime)
	{
		int speedLimit = (int)(regime * 2 * maxSpeed);
		speedLimit = (speedLimit / 10) * 10; //multiple of 10
		speedLimitText.text = speedLimit.ToString ();
		this.speedLimit = speedLimit;
		speedLimitDelay = -1;
	}
	/// <summary>
	/// Only shows the new limit and starts a 6 s countdown; UpdateSpeedLimitDelay later parses this
	/// text back into speedLimit, so the text must hold just the integer.
	/// </summary>
	void SetSpeedRegimeDelayed (float regime)
	{		
		int speedLimit = (int)(regime * 2 * maxSpeed);
		speedLimit = (speedLimit / 10) * 10; //multiple of 10
		speedLimitText.text = speedLimit.ToString ();
		speedLimitDelay = 6;
	}


	void UpdateSpeedLimitDelay ()
	{
		// proverka valid
		if (ways == null || waysToGo <= 0)
			return;
		
		GameObject speedLimitTextObject = speedLimitText.gameObject;
		// While a change is pending, the limit blinks: visible in the upper half of each second
		// (5.5–6, 4.5–5 …), hidden otherwise. It stays steady when nothing is pending.
		speedLimitTextObject.SetActive (speedLimitDelay < 0 || (speedLimitDelay > 0.5f && speedLimitDelay < 1f) || (speedLimitDelay > 1.5f && speedLimitDelay < 2f) || (speedLimitDelay > 2.5f && speedLimitDelay < 3f) || (speedLimitDelay > 3.5f && speedLimitDelay < 4f) || (speedLimitDelay > 4.5f && speedLimitDelay < 5f) || (speedLimitDelay > 5.5f && speedLimitDelay < 6f));

		if (speedLimitDelay > 0) {
			speedLimitDelay -= Time.deltaTime;
			// The parse happens on the frame the countdown crosses zero.
			if (speedLimitDelay < 0) {
				speedLimit = int.Parse (speedLimitText.text);
			}
		}
	}

	void Accelerator ()
	{
		float oldSpeed = speed;
		// Emergency braking removes 18 + 2.4 × brakesLevel per second (level 5 gives 30) and holds
		// the slider at 0.
		if (isStopKran) {
			if (penaltyForStopKran) {
				penaltyForStopKran = false;
				if (speed > 0 && score > 0) {
					score -= 10;
					// The one-time penalty never drops score below 0.4.
					if (score < 0.4f)
						score = 0.4f;
				}
			}
			if (speed > 0) {
				speed -= Time.deltaTime * (18 + brakesLevel * 2.4f);
				slider.value = 0;
			} else {
				isStopKran = false;
			}
		} else {
			if (maxSpeed * slider.value > speed) {
				
				// Divisor 1500 - 100 × level, e.g. level 5 gives 1000; levels must stay below 15
				// to keep it positive. Because slerper accumulates, the approach to the target
				// quickens until Speed() resets it.
				slerper += Time.deltaTime / (1500 - 100 * accelLevel);
			} else {
				
				slerper += Time.deltaTime / (1500 - 100 * brakesLevel);
			}
			speed = Mathf.Lerp (speed, maxSpeed * slider.value, slerper);
			if (speed > maxSpeed) {
				speed = maxSpeed;
			}
			if (speed < 0) {
				speed = 0;
			}
		}

		// Brake sound plays while speed fell more than 0.08 in this step.
		if (oldSpeed - speed > 0.08f) {
			if (!brakesSound.isPlaying) {
				brakesSound.Play ();
			}
		} else {
			if (brakesSound.isPlaying) {
				brakesSound.Stop ();
			}
		}
	}
	void Scorer ()
	{
		
		// Integer halving of the shown limit: 130 gives 65. Points accrue at 1 per second when
		// speed is above 10 and less than 55 under that value, and drain at 1 per second above it.
		float overSpeed = (speedLimit / 2) - speed;
		additionalScore.text = string.Empty;
		AttentionText.text = string.Empty;
		if (!isStopKran) {
			if (overSpeed > 0 && overSpeed < 55 && speed > 10) {
				score += Time.deltaTime;
				additionalScore.text = "points are added";
				additionalScore.color = new Color32 (0, 255, 0, 255);
			}
		}
		if (overSpeed < 0) {
			score -= Time.deltaTime;
			additionalScore.text = "points are taken away";
			additionalScore.color = new Color32 (255, 0, 0, 255);
			AttentionText.text = "very high speed!!!";
			AttentionText.color = new Color32 (255, 0, 0, 255);
		}
		if (isStopKran && speed > 0) {
			AttentionText.text = "force stop penalty!!!";
			AttentionText.color = new Color32 (255, 0, 0, 255);
			additionalScore.text = "10 points penalty";
			additionalScore.color = new Color32 (255, 0, 0, 255);
		}
		if (score <= 0) {
			score = 0;
		}
		scoreText.text = Mathf.Round (score).ToString ();
		speedText.text = Mathf.Round (speed * 2).ToString ();
		if (speedLimit == 0) {
			FD_Text.SetActive (true);
		}
	}
	
	public void Speed ()
	{
		slerper = 0;
	}
	public void CamSwitch ()
	{
		// Cameras are cached on first use and re-found if any cached one has been destroyed.
		if (cams == null) {
			cams = FindObjectsOfType<Camera> ();
		}
		camNumber++;
		if (camNumber == 3) {
			camNumber = 0;
		}
		// camNumber indexes the FindObjectsOfType order and cycles 0, 1, 2, so at least three
		// cameras are needed. The cabin object is shown only for camera 2.
		for (int i = 0; i < cams.Length; i++) {
			if (cams [i] == null) {
				cams = FindObjectsOfType<Camera> ();
				break;
			}
		}
		for (int i = 0; i < cams.Length; i++) {
			Debug.Log ("disabled " + i);
			cams [i].enabled = false;

		}

		Debug.Log ("camNumber " + camNumber);
		cams [camNumber].enabled = true;

		if (camNumber == 2) {
			Cabine.SetActive (true);
		} else {
			Cabine.SetActive (false);
		}
	}
	public void CamStart ()
	{
		// Setting 1 and then switching always ends on camera 2.
		camNumber = 1;
		CamSwitch ();
	}

	public void WinLose (int routeID)
	{
		// Acts only for the current route's trigger: with stationID 20, 20 % 18 = 2, so only
		// routeID 3 counts.
		if (routeID - 1 != PlayerPrefs.GetInt ("stationID", 0) % 18) {
			return;
		}
		FD_Text.SetActive (false);

		if (wheelsSound.isPlaying) {
			wheelsSound.Stop ();
		}
		if (brakesSound.isPlaying) {
			brakesSound.Stop ();
		}
		Panel_WinLose.SetActive (true);
		LANRIDORFlurry.Instance.pSetEventKeyVal("Player Reaches Station N", routeID.ToString ());
		int penalty = 50;
		int bonus = 50;
	
		if (isWin) {
			txtLoseHeader.text = "STATION";
			txtLoseBonusOrPenalty.text = "Bonus:";
			txtLoseBonusOrPenaltyValue.text = bonus.ToString ();
			score += bonus;
		} else {
			txtLoseHeader.text = "STATION MISSED";
			txtLoseBonusOrPenalty.text = "Penalty:";
			txtLoseBonusOrPenaltyValue.text = penalty.ToString ();
			score -= penalty;
			if (score < 0)
				score = 0;
		}
		FindObjectOfType<AdsScript> ().EndRaceAds ();
		txtLoseIncome.text = Mathf.Round (score).ToString ();
		txtLoseDistance.text = "+ " + missionDistance.ToString ("F1") + " km";

		// Rounded score is added to saved money and the station counter advances, so Continue then
		// loads the next route.
		PlayerPrefs.SetInt ("playerMoney", PlayerPrefs.GetInt ("playerMoney", 0) + Mathf.RoundToInt (score));
		PlayerPrefs.SetInt ("stationID", PlayerPrefs.GetInt ("stationID", 0) + 1);
		PlayerPrefs.SetFloat ("kmTotal", startingDistance + missionDistance);
		txtLoseTotal.text = PlayerPrefs.GetFloat ("kmTotal", 0).ToString ("F1") + " km";
		score = 1;
		missionDistance = 0;
		// Score resets to 1 and time stays frozen until Continue or Menu restores timeScale.
		Time.timeScale = 0;
	}
	public void Pause (int i)
	{
		if (i == 0) {
			if (wheelsSound.isPlaying) {
				wheelsSound.Stop ();
			}
			if (brakesSound.isPlaying) {
				brakesSound.Stop ();
			}
		}
		Time.timeScale = i;
	}
	public void Continue ()
	{
		Panel_WinLose.SetActive (false);
		// stationID was already incremented in WinLose, so this picks the following route child.
		ways = ms.routesParent.GetChild ((PlayerPrefs.GetInt ("stationID", 0) % 18)).GetComponent<ReflexRoute> ().ways;
		int vagonsPosition = getNextWaypointForLoco ();
		foreach (TrainController controller in goContrl) {
			if (controller != null) {
				controller.ways = this.ways;
				// Every car starts from the locomotive's waypoint, offset back by its controller's
				// position value.
				controller.index = vagonsPosition - controller.position;
			}
		}
		waysToGo = ways.Count - goContrl [1].index;
		DoSpeedRegime ();

		missionDistance = 0;
		startingDistance = PlayerPrefs.GetFloat ("kmTotal", 0);
		txtMoney.text = PlayerPrefs.GetInt ("playerMoney", 0).ToString ();
		kilometrage.text = startingDistance.ToString ("F1") + " km";
		calculateOncePerStay = false;
		PlayerPrefs.Save ();
		Time.timeScale = 1;
	}
	public void Menu ()
	{
		Panel_WinLose.SetActive (false);
		speed = 0;
		slider.value = 0;
		score = 0.4f;
		missionDistance = 0;
		// CamSwitch cycles 2 → 0 → 1, so this takes at most two switches.
		while (camNumber != 1) {
			CamSwitch ();
		}
		ms.MenuLoad ();
		PlayerPrefs.Save ();
		Time.timeScale = 1;
	}

	/// <summary>
	/// Walks waypoints while their distance from go[0] keeps shrinking and returns the first index
	/// where it grows, but never less than 6. Distances 50, 30, 10, 12 return 6; if they shrink to
	/// the end, it returns 0.
	/// </summary>
	int getNextWaypointForLoco ()
	{
		float previousDistance = 90000;
		for (int i = 0; i < ways.Count; i++) {
			float distance = Vector3.Distance (go [0].transform.position, ways [i].position);
			if (distance < previousDistance) {
				previousDistance = distance;
			} else {
				return (i > 6 ? i : 6);
			}
		}
		return 0;
	}

	/// <summary>
	/// Sums remaining segment lengths from car 1's waypoint, leaving out the last ten waypoints, in
	/// units of 1000, never negative.
	/// </summary>
	public float GetDistanceToTeBeginningOfNextStation ()
	{
		float wtd = 0;
		for (int i = goContrl [1].index + 1; i < (ways.Count - 10); i++) {
			wtd += Vector3.Distance (ways [i - 1].position, ways [i].position);
		}
		return wtd / 1000 > 0 ? wtd / 1000 : 0;
	}

	/// <summary>
	/// Same sum over every remaining waypoint, with no trim and no clamp.
	/// </summary>
	public float GetDistanceToNextStation ()
	{
		float wtd = 0;
		for (int i = goContrl [1].index + 1; i < (ways.Count); i++) {
			wtd += Vector3.Distance (ways [i - 1].position, ways [i].position);
		}
		return wtd / 1000;
	}
}
