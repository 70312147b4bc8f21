/*
 * Base for placeable buildings: cost gates placement, and ShowInfo clears the shared panel's
 * button listeners so that subclasses, calling base first, attach only their own.
 */
using UnityEngine;

public class Building : MonoBehaviour {
  public int cost = 10;

  public virtual void ShowInfo(BuildingInfoPanel infoPanel) {
    infoPanel.gameObject.SetActive(true);
    infoPanel.DestroyButton.onClick.RemoveAllListeners();
    infoPanel.MoveButton.onClick.RemoveAllListeners();
    infoPanel.UpgradeButton.onClick.RemoveAllListeners();
  }

  public virtual void UpdateInfo(BuildingInfoPanel infoPanel) {

  }

  public virtual SpriteRenderer GetDummySpriteRenderer() {
    return GetComponent<SpriteRenderer>();
  }
}
