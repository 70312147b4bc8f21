/*
 * Builds the game's only scene in code and drives it from typed commands. Start registers the
 * builder as scene 0 and loads it, then Main passes each line of standard input to Do until input
 * ends or Quit sets Application.quitRequested. The builder wires the GameManager to its HUD texts,
 * info panel and end panel, gives each building a top-level button named after it, and takes the
 * building and ship prefabs out of the scene. Each command sets input that later frames read
 * (pointer, held axes), adds a one-frame input event and runs a frame, runs frames, or prints what
 * the scene holds. Start has to run before Do, because every command works on the scene it builds.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The host's part: builds the scene a scene file would hold, feeds typed input and runs the frames.
/// </summary>
public static class Host {
  const string Usage = "commands: press NAME | mouse X Y | click | rclick | cancel | axis NAME VALUE | wait SECONDS | show";

  static void Main() {
    Start();
    string line;
    // The loop ends when the Quit button has set quitRequested or when ReadLine returns null at
    // the end of input.
    while (!Application.quitRequested && (line = Console.ReadLine()) != null) {
      Do(line);
    }
  }

  /// <summary>
  /// Registers the scene as scene 0 and loads it.
  /// </summary>
  public static void Start() {
    // Tests call Start again and again, so the builder is added only once and later calls just
    // reload scene 0.
    if (SceneManager.builders.Count == 0) {
      SceneManager.builders.Add(BuildScene);
    }
    SceneManager.LoadScene(0);
  }

  static void BuildScene() {
    GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(CameraMove));
    // With size 30 on the stub's 600-pixel-high screen, one pixel is 2 × 30 / 600 = 0.1 world
    // units, so pixel (440, 300) lands on world (4, 0).
    camera.transform.position = new Vector3(0, 0, -10);
    camera.GetComponent<Camera>().orthographicSize = 30;
    new GameObject("EventSystem", typeof(EventSystem));
    new GameObject("Star", typeof(Collider2D), typeof(Star)).transform.position = new Vector3(-30, 0);

    GameManager game = new GameObject("GameManager", typeof(GameManager)).GetComponent<GameManager>();
    game.MoneyDisplay = Text("Money", null);
    game.MainGridEnergyDisplay = Text("MainGrid", null);
    game.PaymentTimeDisplay = Text("PaymentTime", null);
    game.PaymentAmountDisplay = Text("PaymentAmount", null);

    BuildingInfoPanel panel = new GameObject("InfoPanel", typeof(BuildingInfoPanel)).GetComponent<BuildingInfoPanel>();
    panel.Title = Text("Title", panel.transform);
    panel.InfoBox = Text("InfoBox", panel.transform);
    panel.LevelIndicator = Text("LevelIndicator", panel.transform);
    panel.UpgradeButton = Button("Upgrade", panel.transform);
    panel.MoveButton = Button("Move", panel.transform);
    panel.DestroyButton = Button("Destroy", panel.transform);
    game.infoPanel = panel;

    game.EndGameUI = new GameObject("EndGameUI", typeof(UIScript));
    UIScript ui = game.EndGameUI.GetComponent<UIScript>();
    game.EndScoreDisplay = Text("EndScore", game.EndGameUI.transform);
    Button("Restart", game.EndGameUI.transform).onClick.AddListener(() => ui.LoadScene(0));
    Button("Quit", game.EndGameUI.transform).onClick.AddListener(ui.QuitGame);

    GameObject ship = new GameObject("Ship", typeof(SpriteRenderer), typeof(AIShip));
    GameObject station = new GameObject("ChargingStation", typeof(SpriteRenderer), typeof(Collider2D), typeof(ChargingStation));
    // The park position sits one unit above the station and moves with it because it is a child.
    station.GetComponent<ChargingStation>().ShipParkPosition = Child("ParkPosition", station.transform, new Vector3(0, 1));
    GameObject portal = new GameObject("Portal", typeof(Collider2D), typeof(Spawner));
    // The portal object has no SpriteRenderer of its own, so this child is what
    // GetComponentInChildren<SpriteRenderer> finds on a portal.
    Child("Preview", portal.transform, new Vector3(0, 0), typeof(SpriteRenderer));
    Spawner spawner = portal.GetComponent<Spawner>();
    spawner.start = Child("Start", portal.transform, new Vector3(0, 1));
    spawner.endPortal = Child("End", portal.transform, new Vector3(0, 11));
    spawner.ships = new[] { ship };
    GameObject[] buildings = {
      new GameObject("SolarPanel", typeof(SpriteRenderer), typeof(Collider2D), typeof(SolarPanel), typeof(BatteryLevelDrawer)),
      new GameObject("Harvestor", typeof(SpriteRenderer), typeof(Collider2D), typeof(LineRenderer), typeof(Harvestor)),
      station,
      portal
    };
    // Each foreach pass has its own prefab variable, so each button's lambda selects its own
    // building, and "press SolarPanel" finds the button by this name.
    foreach (GameObject prefab in buildings) {
      Button(prefab.name, null).onClick.AddListener(() => game.SelectBuilding(prefab));
    }
    // This has to come after every Child call, because each new GameObject joins the scene and
    // MarkPrefab removes the whole tree as it stands now.
    foreach (GameObject prefab in buildings.Append(ship)) {
      Engine.MarkPrefab(prefab);
    }
  }

  /// <summary>
  /// The parent is set before the local position, so the offset is relative to the parent; with a
  /// null parent the local position is the world position.
  /// </summary>
  static Transform Child(string name, Transform parent, Vector3 localPosition, params Type[] components) {
    Transform child = new GameObject(name, components).transform;
    child.parent = parent;
    child.localPosition = localPosition;
    return child;
  }

  static Text Text(string name, Transform parent) => Child(name, parent, new Vector3(0, 0), typeof(Text)).GetComponent<Text>();

  static Button Button(string name, Transform parent) => Child(name, parent, new Vector3(0, 0), typeof(Button)).GetComponent<Button>();

  /// <summary>
  /// Carries out one typed command.
  /// </summary>
  public static void Do(string line) {
    // On an empty line words is empty, FirstOrDefault gives null, and the default case prints the
    // usage.
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try {
      switch (words.FirstOrDefault()) {
        case "press":
          // Only buttons in active hierarchies are found. A greyed button is skipped as well and
          // reported as "no active button".
          Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == words[1] && b.interactable);
          if (button) {
            button.onClick.Invoke();
          } else {
            Console.WriteLine("no active button " + words[1]);
          }
          // A frame runs even when no button was found, so the command always advances time by one
          // frame.
          Engine.Frame();
          break;
        case "mouse":
          // Only the pointer moves here; nothing reads it until the next frame runs.
          Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]));
          break;
        case "click":
          // "down0" is the left button pressed and "up1" the right button released. Frame clears
          // both when it ends.
          FrameWith("down0");
          break;
        case "rclick":
          FrameWith("up1");
          break;
        case "cancel":
          FrameWith("Cancel");
          break;
        case "axis":
          // An axis stays held in every frame until another axis command sets it, for example to
          // 0.
          Input.axes[words[1]] = Number(words[2]);
          break;
        case "wait":
          // The frame count is seconds / 0.02 rounded: "wait 1" gives 50 frames and "wait 0.01"
          // gives 0. The count ignores Time.timeScale, so at scale 0 frames run but game time
          // stands still.
          for (int frames = (int)Math.Round(Number(words[1]) / 0.02); frames > 0; frames--) {
            Engine.Frame();
          }
          break;
        case "show":
          Show();
          break;
        default:
          Console.WriteLine(Usage);
          break;
      }
    } catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
      Console.WriteLine(Usage);
    }
  }

  /// <summary>
  /// Invariant culture makes "0.5" parse the same whatever the machine's locale.
  /// </summary>
  static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

  static void FrameWith(string inputEvent) {
    Input.frameEvents.Add(inputEvent);
    Engine.Frame();
  }

  /// <summary>
  /// Prints the camera, the texts shown, the buttons, the buildings, ships and preview, and what was
  /// drawn in the last frame.
  /// </summary>
  static void Show() {
    Camera camera = Camera.main;
    Console.WriteLine("camera " + camera.transform.position + " size " + camera.orthographicSize.ToString("F2"));
    foreach (Text text in Object.FindObjectsOfType<Text>()) {
      // A text that was never set prints nothing after the colon. Line breaks are shown as " | "
      // so each text stays on one line.
      Console.WriteLine(text.gameObject.name + ": " + text.text?.Replace("\n", " | "));
    }
    Console.WriteLine("buttons: " + string.Join(" ", Object.FindObjectsOfType<Button>().Select(b => b.gameObject.name + (b.interactable ? "" : "(grey)"))));
    var things = Object.FindObjectsOfType<Collider2D>().Select(c => c.gameObject).Concat(Object.FindObjectsOfType<AIShip>().Select(s => s.gameObject));
    foreach (GameObject thing in things) {
      SpriteRenderer sprite = thing.GetComponentInChildren<SpriteRenderer>();
      // An object with a collider but no MonoBehaviour is reported as a preview.
      string kind = thing.GetComponent<MonoBehaviour>() ? thing.name : "preview of " + thing.name;
      Console.WriteLine(kind + " at " + thing.transform.position + (sprite ? " tint " + sprite.color : ""));
    }
    // The vertices come in groups of four, one group per quad. The first and third vertices are
    // printed as opposite corners with the first one's colour, and an incomplete trailing group is
    // skipped.
    for (int i = 0; i + 3 < GL.vertices.Count; i += 4) {
      Console.WriteLine("bar " + GL.vertices[i].vertex + " to " + GL.vertices[i + 2].vertex + " " + GL.vertices[i].colour);
    }
    foreach (LineRenderer lines in Object.FindObjectsOfType<LineRenderer>()) {
      Console.WriteLine("lines " + string.Join(" ", Enumerable.Range(0, lines.positionCount).Select(lines.GetPosition)));
    }
  }
}
