/*
 * Runs a menu and shop screen whose progress lives in PlayerPrefs. Start reads each key, or writes
 * a default when it is missing, into fields for money, the highest unlocked mission, four upgrade
 * levels and five bought flags, then calls Display and MissionSorter to draw them. Button handlers
 * change the fields in memory and call Display again. SavePP writes them back only when OnDisable
 * runs, while Reward and PlayMission write PlayerPrefs directly. TrainSwitcher moves curr_train
 * through 0..4 and repaints the TrainControllers found in Start.
 */
using UnityEngine;
using UnityEngine.UI;
public class MM : MonoBehaviour
{
    /// <summary>
    /// Display treats 5 as the top level for speedLevel, accelerateLevel and breaksLevel, and 3 for
    /// vagonsLevel. Each level is also the index into GradeCost for the next purchase.
    /// </summary>
    int speedLevel=0;
    int accelerateLevel = 0;
    int breaksLevel = 0;
    int vagonsLevel = 0;
    /// <summary>
    /// Index into trainsBought and the material id passed to ChangeMat. Start doesn't read
    /// "currtrain", so this begins at 0 on every run.
    /// </summary>
    int curr_train = 0;
    int maxmission;
    [Header( "Vagons")]
    public GameObject[] vagons;
   
    public Text moneyText;
    int money;
    public GameObject arrow_L;
    public GameObject arrow_R;
   
    /// <summary>
    /// Filled once in Start, so TrainSwitcher repaints only the TrainControllers that existed at
    /// that moment.
    /// </summary>
    TrainController[] TC;
    [Header( "ShopButtons")]
    public GameObject CostText;
    [Header( "ShopButtons")]
    public GameObject btn_Buy;
    [Header( "ShopButtons")]
    public GameObject btn_Play;
    /// <summary>
    /// A value of 1 marks a bought train, and Start forces index 0 to 1.
    /// </summary>
    int[] trainsBought = new int[5];
    /// <summary>
    /// Cost of the next level, indexed by the current level: at level 2 the upgrade costs 300 and
    /// reaches level 3. Six entries cover levels 0..5, so Display can read GradeCost[5] before it
    /// hides a maxed button.
    /// </summary>
    int[] GradeCost = { 100, 200, 300, 400, 500, 600 };
    public GameObject[] Vagons;
    public Slider[] sliders;
    public Text[] costGrade;
    public GameObject[] btn_buyGrade;
    public GameObject[] blockImages;
    public GameObject Loading;
    public GameObject[] stars;
    // Use this for initialization
    void Start()
    {
        TC = FindObjectsOfType<TrainController>();
        arrow_L.SetActive(false);
       
            if (!PlayerPrefs.HasKey("money"))
            {
                money = 5000;
            money = 0;
                PlayerPrefs.SetInt("money", money);
            }
            else
            {
                money = PlayerPrefs.GetInt("money");
            }
        // Seeded to 1 only when missing; PlayMission overwrites it with the chosen mission.
        if (!PlayerPrefs.HasKey("currmission"))
        {
            PlayerPrefs.SetInt("currmission", 1);
        }
        if (!PlayerPrefs.HasKey("maxmission"))
        {
            PlayerPrefs.SetInt("maxmission", 1);
            maxmission = 1;
        }
        else
        {
            maxmission = PlayerPrefs.GetInt("maxmission");
        }
        //моторы
        if (!PlayerPrefs.HasKey("EngineUpGrade"))
        {
            speedLevel = 0;
            PlayerPrefs.SetInt("EngineUpGrade", 0);
        }
        else {
            speedLevel = PlayerPrefs.GetInt("EngineUpGrade");
        }
        //разгон
        if (!PlayerPrefs.HasKey("AccelerateUpGrade"))
        {
            accelerateLevel = 0;
            PlayerPrefs.SetInt("AccelerateUpGrade", 0);
        }
        else {
            accelerateLevel = PlayerPrefs.GetInt("AccelerateUpGrade");
        }
        //тормоза
        if (!PlayerPrefs.HasKey("BreakUpGrade"))
        {
            breaksLevel = 0;
            PlayerPrefs.SetInt("BreakUpGrade", 0);
        }
        else {
            breaksLevel = PlayerPrefs.GetInt("BreakUpGrade");
        }
        //вагоны
        if (!PlayerPrefs.HasKey("VagonsNumber"))
        {
            vagonsLevel = 0;
            PlayerPrefs.SetInt("VagonsNumber", 0);
        }
        else {
            vagonsLevel = PlayerPrefs.GetInt("VagonsNumber");
        }


        //поезда
        for (int i =0;i< trainsBought.Length;i++)
        {
            // Keys VagonsColor0..4 hold the bought flags. A missing key is stored as 0, so later
            // reads and SavePP find it.
            if (!PlayerPrefs.HasKey("VagonsColor"+i))
            {
                trainsBought [i] = 0;
                PlayerPrefs.SetInt("VagonsColor" + i,0);
            }
            else {
                trainsBought[i] = PlayerPrefs.GetInt("VagonsColor" + i);
            }
        }
        // Train 0 counts as bought whatever was stored, so at least one train can always be
        // played.
        trainsBought[0] = 1;
        PlayerPrefs.SetInt("VagonsColor" + 0, 1);





        // Display needs trainsBought and the levels loaded above, and MissionSorter needs
        // maxmission, so both calls come last.
        Display();
        MissionSorter();
    }
    
