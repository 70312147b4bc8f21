/*
 * Holds the shared info panel's text fields and buttons that buildings fill in.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingInfoPanel : MonoBehaviour {
  public Text Title;
  public Text InfoBox;
  public Text LevelIndicator;
  public Button UpgradeButton;
  public Button MoveButton;
  public Button DestroyButton;
}
