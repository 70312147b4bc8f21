/*
 * Plays the example scene through Host.Do commands, giving each test a fresh game. The constructor
 * points PlayerPrefs at a test-only file and deletes it, rebuilds scene 0 and runs one frame.
 * Tests read the results through GameManager.Instance and FindObjectOfType, and set fields such as
 * Money or spawn chances directly to force a case. Parallel runs are disabled because Input, Time,
 * PlayerPrefs and the stub engine's scene are static and shared by every test.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the scene that example/ builds, with the example's own commands.
/// </summary>
public class GameTests {
  public GameTests() {
    PlayerPrefs.filePath = Path.Combine(Path.GetTempPath(), "GameTestsPlayerPrefs.txt");
    File.Delete(PlayerPrefs.filePath);
    Host.Start();
    // One 0.02 s frame, so every component's Start has run before the test acts.
    Do("wait 0.02");
  }

  static GameManager Game => GameManager.Instance;

  static void Do(params string[] commands) {
    foreach (string command in commands) {
      Host.Do(command);
    }
  }

  static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

  // Pixel x = 400 + 10 × world x, pixel y = 300 + 10 × world y with the camera unmoved.
  static void Place(string building, int x, int y) => Do("press " + building, $"mouse {x} {y}", "rclick");

  /// <summary>
  /// A collider object without a MonoBehaviour is taken to be the placement preview.
  /// </summary>
  static GameObject Preview() => Object.FindObjectsOfType<Collider2D>().Select(c => c.gameObject).FirstOrDefault(g => !g.GetComponent<MonoBehaviour>());

  [Fact]
  public void HudShowsMoneyGridAndPayment() {
    Do("wait 1");
    Assert.Equal("Money: £1.00", Game.MoneyDisplay.text);
    Assert.Equal("Main Grid: 100J", Game.MainGridEnergyDisplay.text);
    Assert.Equal("Time to payment: 59s", Game.PaymentTimeDisplay.text);
    Assert.Equal("Next Payment: £10.00", Game.PaymentAmountDisplay.text);
  }

  [Fact]
  public void PreviewFollowsPointerAndRightReleasePlaces() {
    // Pixel x 440 is world x 4. The wait frame lets the preview follow the pointer.
    Do("press SolarPanel", "mouse 440 300", "wait 0.02");
    Assert.Equal(4, Preview().transform.position.x);
    Assert.Equal(Color.gray, Preview().GetComponent<SpriteRenderer>().color);
    Do("rclick");
    Assert.Null(Preview());
    Assert.Equal(4, Find<SolarPanel>().transform.position.x);
    // Money drops from 100 to 90 when the panel is placed.
    Assert.Equal(90, Game.Money);
  }

  [Fact]
  public void PlacementIsRefusedOnOverlapAndForWantOfMoney_AndCancelDropsThePreview() {
    // Pixel x 100 is world x -30, where the star's collider stands, so the placement overlaps and
    // is refused.
    Place("SolarPanel", 100, 300);
    Assert.Equal(Color.red, Preview().GetComponent<SpriteRenderer>().color);
    Assert.Null(Find<SolarPanel>());
    // At 5 the panel is unaffordable, although the spot at world x 4 is free.
    Game.Money = 5;
    Do("mouse 440 300", "rclick");
    Assert.Equal(Color.red, Preview().GetComponent<SpriteRenderer>().color);
    Assert.Null(Find<SolarPanel>());
    Do("cancel");
    Assert.Null(Preview());
  }

  [Fact]
  public void ClickSelectsRefreshesAndClosesThePanel() {
    Place("SolarPanel", 440, 300);
    Do("click");
    Assert.Equal("Solar Panel", Game.infoPanel.Title.text);
    string info = Game.infoPanel.InfoBox.text;
    Do("wait 1");
    Assert.NotEqual(info, Game.infoPanel.InfoBox.text);
    // Pixel x 600 is world x 20, empty space, so the click closes the panel.
    Do("mouse 600 300", "click");
    Assert.False(Game.infoPanel.gameObject.activeSelf);
    Do("mouse 440 300", "click", "cancel");
    Assert.False(Game.infoPanel.gameObject.activeSelf);
  }

  [Fact]
  public void DestroyRemovesMoveLogsUpgradeRaisesThePortal() {
    var log = new StringWriter();
    // Output goes to this writer so the Move button's log line can be checked.
    System.Console.SetOut(log);
    Place("Harvestor", 480, 300);
    Do("click", "press Move");
    Assert.Contains("Adding movement of buildings later", log.ToString());
    Assert.False(Game.infoPanel.UpgradeButton.interactable);
    Do("press Destroy", "wait 0.02");
    Assert.Null(Find<Harvestor>());
    Assert.False(Game.infoPanel.gameObject.activeSelf);

    // Pixel (700, 200) is world (30, -10).
    Place("Portal", 700, 200);
    Game.Money = 6000;
    Do("click", "press Upgrade");
    // 6000 less the upgrade price leaves 1000, so the upgrade costs 5000.
    Assert.Equal(1000, Game.Money);
    Assert.Equal("Level 2", Game.infoPanel.LevelIndicator.text);
    Assert.Contains("Spawn Rate: 2", Game.infoPanel.InfoBox.text);
    // The first ship at level 2 comes 2 s after the upgrade.
    Find<Spawner>().l2Stats.chanceShipWillNeedFuel = 0;
    Do("wait 1.5");
    Assert.Null(Find<AIShip>());
    Do("wait 0.6");
    Assert.NotNull(Find<AIShip>());
  }

  [Fact]
  public void UpgradeIsRefusedWithoutTheMoneyAndGreyedAtTheTop() {
    Place("Portal", 700, 200);
    // One short of the 5000 upgrade.
    Game.Money = 4999;
    Do("click", "press Upgrade");
    Assert.Equal(1, Find<Spawner>().currentLevel);
    Assert.Equal(4999, Game.Money);
    Game.Money = 5000;
    Do("press Upgrade");
    // After this upgrade the portal is at the top level, so the button greys.
    Assert.False(Game.infoPanel.UpgradeButton.interactable);
  }

  [Fact]
  public void StarChargesAPanelInItsRing() {
    // The panel is at world (4, 0) and the star at (-30, 0).
    Place("SolarPanel", 440, 300);
    Do("wait 1");
    // 34 units from the star: half of 10 J/s.
    Assert.Equal(5, Find<SolarPanel>().battery.GetCurrentEnergy(), 1);
  }

  [Fact]
  public void PanelKeepsItsEnergyAndDrawsItsBar() {
    Place("SolarPanel", 700, 300);
    // 25 J of a 100 J battery, so the blue quad is a quarter of the red one's width.
    Find<SolarPanel>().GiveEnergy(25);
    Do("wait 0.02");
    Assert.Equal(new[] { Color.red, Color.red, Color.red, Color.red, Color.blue, Color.blue, Color.blue, Color.blue }, GL.vertices.Select(v => v.colour));
    Assert.Equal(0.25f, GL.vertices[5].vertex.x - GL.vertices[4].vertex.x, 3);
  }

  [Fact]
  public void StarGivesNothingInsideTheDeathRadiusAndFallsOffLinearly() {
    // Pixel 300 is world -10, 20 units from the star. Pixel 470 is world 7, 37 units from it.
    Place("SolarPanel", 300, 300);
    Place("SolarPanel", 470, 300);
    Do("wait 1");
    SolarPanel[] panels = Object.FindObjectsOfType<SolarPanel>().OrderBy(p => p.transform.position.x).ToArray();
    Assert.Equal(0, panels[0].battery.GetCurrentEnergy());
    // 37 units: a quarter of 10 J/s.
    Assert.Equal(2.5, panels[1].battery.GetCurrentEnergy(), 1);
  }

  [Fact]
  public void BatteryClampsAndHandsOverAtMostItsEnergy() {
    var battery = new Battery();
    battery.GiveEnergy(150);
    Assert.Equal(100, battery.GetCurrentEnergy());
    Assert.Equal(100, battery.TakeEnergy(120));
    Assert.Equal(0, battery.GetCurrentEnergy());
  }

  [Fact]
  public void HarvesterFeedsTheGridAndDrawsALine() {
    Place("SolarPanel", 440, 300);
    // The harvester is at world (8, 0). The line's middle point is the panel at x 4.
    Place("Harvestor", 480, 300);
    Do("wait 2");
    // The grid starts at 100 J, as the HUD test shows.
    Assert.True(Game.MainGridEnergy > 101);
    LineRenderer lines = Find<LineRenderer>();
    Assert.Equal(3, lines.positionCount);
    Assert.Equal(4, lines.GetPosition(1).x);
  }

  [Fact]
  public void PortalDropsItsPreviewAndSpawnsShips() {
    Place("Portal", 700, 200);
    Do("wait 0.1");
    Spawner portal = Find<Spawner>();
    Assert.Null(portal.GetComponentInChildren<SpriteRenderer>());
    Do("wait 1");
    AIShip ship = Find<AIShip>();
    Assert.Same(portal.endPortal, ship.EndPortal);
    Assert.Equal(10, ship.batteryCapacity);
  }

  [Fact]
  public void ShipDocksChargesPaysAndLeaves() {
    Place("Portal", 700, 200);
    // Pixel (730, 210) is world (33, -9), near the portal's ships.
    Place("ChargingStation", 730, 210);
    // A chance of 1 makes every ship look for a station.
    Find<Spawner>().l1Stats.chanceShipWillNeedFuel = 1;
    Do("wait 1.1");
    AIShip ship = Find<AIShip>();
    Do("wait 1");
    ChargingStation station = Find<ChargingStation>();
    Assert.Equal(0, Vector2.Distance(ship.transform.position, station.ShipParkPosition.position));
    Assert.True(station.InUse);
    int money = Game.Money;
    float grid = Game.MainGridEnergy;
    Do("wait 0.5");
    // In 0.5 s the ship draws 1 J from the grid and pays 100 for it.
    Assert.Equal(money + 100, Game.Money);
    Assert.Equal(grid - 1, Game.MainGridEnergy, 3);
    Do("wait 8");
    Assert.True(ship == null);
  }

  [Fact]
  public void StationSellsGridEnergyAtCostPerJoule() {
    Place("ChargingStation", 600, 300);
    Assert.Equal(0.5f, Find<ChargingStation>().TakeEnergy(0.5f));
    Assert.Equal(99.5f, Game.MainGridEnergy);
    // 140 is the starting 100 less the station's price plus what 0.5 J sells for.
    Assert.Equal(140, Game.Money);
  }

  [Fact]
  public void StationServesOneShipAtATime() {
    Place("ChargingStation", 600, 300);
    ChargingStation station = Find<ChargingStation>();
    Assert.True(station.RequestUse(null));
    Assert.False(station.RequestUse(null));
    station.Leave();
    Assert.True(station.RequestUse(null));
  }

  [Fact]
  public void ShipGivesUpAfterElevenFailedSearches() {
    Place("Portal", 700, 200);
    Find<Spawner>().l1Stats.chanceShipWillNeedFuel = 1;
    // Frames run one at a time until the first ship appears. It then lasts 10 more frames and is
    // gone after the 11th.
    while (!Find<AIShip>()) {
      Do("wait 0.02");
    }
    Do("wait 0.2");
    Assert.NotNull(Find<AIShip>());
    Do("wait 0.02");
    Assert.Null(Find<AIShip>());
  }

  [Fact]
  public void MoneyAndGridRules() {
    Assert.Equal("£12.34", Game.FormatMoney(1234));
    Assert.Equal("£0.05", Game.FormatMoney(5));
    Game.TakeMoney(150);
    Assert.Equal(100, Game.Money);
    Assert.Equal(100, Game.TakeFromMainGrid(150));
    Assert.Equal(0, Game.MainGridEnergy);
  }

  [Fact]
  public void PaymentsGrowRoundedUpAndAFailedOneEndsTheGame() {
    // Reloading gives a PaymentManager whose Start has not yet run, so FirstPayment can be set
    // before the first frame.
    Host.Start();
    PaymentManager pm = Find<PaymentManager>();
    pm.FirstPayment = 1001;
    int failures = 0;
    pm.OnFailedPayment.AddListener(() => failures++);
    Do("wait 0.02");
    Game.Money = 2100;
    // The first payment takes 1001 from 2100, leaving 1099.
    Do("wait 61");
    Assert.Equal(1099, Game.Money);
    // 1001 × 1.5 = 1501.5, rounded up to 1502.
    Assert.Equal("Next Payment: £15.02", Game.PaymentAmountDisplay.text);
    Do("wait 60");
    // 1099 cannot cover 1502, so the second payment fails and the game ends with 1001 paid in
    // total.
    Assert.True(Game.EndGameUI.activeSelf);
    Assert.Equal("Total Payed: £10.01\nBest Payed: £10.01", Game.EndScoreDisplay.text);
    Assert.Equal(1001, PlayerPrefs.GetInt("HighScore", 0));
    Do("wait 1");
    // The failure event has fired once, not again in the extra second.
    Assert.Equal(1, failures);
  }

  [Fact]
  public void HighScoreIsReplacedOnlyByAHigherTotal() {
    // With 100 the first payment fails, so the total stays 0 and the saved 5000 is shown as best.
    PlayerPrefs.SetInt("HighScore", 5000);
    Do("wait 61");
    Assert.Equal("Total Payed: £0.00\nBest Payed: £50.00", Game.EndScoreDisplay.text);
    Assert.Equal(5000, PlayerPrefs.GetInt("HighScore", 0));
  }

  [Fact]
  public void RestartStartsAFreshGameAndQuitEnds() {
    Do("wait 61");
    // Restart has to put timeScale back to 1.
    Time.timeScale = 0;
    Do("press Restart");
    Assert.Equal(1, Time.timeScale);
    Assert.False(Game.EndGameUI.activeSelf);
    // The fresh game's timer starts again from 60 s.
    Assert.Equal("Time to payment: 60s", Game.PaymentTimeDisplay.text);
    Do("wait 61", "press Quit");
    Assert.True(Application.quitRequested);
  }

  [Fact]
  public void AxesPanAndZoomWithinLimits() {
    // One second with Horizontal 1 and Vertical -1 moves the camera 5 units on each axis. Zoom 1
    // takes the size from 30 to 25. The axes are cleared afterwards because they are static and
    // would carry into later frames.
    Do("axis Horizontal 1", "axis Vertical -1", "axis Zoom 1", "wait 1", "axis Horizontal 0", "axis Vertical 0");
    Camera camera = Camera.main;
    Assert.Equal(5, camera.transform.position.x, 3);
    Assert.Equal(-5, camera.transform.position.y, 3);
    Assert.Equal(25, camera.orthographicSize, 3);
    Do("axis Zoom 100", "wait 1", "axis Zoom 0");
    // A large zoom stops at the smallest size, 1.
    Assert.Equal(1, camera.orthographicSize);
  }
}