    void LoadPP()
    {
        
    }
    /// <summary>
    /// Writes every in-memory field back. Purchases made since Start reach PlayerPrefs only here,
    /// through OnDisable.
    /// </summary>
    void SavePP()
    {
        PlayerPrefs.SetInt("currtrain", curr_train);
        PlayerPrefs.SetInt("money", money);
        PlayerPrefs.SetInt("EngineUpGrade",speedLevel);
        PlayerPrefs.SetInt("AccelerateUpGrade", accelerateLevel);
        PlayerPrefs.SetInt("BreakUpGrade", breaksLevel);
        PlayerPrefs.SetInt("VagonsNumber", vagonsLevel);
        for (int i = 0; i < trainsBought.Length; i++)
        {
            PlayerPrefs.SetInt("VagonsColor" + i, trainsBought[i]);
        }
    }
    void OnDisable()
    {
        SavePP();
    }
    /// <summary>
    /// i == 1 steps right and any other value steps left, stopping at 0 and at 4, the last index of
    /// trainsBought. Each move repaints every TrainController in TC and redraws, then the arrow at
    /// either end is hidden. From 3, a right step reaches 4, shows the left arrow and hides the
    /// right one.
    /// </summary>
    public void TrainSwitcher(int i)
    {
        //To the right
        if (i == 1)
        {
            if (curr_train < 4)
            {
                curr_train++;
                foreach (TrainController tc in TC)
                {
                    tc.ChangeMat(curr_train);
                }

                Display();
                arrow_L.SetActive(true);
            }

        }
        else
        {
            if (curr_train > 0)
            {
                curr_train--;
                foreach (TrainController tc in TC)
                {
                    tc.ChangeMat(curr_train);
                }             
                Display();
                arrow_R.SetActive(true);
            }
        }
        if (curr_train == 4)
        {
            arrow_R.SetActive(false);
        }
        if(curr_train == 0)
        {
            arrow_L.SetActive(false);
        }
    }
    /// <summary>
    /// Shows the cost text and Buy button for an unbought train, and Play otherwise. For each
    /// upgrade it puts the next cost in costGrade and the level on its slider, and at the top level
    /// it hides that cost text and its buy button.
    /// </summary>
    void Display()
    {
        if(trainsBought[curr_train] == 0)
        {
            CostText.SetActive(true);
            btn_Buy.SetActive(true);
            btn_Play.SetActive(false);
        }
        else
        {
            CostText.SetActive(false);
            btn_Buy.SetActive(false);
            btn_Play.SetActive(true);
        }

        moneyText.text = money.ToString();
        //MOTOR
        costGrade[0].text = GradeCost[speedLevel].ToString();
        sliders[0].value = speedLevel;
        if (speedLevel == 5)
        {
            costGrade[0].enabled = false;
            btn_buyGrade[0].SetActive(false);
        }
        //разгон
        costGrade[1].text = GradeCost[accelerateLevel].ToString();
        sliders[1].value = accelerateLevel;
        if (accelerateLevel == 5)
        {
            costGrade[1].enabled = false;
            btn_buyGrade[1].SetActive(false);
        }
        //тормоза
        costGrade[2].text = GradeCost[breaksLevel].ToString();
        sliders[2].value = breaksLevel;
        if (breaksLevel == 5)
        {
            costGrade[2].enabled = false;
            btn_buyGrade[2].SetActive(false);
        }
        //Вагоны
        costGrade[3].text = GradeCost[vagonsLevel].ToString();
        sliders[3].value = vagonsLevel;
        // Shows the first vagonsLevel cars out of three: with vagonsLevel 2, Vagons[0] and
        // Vagons[1] are active and Vagons[2] is hidden.
        for (int i = 0;i<3;i++)
        {
            if (vagonsLevel > i)
            {
                Vagons[i].SetActive(true);
            }
            else
            {
                Vagons[i].SetActive(false);
            }
        }
        if (vagonsLevel == 3)
        {
            costGrade[3].enabled = false;
            btn_buyGrade[3].SetActive(false);
        }
    }
    /// <summary>
    /// Flat price of 200 for the current train; with less money nothing changes. The bought flag
    /// stays in memory until SavePP runs, and GBNHZshow.ShowNow follows each purchase.
    /// </summary>
    public void BuyATrainColor()
    {
        if (money >= 200)
        {
            money = money - 200;
            trainsBought[curr_train] = 1;
            Display();
            FindObjectOfType<GBNHZshow>().ShowNow();
            return;
        }
        else
        {
            return;
        }
    }
    /// <summary>
    /// i picks the upgrade: 1 speed, 2 accelerate, 3 breaks, 4 vagons; any other value does
    /// nothing. The cost is read at the current level before the increment. With speedLevel 2 and
    /// 450 money, it pays 300, leaves 150 and rises to level 3.
    /// </summary>
    public void BuyTrainGrade(int i)
    {
        switch (i)
        {
            case 1:
                if (money >= GradeCost[speedLevel])
                {
                    money = money - GradeCost[speedLevel];
                    speedLevel++;
                    Display();
                    return;

                }
                else
                {
                    return;
                }
                    
            case 2:
                if (money >= GradeCost[accelerateLevel])
                {
                    money = money - GradeCost[accelerateLevel];
                    accelerateLevel++;
                    Display();
                    return;
                }
                else
                {
                    return;
                }
                
            case 3:
                if (money >= GradeCost[breaksLevel])
                {
                    money = money - GradeCost[breaksLevel];
                    breaksLevel++;
                    Display();
                    return;
                }
                else
                {
                    return;
                }
                
            case 4:
                if (money >= GradeCost[vagonsLevel])
                {
                    money = money - GradeCost[vagonsLevel];
                    vagonsLevel++;
                    Display();
                    return;
                }
                else
                {
                    return;
                }
                
        }
    }
    
