/*
 * A building that, each frame, pulls energy from every IEnergyCollector within Radius into the
 * main grid and draws a line to each one. The line is a single LineRenderer polyline that starts
 * at the harvester and goes out to each collector and back, so it looks like spokes.
 */
using System.Collections.Generic;
using UnityEngine;

public class Harvestor : Building {
  private LineRenderer _lr;
  public float Radius = 10;
  public float HarvestRate = 1;

  List<Vector3> lrPositions = new List<Vector3>();

    private void Start() {
      _lr = GetComponent<LineRenderer>();
      _lr.useWorldSpace = true;
    }

    void Update () {
      // Rebuilt every frame so that collectors which leave range or are destroyed drop out of both
      // the lines and the info count.
      lrPositions = new List<Vector3>();

      lrPositions.Add(transform.position);
      Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, Radius);
      
      foreach(Collider2D c in colliders) {
        IEnergyCollector ec = c.GetComponent(typeof(IEnergyCollector)) as IEnergyCollector;
        if (ec != null) {
          DrawLineTo(c.transform.position);
          // Takes HarvestRate joules per second from each collector in range, however many there are.
          GameManager.Instance.SubmitEnergyToMainGrid(ec.TakeEnergy(HarvestRate * Time.deltaTime));
        }
      }

		  _lr.positionCount = lrPositions.Count;
      _lr.SetPositions(lrPositions.ToArray());
	  }

    void DrawLineTo(Vector3 position) {
      lrPositions.Add(position);
      lrPositions.Add(transform.position);
    }

    public override void ShowInfo(BuildingInfoPanel infoPanel) {
      base.ShowInfo(infoPanel);

      infoPanel.Title.text = "Harvestor";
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

  private string GetInfoText() {
    // The list holds 1 + 2n points for n collectors, so integer halving gives n: 3 collectors make
    // 7 points and show 3.
    return "Radius: " + Radius + "\nHarvest Rate: " + HarvestRate + "\nCollectors in range: " + (lrPositions.Count/2) + "\n";
  }

  public override void UpdateInfo(BuildingInfoPanel infoPanel) {
    base.UpdateInfo(infoPanel);
    infoPanel.InfoBox.text = GetInfoText();
  }
}
