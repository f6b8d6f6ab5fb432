/*
 * Shows the player's owned cars in the garage panel by refilling the car list from SpawnManager.
 * It draws the selected car's icon, stat bars and stat numbers from the stats for that car's
 * current level. Start waits for GameDataManager to report car data loaded before rebuilding the
 * list. GameDataManager's refresh event redraws the panel while this component is enabled. An
 * empty list shows dashes, empty bars and a black icon tint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.AddressableAssets;
public class MultiplayerGarage : MonoBehaviour
{

    [SerializeField] private Car car;
    [SerializeField] private Car[] OwnedCars;
    [SerializeField] private CarClass carClass;
    [Header("Garage Related")]
    private int selectedCarNum;
    private int SelectedClassOption;
    private CarStats carstat;

    [Header("Garage UI")]
    [SerializeField] private Image G_CarImage;
    [SerializeField] private Image G_topSpeed;
    [SerializeField] private Image G_acceleration;
    [SerializeField] private Image G_handeling;
    [SerializeField] private Image G_durability;
    [SerializeField] private TextMeshProUGUI t_Speed;
    [SerializeField] private TextMeshProUGUI t_Acceleration;
    [SerializeField] private TextMeshProUGUI t_Durability;
    [SerializeField] private TextMeshProUGUI t_Handeling;

    /// <summary>
    /// These values count as a full bar for each stat in DisplayStats.
    /// </summary>
    private readonly float maxSpeed = 28.13f;
    private readonly float maxAcceleration = 5f;
    private readonly float maxDurability = 90f;
    private readonly float maxHandeling = 50f;


    [SerializeField] private List<Car> CurrentCarList = new List<Car>();
    private SpawnManager spawnManager;
    private bool initial;

    private void OnEnable()
    {
        // Unsubscribed in OnDisable so a disabled garage is not redrawn by the event.
        GameDataManager.instance.OnRefreshUi += RefreshCanvas;
        spawnManager = SpawnManager.Instance;

        if (spawnManager == null)
        {
            // If SpawnManager is still null, try to find it
            spawnManager = FindAnyObjectByType<SpawnManager>();
            // Without a SpawnManager the initial build is skipped and the panel keeps whatever it
            // showed.
            if (spawnManager == null)
            {
                return;
            }
        }

        Init(true);
    }
    private void Start()
    {
        StartCoroutine(InitializeGarage());
    }
    private IEnumerator InitializeGarage()
    {
        GameDataManager.instance.PlayerDataUpdate();
        GameDataManager.instance.GetToken();
        GameDataManager.instance.CarAsNFTGarage();

        // Wait until GameDataManager finishes loading data
        yield return new WaitUntil(() => GameDataManager.instance.CarDataLoaded);

        Init(true);
        GarageStatsUpdate(selectedCarNum);
    }
    private void Init(bool Initial)
    {
        initial = Initial;
        // Cleared first because Init runs from both OnEnable and the loading coroutine; without
        // this the owned cars would be added twice.
        CurrentCarList.Clear();
        OwnedCars = spawnManager.GetPlayerCars(false);

        UpdateCarList();
        RefreshCanvas();
    }

    private void RefreshCanvas()
    {
        UpdateCarInfo();
    }

    private void UpdateCarList()
    {
        if (OwnedCars.Length != 0)
        {
            FillCarList();
        }
    }

    private void FillCarList()
    {
        foreach (Car c in OwnedCars)
        {
            CurrentCarList.Add(c);
        }

        UpdateCarInfo();
    }

    private void UpdateCarInfo()
    {
        if (CurrentCarList.Count > 0)
        {
            G_CarImage.color = Color.white;
         
            GarageStatsUpdate(selectedCarNum);
        }
        else
        {
           CarStatsAtZero();
            G_CarImage.color = Color.black;
            Debug.Log("Nothing To Show");
        }
    }

    private void CarStatsAtZero()
    {
        t_Speed.text = "--";
        t_Durability.text = "--";
        t_Handeling.text ="--";
        t_Acceleration.text = "--";

        G_topSpeed.fillAmount = 0;
        G_acceleration.fillAmount = 0;
        G_handeling.fillAmount = 0;
        G_durability.fillAmount = 0;
    }

    private float DisplayStats(float Max, float Current)
    {
        // Works out to Current / Max, so a topSpeed of 14.065 against 28.13 gives 0.5, a
        // half-filled bar.
        return ((Current * 100) / Max) * 0.01f;
    }

    /// <summary>
    /// i indexes CurrentCarList and must be within its range; callers pass selectedCarNum.
    /// </summary>
    private void GarageStatsUpdate(int i)
    {
        if (CurrentCarList.Count < 1)
        {
            Debug.Log("No cars in CurrentCarList.");
            return;
        }

        // Every flag is cleared first so exactly one car in the list ends up marked SelectedCar.
        foreach (Car c in CurrentCarList)
        {
            c.SelectedCar = false;
        }

        CurrentCarList[i].SelectedCar = true;
        car = CurrentCarList[i];
        Carstat stat = car.carstatsHolder.level[car.CarLevel];

        // Update UI Image for the car
        G_CarImage.sprite = car.carIcon;

        // Update UI fill bars based on maxSpeed, maxAcceleration, etc.
        G_topSpeed.fillAmount = DisplayStats(maxSpeed, stat.topSpeed);
        G_acceleration.fillAmount = DisplayStats(maxAcceleration, stat.accleration);
        G_handeling.fillAmount = DisplayStats(maxHandeling, stat.handling);
        G_durability.fillAmount = DisplayStats(maxDurability, stat.maxHealth);

        // Update text indicators
        int calculatedSpeed = Mathf.RoundToInt(stat.topSpeed * 7.2f);
        t_Speed.text = calculatedSpeed.ToString();

        t_Durability.text = stat.maxHealth.ToString();
        t_Handeling.text = stat.handling.ToString();
        int calculatedAcceleration = Mathf.RoundToInt(stat.accleration * 7.2f * 2);
        t_Acceleration.text = calculatedAcceleration.ToString();
    }



    private void OnDisable()
    {
        GameDataManager.instance.OnRefreshUi -= RefreshCanvas;
    }

    private void Update()
    {
        
    }
}
