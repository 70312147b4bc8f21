/*
 * Central singleton that holds money in pence and the main grid's energy, places buildings and
 * shows their info. SelectBuilding makes a tinted, logic-free copy of a prefab that follows the
 * mouse. Update checks that copy's overlap and the player's cash, and a right-button release buys
 * the real prefab and spawns it there. A left click on a building opens the shared info panel,
 * which is refreshed every frame until it is closed, and PaymentManager's failed-payment event
 * ends the game.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(PaymentManager))]
public class GameManager : MonoBehaviour {
  private static GameManager _instance;

  public BuildingInfoPanel infoPanel;
  public int Money = 100;
  GameObject dummy;
  GameObject selectedToBuild;
  public Color dummyTint = Color.gray;
  public Color dummyCantPlaceTint = Color.red;
  public float MainGridEnergy = 100;

  public Text MoneyDisplay;
  public Text MainGridEnergyDisplay;
  public Text PaymentTimeDisplay;
  public Text PaymentAmountDisplay;
  public GameObject EndGameUI;
  public Text EndScoreDisplay;

  SpriteRenderer DummySpriteRenderer;

  PaymentManager pm;

  public static GameManager Instance {
    get {
      // Looked up in the scene on first use and cached; if none exists it stays null and is
      // searched for again next time.
      if (_instance == null) {
        _instance = FindObjectOfType<GameManager>();
      }

      return _instance;
    }
  }

  Building selectedBuilding;

  void Start() {
    infoPanel.gameObject.SetActive(false);
    EndGameUI.SetActive(false);
    pm = GetComponent<PaymentManager>();
    pm.StartTimer();
    pm.OnSuccessfulPayment.AddListener(() => {
      Debug.Log("Successful Payment");
    });
    pm.OnFailedPayment.AddListener(() => {
      HandleGameEnd();
    });
  }

  private void HandleGameEnd() {
    int hs = PlayerPrefs.GetInt("HighScore", 0);
    // The stored best is replaced only when this run's total is strictly higher.
    if (hs < pm.totalPayment) {
      PlayerPrefs.SetInt("HighScore", pm.totalPayment);
      hs = pm.totalPayment;
    }

    EndScoreDisplay.text = "Total Payed: " + FormatMoney(pm.totalPayment) + "\nBest Payed: " + FormatMoney(hs);
    EndGameUI.SetActive(true);
  }

  public void SelectBuilding(GameObject building) {
    ClearDummy();

    Building buildingComp = building.GetComponent<Building>();
    if (buildingComp == null) {
      Debug.LogError("Tried to select bulding but no building object was found on " + building.name);
    }

    SetDummy(building);
  }

  void SetDummy(GameObject building) {
    // The prefab is kept so that placement spawns it with its logic intact, while the dummy loses
    // its building scripts below.
    selectedToBuild = building;
    dummy = Instantiate(building);

    Building ScriptsNotToCopy = dummy.GetComponent<Building>();

    DummySpriteRenderer = ScriptsNotToCopy.GetDummySpriteRenderer();
    DummySpriteRenderer.color = dummyTint;

    //Remove logic so this isn't an actual instance of the building
    RemoveComponentFromDummy<SolarPanel>();
    RemoveComponentFromDummy<Harvestor>();
    RemoveComponentFromDummy<ChargingStation>();
    RemoveComponentFromDummy<BatteryLevelDrawer>();
    RemoveComponentFromDummy<Spawner>();

  }

  void RemoveComponentFromDummy<T>() where T : MonoBehaviour {
    if (dummy.GetComponent<T>()) {
      Destroy(dummy.GetComponent<T>());
    }
  }

  public void GiveMoney(int amount) {
    Money += amount;
  }

  public bool CanTakeMoney(int amount) {
    return Money >= amount;
  }

  public void TakeMoney(int amount) {
    if (CanTakeMoney(amount)) {
      Money -= amount;
    } else {
      Debug.LogError("Trying to take money when none is available");
    }
  }

  public void SubmitEnergyToMainGrid(float amount) {
    MainGridEnergy += amount;
  }

  /// <summary>
  /// Returns what was actually removed: asking for 8 with 5 stored returns 5 and empties the grid.
  /// </summary>
  public float TakeFromMainGrid(float amount) {
    float takenEnergy = amount;
    if (amount > MainGridEnergy) {
      takenEnergy = MainGridEnergy;
      MainGridEnergy = 0;
    } else {
      MainGridEnergy -= takenEnergy;
    }

    return takenEnergy;
  }

  void ClearDummy() {
    if (dummy != null) {
      // Removed at once rather than at end of frame, so an old dummy never lingers beside a new
      // one.
      DestroyImmediate(dummy);
      DummySpriteRenderer = null;
      selectedToBuild = null;
      dummy = null;
    }

  }

  void Update() {
    if (dummy) {
      dummy.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
      // ScreenToWorldPoint keeps the camera's depth, so z is flattened to 0.
      dummy.transform.position = new Vector3(dummy.transform.position.x, dummy.transform.position.y, 0);

      bool hasCash = CanTakeMoney(selectedToBuild.GetComponent<Building>().cost);

      //Checking if can place
      Collider2D ownCollider = dummy.GetComponent<Collider2D>();
      // Tests the dummy's axis-aligned bounds box; any collider there other than its own blocks
      // placement.
      Collider2D[] colliders = Physics2D.OverlapAreaAll(ownCollider.bounds.min, ownCollider.bounds.max);

      // Starting from hasCash makes an unaffordable spot tint red too.
      bool canPlace = hasCash;

      foreach (Collider2D c in colliders) {
        if (c != ownCollider) {
          canPlace = false;
          break;
        }
      }

      if (Input.GetMouseButtonUp(1) && canPlace && hasCash) {
        TakeMoney(selectedToBuild.GetComponent<Building>().cost);

        GameObject newBuilding = Instantiate(selectedToBuild);
        newBuilding.transform.position = dummy.transform.position;

        ClearDummy();
      } else {
        DummySpriteRenderer.color = canPlace ? dummyTint : dummyCantPlaceTint;
      }
    }

    // Selection works only while nothing is being placed, and clicks over UI are ignored.
    if (Input.GetMouseButtonDown(0) && !dummy) {
      if (!EventSystem.current.IsPointerOverGameObject()) {

        Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Collider2D collider = Physics2D.OverlapPoint(mousePosition);

        if (collider) {
          Building building = collider.GetComponent<Building>();

          if (building) {
            building.ShowInfo(infoPanel);
            selectedBuilding = building;
          } else {
            CloseInfoPanel();
          }
        } else {
          CloseInfoPanel();
        }
      }
    }

    if (Input.GetButtonDown("Cancel")) {
      ClearDummy();
      CloseInfoPanel();
    }

    //Control info Panel if it's open
    if (selectedBuilding) {
      // Refreshed every frame; a destroyed building compares equal to null, so the else branch
      // then closes its panel.
      selectedBuilding.UpdateInfo(infoPanel);
    } else if (infoPanel.gameObject.activeSelf) {
      CloseInfoPanel();
    }

    // {0:00} pads to two integer digits and rounds: 5.4 shows 05 and 123.6 shows 124.
    MainGridEnergyDisplay.text = string.Format("Main Grid: {0:00}J", MainGridEnergy);
    MoneyDisplay.text = "Money: " + GetMoneyString();
    PaymentTimeDisplay.text = "Time to payment: " + pm.GetSecondsToNextPayment() + "s";
    PaymentAmountDisplay.text = "Next Payment: " + FormatMoney(pm.GetNextPayment());
  }

  void CloseInfoPanel() {
    selectedBuilding = null;
    infoPanel.gameObject.SetActive(false);
  }

  public string GetMoneyString() {
    return FormatMoney(Money);
  }

  /// <summary>
  /// Splits pence into pounds and two-digit pence: 1234 gives £12.34 and 5 gives £0.05.
  /// </summary>
  public string FormatMoney(int inPence) {
    int pence = inPence % 100;
    int pounds = inPence / 100;


    string penceString = pence >= 10 ? string.Empty + pence : "0" + pence;

    return string.Format("£{0}.{1}", pounds, penceString);
  }
}
