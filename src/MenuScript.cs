/*
 * Drives the train menu and shop. Awake loads ownership, per-train stats, money, kilometres and
 * station from PlayerPrefs, and assigns gm.ways from a route picked by stationID; Builder then
 * spawns the selected train from those stats. TrainStats packs each train's four levels into one
 * decimal number stored under train_N_stats. Shop handlers check money against the cost tables,
 * save to PlayerPrefs at once, then call RefreshView to redraw and, when the train or car count
 * changes, RefreshTrain to rebuild. OnStartGameClick copies the stats into gm and switches to the
 * game canvas; MenuLoad switches back and rebuilds the menu view.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuScript : MonoBehaviour
{
    // === === === LANDS === === === //
    [Header( "=== Scene Settings ===")]
    public AdsScript adsScript;
    public GameObject menuCanvas;
    public GameObject gameCanvas;
    public GM gm;
    public Transform routesParent;
    public AudioSource menuMusic;

    [Header( "Train")]
    public GameObject locomotion;
    public GameObject vagon0;
    public GameObject vagon1;
    public GameObject vagon2;
    public GameObject vagon3;

    // === === === WINDOWS === === === //
    [Header( "=== UI Settings ===")]
    public GameObject windowOrigin;
    public GameObject windowShop;
    public Text moneyShop;
    Color32 btnActive;
    Color32 btnInactive;

    // === === === SHOP === === === //

    [Header( "=== UI Shop ===")]
    public GameObject rewardButton;
    /// <summary>
    /// Train ids run 0..4; trainsCosts, baseStats, limitStats and the hard-coded 4 below all
    /// depend on this count.
    /// </summary>
    const int trainsTotal = 5;
    /// <summary>
    /// Price by train id. Train 0 costs 0 and is marked owned in Awake anyway.
    /// </summary>
    int[] trainsCosts = { 0, 500, 800, 1400, 2500 };
    /// <summary>
    /// Cost of the next speed, acceleration or brakes level, indexed by the current level. A stat
    /// at its limit shows FULL instead, and no limit exceeds 5, so indices stay within 0..4.
    /// </summary>
    int[] statsCosts = { 180, 230, 280, 360, 450 };
    /// <summary>
    /// Cost of the next car, indexed by the current car count 0..2; every train's car limit is 3.
    /// </summary>
    int[] vagonsCosts = { 360, 460, 560 };
    public GameObject CHEATPanel;
    public Image btnPlay;

    public GameObject trainBuyPanel;
    public Image trainBuyBtn;
    public Text trainCost;
    public GameObject prevTrain;
    public GameObject nextTrain;
    public GameObject btnStartGame;

    public ShopBarScript[] shopBars;
    public Text vagonShop;
    public Text[] shopItemTexts;
    public Image[] shopItemButtons;
    /// <summary>
    /// One flag per train id, loaded from train_N_owned where 1 means owned.
    /// </summary>
    bool[] trainsOwned;

    // === === === INFO === === === //
    //необходимый объем информации об ИГРОКЕ
    [Header( "=== Info ===")]
    public Camera menuCamera;
    public int kmPassed;
    public int stationID;
    public int playerMoney;
    public int playerTrainID;
    // stats: [0]:speed, [1]:acceleration, [2]:brakes, [3]:vagons, total length = 4;
    public TrainStats[] playerStats;

    /// <summary>
    /// One packed entry per train id, used when train_N_stats is missing. For example, 12320
    /// unpacks to speed 2, acceleration 3, brakes 2 and vagons 0.
    /// </summary>
    TrainStats[] baseStats = { 10000, 10110, 11210, 12120, 12320 };
    /// <summary>
    /// Per-train ceilings in the same packing: 13343 means speed 3, acceleration 3, brakes 4 and
    /// vagons 3.
    /// </summary>
    TrainStats[] limitStats = { 13233, 13343, 14443, 14453, 15553 };
    /// <summary>
    /// Four single-digit levels. Each must stay within 0..9, because packing multiplies by powers
    /// of ten and a 10 would carry into the next digit.
    /// </summary>
    public struct TrainStats
    {
        int speed;
        int acceleration;
        int brakes;
        int vagons;

        /// <summary>
        /// Index 0 is speed, 1 acceleration and 2 brakes; any other index reads or writes vagons.
        /// Because array elements are variables, playerStats[id][i]++ changes the stored struct in
        /// place.
        /// </summary>
        public int this[int i]
        {
            get
            {
                return i == 0 ? speed : i == 1 ? acceleration : i == 2 ? brakes : vagons;
            }
            set
            {
                if (i == 0) { speed = value; }
                else if (i == 1) { acceleration = value; }
                else if (i == 2) { brakes = value; }
                else { vagons = value; }
            }
        }

        /// <summary>
        /// Reads the digits by division and modulo, and %10 drops the leading 1 of the five-digit
        /// form. For 11210, 11210 / 1000 is 11 and % 10 gives speed 1.
        /// </summary>
        public static implicit operator TrainStats(int fournumber)
        {
            return new TrainStats()
            {
                speed = fournumber / 1000 % 10,
                acceleration = fournumber / 100 % 10,
                brakes = fournumber / 10 % 10,
                vagons = fournumber % 10
            };
        }

        /// <summary>
        /// Repacks with a leading 10000, so speed 2, acceleration 3, brakes 2 and vagons 0 give
        /// 12320, which the implicit conversion reads back unchanged.
        /// </summary>
        public static explicit operator int (TrainStats Ts)
        {
            return 10000 + 1000 * Ts.speed + 100 * Ts.acceleration + 10 * Ts.brakes + Ts.vagons;
        }
    }

    // === === === MAIN === === === //
    void Awake()
    {
        gameCanvas.SetActive(false);
        menuCanvas.SetActive(true);

        // Ownership is a 0/1 int per train key, and train 0 is forced owned afterwards.
        trainsOwned = new bool[trainsTotal];
        for (int i = 0; i < trainsTotal; i++)
        {
            trainsOwned[i] = PlayerPrefs.GetInt("train_" + i + "_owned", 0) == 1;
        }
        trainsOwned[0] = true;

        playerStats = new TrainStats[trainsTotal];
        for (int i = 0; i < trainsTotal; i++)
        {
            // Saved stats replace the base packing for each train; a missing key falls back to
            // baseStats.
            if (PlayerPrefs.HasKey("train_" + i + "_stats"))
            {
                playerStats[i] = PlayerPrefs.GetInt("train_" + i + "_stats");
            }
            else
            {
                playerStats[i] = baseStats[i];
            }
        }

        kmPassed = PlayerPrefs.GetInt("kmPassed", 0);
        stationID = PlayerPrefs.GetInt("stationID", 0);
        CHEATPanel.SetActive(false);

        playerMoney = PlayerPrefs.GetInt("playerMoney", 0);

        // Deactivating and then activating leaves the button active. If it started active, its
        // components receive OnDisable and then OnEnable.
        rewardButton.SetActive(false);
        rewardButton.SetActive(true);

        btnActive = new Color32(255, 255, 255, 255);
        btnInactive = new Color32(255, 255, 255, 127);

        playerTrainID = PlayerPrefs.GetInt("playerTrainID", 0);

        // stationID % 18 picks the route child, so stationID 20 uses child 2. routesParent needs a
        // child for each remainder reached.
        gm.ways = routesParent.GetChild(stationID % 18).GetComponent<ReflexRoute>().ways;

        // Each waypoint turns to face the next one; the last keeps its own rotation.
        for (int i = 0; i < gm.ways.Count - 1; i++)
            gm.ways[i].LookAt(gm.ways[i + 1]);

        // Builder reads gm.ways, so it must run after the route is assigned.
        Builder();

        windowOrigin.SetActive(true);
        windowShop.SetActive(false);
    }

    /// <summary>
    /// The vagons digit of the selected train, 0..3, gives 1..4 cars behind the locomotive; gm.go
    /// has five slots, and unused ones stay null. The locomotive spawns at ways[6] and the first
    /// car at ways[5]. Each later car spawns 12 units behind the previous car's first child along
    /// that car's forward, aims at that child and turns to face it. Only cars get ChangeMat with
    /// the train id. A digit outside 0..3 spawns nothing.
    /// </summary>
    void Builder()
    {
        gm.go = new GameObject[trainsTotal];
        gm.goContrl = new TrainController[trainsTotal];

        switch (playerStats[playerTrainID][3])
        {
            case 0:
                gm.go[0] = Instantiate(locomotion, gm.ways[6].position, gm.ways[0].rotation);
                gm.goContrl[0] = gm.go[0].GetComponent<TrainController>();

                // target is declared in this case but is in scope for the whole switch, so the
                // later cases assign it without declaring it.
                Transform target = gm.go[0].transform.GetChild(0);

                gm.go[1] = Instantiate(vagon0, gm.ways[5].position, gm.ways[0].rotation);
                gm.go[1].GetComponent<TrainController>().ChangeMat(playerTrainID);
                gm.goContrl[1] = gm.go[1].GetComponent<TrainController>();
                gm.go[1].GetComponent<TrainController>().aim = target;
                gm.go[1].transform.LookAt(target);

                target = gm.go[1].transform.GetChild(0);
                break;

            case 1:
                gm.go[0] = Instantiate(locomotion, gm.ways[6].position, gm.ways[0].rotation);
                gm.goContrl[0] = gm.go[0].GetComponent<TrainController>();

                target = gm.go[0].transform.GetChild(0);

                gm.go[1] = Instantiate(vagon0, gm.ways[5].position, gm.ways[0].rotation);
                gm.go[1].GetComponent<TrainController>().ChangeMat(playerTrainID);
                gm.goContrl[1] = gm.go[1].GetComponent<TrainController>();
                gm.go[1].GetComponent<TrainController>().aim = target;
                gm.go[1].transform.LookAt(target);

                target = gm.go[1].transform.GetChild(0);

                // With vagons 1: go[0] is the locomotive, go[1] is vagon0 aimed at the
                // locomotive's child, and go[2] is vagon1 aimed at go[1]'s child.
                gm.go[2] = Instantiate(vagon1, target.position - gm.go[1].transform.forward * 12, gm.ways[0].rotation);
                gm.go[2].GetComponent<TrainController>().ChangeMat(playerTrainID);
                gm.goContrl[2] = gm.go[2].GetComponent<TrainController>();
                gm.go[2].GetComponent<TrainController>().aim = target;
                gm.go[2].transform.LookAt(target);

                target = gm.go[2].transform.GetChild(0);
                break;

            case 2:
                gm.go[0] = Instantiate(locomotion, gm.ways[6].position, gm.ways[0].rotation);
                gm.goContrl[0] = gm.go[0].GetComponent<TrainController>();

                target = gm.go[0].transform.GetChild(0);

                gm.go[1] = Instantiate(vagon0, gm.ways[5].position, gm.ways[0].rotation);
                gm.go[1].GetComponent<TrainController>().ChangeMat(playerTrainID);
                gm.goContrl[1] = gm.go[1].GetComponent<TrainController>();
                gm.go[1].GetComponent<TrainController>().aim = target;
                gm.go[1].transform.LookAt(target);

                target = gm.go[1].transform.GetChild(0);

                gm.go[2] = Instantiate(vagon1, target.position - gm.go[1].transform.forward * 12, gm.ways[0].rotation);
                gm.go[2].GetComponent<TrainController>().ChangeMat(playerTrainID);
                gm.goContrl[2] = gm.go[2].GetComponent<TrainController>();
                gm.go[2].GetComponent<TrainController>().aim = target;
                gm.go[2].transform.LookAt(target);

                target = gm.go[2].transform.GetChild(0);

                gm.go[3] = Instantiate(vagon2, target.position - gm.go[2].transform.forward * 12, gm.ways[0].rotation);
                gm.go[3].GetComponent<TrainController>().ChangeMat(playerTrainID);
                gm.goContrl[3] = gm.go[3].GetComponent<TrainController>();
                gm.go[3].GetComponent<TrainController>().aim = target;
                gm.go[3].transform.LookAt(target);

                target = gm.go[3].transform.GetChild(0);
                break;

            case 3:
                gm.go[0] = Instantiate(locomotion, gm.ways[6].position, gm.ways[0].rotation);
                gm.goContrl[0] = gm.go[0].GetComponent<TrainController>();

                target = gm.go[0].transform.GetChild(0);

                gm.go[1] = Instantiate(vagon0, gm.ways[5].position, gm.ways[0].rotation);
                gm.go[1].GetComponent<TrainController>().ChangeMat(playerTrainID);
                gm.goContrl[1] = gm.go[1].GetComponent<TrainController>();
                gm.go[1].GetComponent<TrainController>().aim = target;
                gm.go[1].transform.LookAt(target);

                target = gm.go[1].transform.GetChild(0);

                gm.go[2] = Instantiate(vagon1, target.position - gm.go[1].transform.forward * 12, gm.ways[0].rotation);
                gm.go[2].GetComponent<TrainController>().ChangeMat(playerTrainID);
                gm.goContrl[2] = gm.go[2].GetComponent<TrainController>();
                gm.go[2].GetComponent<TrainController>().aim = target;
                gm.go[2].transform.LookAt(target);

                target = gm.go[2].transform.GetChild(0);

                gm.go[3] = Instantiate(vagon2, target.position - gm.go[2].transform.forward * 12, gm.ways[0].rotation);
                gm.go[3].GetComponent<TrainController>().ChangeMat(playerTrainID);
                gm.goContrl[3] = gm.go[3].GetComponent<TrainController>();
                gm.go[3].GetComponent<TrainController>().aim = target;
                gm.go[3].transform.LookAt(target);

                target = gm.go[3].transform.GetChild(0);

                gm.go[4] = Instantiate(vagon3, target.position - gm.go[3].transform.forward * 12, gm.ways[0].rotation);
                gm.go[4].GetComponent<TrainController>().ChangeMat(playerTrainID);
                gm.goContrl[4] = gm.go[4].GetComponent<TrainController>();
                gm.go[4].GetComponent<TrainController>().aim = target;
                gm.go[4].transform.LookAt(target);
                break;
        }
    }
    void Update()
    {
        // Redrawn every frame, so money changes show even where RefreshView isn't called.
        moneyShop.text = playerMoney.ToString();
    }
    /// <summary>
    /// Redraws the shop for playerTrainID. An unowned train gets the buy panel and its cost, an
    /// owned one gets the start buttons, and the arrow at either end of 0..4 is hidden.
    /// </summary>
    public void RefreshView()
    {
        //play btn
        btnPlay.gameObject.SetActive(trainsOwned[playerTrainID]);
        trainCost.text = trainsCosts[playerTrainID].ToString();
        // Dims the button to about half alpha when money is short; the button itself stays shown.
        trainBuyBtn.color = playerMoney < trainsCosts[playerTrainID] ? btnInactive : btnActive;
        trainBuyPanel.SetActive(!trainsOwned[playerTrainID]);
        //switch btns
        prevTrain.SetActive(!(playerTrainID == 0));
        nextTrain.SetActive(!(playerTrainID == 4));

        btnStartGame.SetActive(trainsOwned[playerTrainID]);

        // Four shop items: items 0..2 use statsCosts and a shop bar, and item 3 uses vagonsCosts
        // and has no bar. Prices come from the current level, so brakes level 2 shows 280. At the
        // limit the text reads FULL and the button is hidden, as it also is for an unowned train.
        for (int i = 0; i < 4; i++)
        {
            if (i < 3) { shopBars[i].Show(playerStats[playerTrainID][i], limitStats[playerTrainID][i]); }
            shopItemTexts[i].gameObject.SetActive(trainsOwned[playerTrainID]);
            if (i < 3)
            {
                shopItemTexts[i].text = playerStats[playerTrainID][i] == limitStats[playerTrainID][i] ? "FULL" : statsCosts[playerStats[playerTrainID][i]].ToString();
            }
            else
            {
                shopItemTexts[i].text = playerStats[playerTrainID][i] == limitStats[playerTrainID][i] ? "FULL" : vagonsCosts[playerStats[playerTrainID][i]].ToString();
            }
            shopItemButtons[i].gameObject.SetActive(playerStats[playerTrainID][i] < limitStats[playerTrainID][i] && trainsOwned[playerTrainID]);
            if (shopItemButtons[i].gameObject.activeSelf)
            {
                if (i < 3)
                {
                    shopItemButtons[i].color = playerMoney < statsCosts[playerStats[playerTrainID][i]] ? btnInactive : btnActive;
                }
                else
                {
                    shopItemButtons[i].color = playerMoney < vagonsCosts[playerStats[playerTrainID][i]] ? btnInactive : btnActive;
                }
            }
        }

        vagonShop.text = playerStats[playerTrainID][3] + " / 3";
    }

    public void RefreshTrain()
    {
        // Destroy takes effect at the end of the frame, while Builder replaces gm.go with a new
        // array at once.
        for (int i = 0; i < gm.go.Length; i++)
            Destroy(gm.go[i]);
        Builder();
    }

    /// <summary>
    /// Clamps at 0. The rebuild brings in new cars whose cameras HideGameCameras then disables,
    /// which is why it runs last.
    /// </summary>
    public void OnPrevTrainClick()
    {
        playerTrainID--;
        if (playerTrainID < 0)
            playerTrainID = 0;

        RefreshView();
        RefreshTrain();
        HideGameCameras();
    }
    public void OnNextTrainClick()
    {
        playerTrainID++;
        // Clamps at 4, the last train id.
        if (playerTrainID == trainsTotal)
            playerTrainID = 4;

        RefreshView();
        RefreshTrain();
        HideGameCameras();
    }

    public void OnBuyTrainClick()
    {
        // Train 0 costs 0, so buying it succeeds with any amount of money.
        if (playerMoney >= trainsCosts[playerTrainID])
        {
            // Money and ownership are saved and flushed before the event and ad calls.
            playerMoney -= trainsCosts[playerTrainID];
            trainsOwned[playerTrainID] = true;
            PlayerPrefs.SetInt("playerMoney", playerMoney);
            PlayerPrefs.SetInt("train_" + playerTrainID + "_owned", 1);
            PlayerPrefs.Save();
            LANRIDORFlurry.Instance.pSetEventKeyVal("Player Buys Train N", playerTrainID.ToString());
            adsScript.BuyTrainAds();
            RefreshView();
        }
    }
    public void OnBuyStatClick(int i)
    {
        // i is 0..3, as in the TrainStats indexer. The limit check comes first, so the cost index
        // stays inside the tables. With train 2 stored as 11210, buying speed (i 0) costs
        // statsCosts[1] = 230 and saves 12210.
        if (playerStats[playerTrainID][i] < limitStats[playerTrainID][i])
        {
            if ((i < 3 && playerMoney >= statsCosts[playerStats[playerTrainID][i]]) ||
                (i == 3 && playerMoney >= vagonsCosts[playerStats[playerTrainID][i]]))
            {
                if (i < 3) { playerMoney -= statsCosts[playerStats[playerTrainID][i]]; }
                else { playerMoney -= vagonsCosts[playerStats[playerTrainID][i]]; }
                playerStats[playerTrainID][i]++;
                PlayerPrefs.SetInt("playerMoney", playerMoney);
                PlayerPrefs.SetInt("train_" + playerTrainID + "_stats", (int)playerStats[playerTrainID]);
                PlayerPrefs.Save();
                string pIndex = i == 0 ? "Speed" : i == 1 ? "Acceler" : i == 2 ? "Brakes" : "Vagons";
                LANRIDORFlurry.Instance.pSetEventKeyVal("Player Buys Stat", pIndex);
                RefreshView();
                // Only a new car changes the train's length, so only then is it rebuilt and its
                // cameras hidden.
                if (i == 3)
                {
                    RefreshTrain();
                    HideGameCameras();
                }
            }
        }
    }

    public void OnStartGameClick()
    {
        // Stores the chosen train and station so Awake restores them next time.
        PlayerPrefs.SetInt("playerTrainID", playerTrainID);
        PlayerPrefs.SetInt("stationID", stationID);
        PlayerPrefs.Save();
        adsScript.isRace = true;
        adsScript.raceTimer = 150;
        // DestroyImmediate removes the menu camera copy now, before RefreshTrain and CamStart run
        // in this same call.
        if (menuCamera != null) { DestroyImmediate(menuCamera.gameObject); }
        gm.ways = routesParent.GetChild(stationID % 18).GetComponent<ReflexRoute>().ways;
        RefreshTrain();
        // Speed level 3 gives maxSpeed 80, and level 0 gives 50.
        gm.maxSpeed = 50 + playerStats[playerTrainID][0] * 10;
        gm.accelLevel = playerStats[playerTrainID][1];
        gm.brakesLevel = playerStats[playerTrainID][2];
        gm.VagonsNumber = playerStats[playerTrainID][3];
        // goContrl[1] is the first car, which Builder creates for every vagons digit from 0 to 3.
        gm.waysToGo = gm.ways.Count - gm.goContrl[1].index;

        // Called after the four stat fields above have been set.
        gm.DoSpeedRegime();
        gm.missionDistance = 0;
        // kmTotal is read as a float and shown with one decimal, so 12.34 appears as 12.3 km.
        gm.startingDistance = PlayerPrefs.GetFloat("kmTotal", 0.0f);
        gm.txtMoney.text = playerMoney.ToString();
        gm.kilometrage.text = gm.startingDistance.ToString("F1") + " km";
        gm.calculateOncePerStay = false;
        gm.CamStart();
        Time.timeScale = 1;
        if(menuMusic.isPlaying)
        menuMusic.Stop();

        LANRIDORFlurry.Instance.pSetEventStr("Player Starts Game");

        gameCanvas.SetActive(true);
        menuCanvas.SetActive(false);
    }

    public void MenuLoad()
    {
        adsScript.isRace = false;
        gameCanvas.SetActive(false);
        menuCanvas.SetActive(true);

        // === === === INFO === === === // 
        playerMoney = PlayerPrefs.GetInt("playerMoney", 0);
        // Money and station are read back from PlayerPrefs rather than kept from before the race,
        // and the route is picked again from the station.
        stationID = PlayerPrefs.GetInt("stationID", 0);
        gm.ways = routesParent.GetChild(stationID % 18).GetComponent<ReflexRoute>().ways;

        windowOrigin.SetActive(true);
        windowShop.SetActive(false);

        if (!menuMusic.isPlaying)
            menuMusic.Play();

        // RefreshTrain must come before InitMenuCam, which copies a camera from the new gm.go[1].
        RefreshView();
        RefreshTrain();
        InitMenuCam();
    }

    /// <summary>
    /// Copies the first enabled camera among gm.go[1]'s children into menuCamera at the same
    /// position and rotation, then disables every other camera. If none is enabled, menuCamera
    /// keeps its old value.
    /// </summary>
    public void InitMenuCam()
    {
        Camera[] cams = gm.go[1].GetComponentsInChildren<Camera>();
        foreach (Camera cam in cams)
        {
            if (cam.enabled)
            {
                menuCamera = Instantiate<Camera>(cam);
                menuCamera.transform.position = cam.transform.position;
                menuCamera.transform.rotation = cam.transform.rotation;
                break;
            }
        }
        HideGameCameras();
    }

    public void HideGameCameras()
    {
        Debug.Log("Hiding game cams");
        // FindObjectsOfType returns cameras on active objects only. Each one except menuCamera is
        // disabled, so with no menuCamera set, every camera found is turned off.
        Camera[] cams = FindObjectsOfType<Camera>();
        foreach (Camera cam in cams)
        {
            if (cam != menuCamera)
            { cam.enabled = false; }
        }
    }

    //Money Rewards

    public void RewardMoney(int amount)
    {
        // Money is written to PlayerPrefs without a Save call here.
        LANRIDORFlurry.Instance.pSetEventStr("Player Watched Rewarded Video");
        playerMoney += amount;
        PlayerPrefs.SetInt("playerMoney", playerMoney);
        RefreshView();
    }

    public void CheatMoney()
    {
        playerMoney += 1000;
        PlayerPrefs.SetInt("playerMoney", playerMoney);
        RefreshView();
    }

    public void CheatRewind()
    {
        // Clears every PlayerPrefs key, including ownership, stats and money, then reloads scene
        // index 0 so Awake starts from defaults.
        PlayerPrefs.DeleteAll();
        Application.LoadLevel(0);
    }
}
