/*
 * A building that acts as both collector and energy source by passing every request to its
 * serialized Battery. Start hands that same battery to a BatteryLevelDrawer on the object, if
 * there is one, so the bar shows this panel's level.
 */
using UnityEngine;

public class SolarPanel : Building, IEnergyCollector, IEnergySource {
  public Battery battery;

  /// <summary>
  /// Takes the joules from the battery. It returns at most the battery's current energy.
  /// </summary>
  public float TakeEnergy(float joules) {
    return battery.TakeEnergy(joules);
  }

  public void GiveEnergy(float joules) {
    battery.GiveEnergy(joules);
  }

  void Start() {
    BatteryLevelDrawer levelDrawer = GetComponent<BatteryLevelDrawer>();
    if (levelDrawer) {
      levelDrawer.battery = battery;
    }
  }

  public override void ShowInfo(BuildingInfoPanel infoPanel) {
    base.ShowInfo(infoPanel);

    infoPanel.Title.text = "Solar Panel";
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
    // Read live from the battery each frame through UpdateInfo, so the current energy tracks
    // harvesting while the panel is open.
    return "Max Capacity: " + battery.capacity + "\nCurrent Energy: " + battery.GetCurrentEnergy() + "\nFlow Rate: " + battery.flowRate + "\n";
  }
}
