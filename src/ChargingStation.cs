/*
 * A building where one ship at a time parks and draws energy from the main grid, paying the player
 * for each joule taken.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChargingStation : Building {
  public Transform ShipParkPosition;

  [HideInInspector]
  public bool InUse;

  public float costPerJoule = 100;

  public float TakeEnergy(float amount) {
    float takenEnergy = GameManager.Instance.TakeFromMainGrid(amount);
    // Money counts pence and the fee is rounded down: 0.033 J at 100 per joule is 3.3, so 3 pence.
    int chargeRequired = Mathf.FloorToInt(takenEnergy * costPerJoule);

    GameManager.Instance.GiveMoney(chargeRequired);
    return takenEnergy;
  }

  public override void ShowInfo(BuildingInfoPanel infoPanel) {
    base.ShowInfo(infoPanel);

    infoPanel.Title.text = "Charging Station";
    infoPanel.InfoBox.text = GetInfoText();
    infoPanel.LevelIndicator.text = "Level 0";

    infoPanel.DestroyButton.onClick.AddListener(() => {
      Destroy(gameObject);
    });

    infoPanel.MoveButton.onClick.AddListener(() => {
      Debug.Log("Adding movement of buildings later");
    });

    infoPanel.UpgradeButton.interactable = false;
  }

  public override void UpdateInfo(BuildingInfoPanel infoPanel) {
    base.UpdateInfo(infoPanel);
    infoPanel.InfoBox.text = GetInfoText();
  }

  private string GetInfoText() {
    return "Cost per joule: " + costPerJoule + "\nIn use: " + (InUse ? "true" : "false");
  }

  /// <summary>
  /// The first caller reserves the station until Leave; later callers get false and try another
  /// station.
  /// </summary>
  public bool RequestUse(AIShip ship) {
    if (!InUse) {
      InUse = true;
      return true;
    }

    return false;
  }

  public void Leave()
  {
    InUse = false;
  }
}