    /// <summary>
    /// Only missions up to maxmission start. In that case n is stored as currmission, an event is
    /// sent, scene index 1 loads and the Loading object is shown.
    /// </summary>
    public void PlayMission(int n)
    {
        if(maxmission >= n)
        {
            PlayerPrefs.SetInt("currmission", n);
            FindObjectOfType<LANRIDORFlurry>().pSetEventStr("PlayGame");
            Application.LoadLevel(1);
            Loading.SetActive(true);
        }
    }
    /// <summary>
    /// With maxmission 3, blockImages 0..2 are hidden and stars 0..1 are shown, so the highest
    /// unlocked mission gets no star. stars needs an entry for each index reached.
    /// </summary>
    void MissionSorter()
    {
        for (int i = 0;i<blockImages.Length;i++)
        {
            if (maxmission>i)
            {
                blockImages[i].SetActive(false);
            }
            if (maxmission - 1 > i)
            {
                stars[i].SetActive(true);
            }
        }
    }
    public void Close()
    {

        Application.Quit();
    }
    /// <summary>
    /// Adds 100 to the stored money and reloads the field from it, so a stored 300 becomes 400 both
    /// in PlayerPrefs and in money.
    /// </summary>
    public void Reward()
    {
        PlayerPrefs.SetInt("money",PlayerPrefs.GetInt("money")+ 100);
        money = PlayerPrefs.GetInt("money");
        Display();
    }
    public void ShowAdds()
    {
        FindObjectOfType<GBNHZshow>().ShowNow();
    }
}
