/*
 * A portal building that spawns a random ship prefab every SpawnRate seconds at start, gives it
 * the current level's fuel settings and points it at endPortal. Buying the upgrade switches from
 * l1Stats to l2Stats and restarts the spawn timer with the new interval.
 */
using UnityEngine;
using UnityEngine.UI;

public class Spawner : Building {
  public int nextLevelCost = 5000;

  public SpawnerStats l1Stats = new SpawnerStats {
    SpawnRate = 1,
    chanceShipWillNeedFuel = 0.5f,
    minimumPercentFuelShipWillTake = 0.3f,
    spawnedShipFuelCapacity = 10
  };

  public SpawnerStats l2Stats = new SpawnerStats {
    SpawnRate = 2,
    chanceShipWillNeedFuel = 0.7f,
    minimumPercentFuelShipWillTake = 0.4f,
    spawnedShipFuelCapacity = 15
  };

  [HideInInspector]
  public int currentLevel = 1;

  public const int MAX_LEVEL = 2;

  public GameObject[] ships;
  private SpawnerStats currentStats;

  public Transform start;
  public Transform endPortal;

    void Start () {
      // Called by name, so the string must match the method name; it runs 0.05 s after Start.
      Invoke("RemoveSR", .05f);

      currentStats = l1Stats;
      // SpawnRate serves as both the first delay and the interval in seconds: 1 s at level 1 and 2
      // s at level 2.
      InvokeRepeating("Spawn", currentStats.SpawnRate, currentStats.SpawnRate);
	  }

    void Spawn() {
      int shipIndex = Random.Range(0, ships.Length);
      // The ship is parented to start, keeping the prefab's local placement relative to it, and is
      // then turned 90 degrees about z.
      GameObject newShip = Instantiate(ships[shipIndex], start);
      newShip.transform.Rotate(new Vector3(0f, 0f, 1f), 90f);
      AIShip ship = newShip.GetComponent<AIShip>();

      // Set before the ship's Start runs, so its fuel roll uses these values.
      ship.fuelNeedChance = currentStats.chanceShipWillNeedFuel;
      ship.minimumRefillAmount = currentStats.minimumPercentFuelShipWillTake;
      ship.batteryCapacity = currentStats.spawnedShipFuelCapacity;

      ship.EndPortal = endPortal;
    }

    private void OnDestroy() {
      CancelInvoke("RemoveSR");
    }

    void RemoveSR() {
      //Remove dummy SR
      Destroy(GetDummySpriteRenderer());
    }

    private void LevelUp() {
      if (currentLevel < MAX_LEVEL) {
        currentLevel++;
        currentStats = l2Stats;
        // The old repeating call is cancelled first, so only one spawn timer runs, at the new
        // interval.
        CancelInvoke("Spawn");
        InvokeRepeating("Spawn", currentStats.SpawnRate, currentStats.SpawnRate);
      }
    }

    public override void ShowInfo(BuildingInfoPanel infoPanel) {
      base.ShowInfo(infoPanel);

      infoPanel.Title.text = "Portal";
      infoPanel.InfoBox.text = GetInfoText();
      infoPanel.LevelIndicator.text = "Level " + currentLevel;

      // No Move listener is added, so once the base has cleared it, that button does nothing here.
      infoPanel.DestroyButton.onClick.AddListener(() => {
        Destroy(gameObject);
      });

      infoPanel.UpgradeButton.onClick.AddListener(() => {
        if (GameManager.Instance.CanTakeMoney(nextLevelCost)) {
          GameManager.Instance.TakeMoney(nextLevelCost);
          LevelUp();
        }
      });
    }

    public override void UpdateInfo(BuildingInfoPanel infoPanel) {
      base.UpdateInfo(infoPanel);

      infoPanel.LevelIndicator.text = "Level " + currentLevel;
      infoPanel.InfoBox.text = GetInfoText();

      // Disables Upgrade once MAX_LEVEL is reached.
      infoPanel.UpgradeButton.interactable = currentLevel < MAX_LEVEL;
    }

    private string GetInfoText() {
      // Fractions are shown as percentages, so 0.7 becomes 70%.
      return "Spawn Rate: " + currentStats.SpawnRate
        + "\nShip needs fuel chance: " + (currentStats.chanceShipWillNeedFuel * 100) + "%"
        + "\nMinimum percentage refil: " + (currentStats.minimumPercentFuelShipWillTake * 100) + "%"
        + "\nSpawned ship fuel capacity: " + currentStats.spawnedShipFuelCapacity + "J";
    }

    public override SpriteRenderer GetDummySpriteRenderer() {
      // Searches this object and then its children, returning the first match.
      return GetComponentInChildren<SpriteRenderer>();
    }
}

[System.Serializable]
public class SpawnerStats {
  public float SpawnRate = 1;
  [Range(0, 1)]
  public float chanceShipWillNeedFuel = 0.5f;
  [Range(0, 1)]
  public float minimumPercentFuelShipWillTake = 0.3f;
  public float spawnedShipFuelCapacity = 10;
}
