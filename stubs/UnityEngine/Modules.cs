// Stand-in for the Unity engine, written from what the game's scripts call: input, camera, 2D
// physics over box colliders, rendering that only keeps its values, saved preferences, scenes and
// the UI. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine {
  /// <summary>
  /// The host sets the pointer, this frame's events and the held axes.
  /// </summary>
  public static class Input {
    public static Vector3 mousePosition;

    /// <summary>
    /// "down0", "up1" or a button name; cleared after each frame.
    /// </summary>
    public static readonly HashSet<string> frameEvents = new HashSet<string>();

    public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

    public static bool GetMouseButtonDown(int button) => frameEvents.Contains("down" + button);
    public static bool GetMouseButtonUp(int button) => frameEvents.Contains("up" + button);
    public static bool GetButtonDown(string buttonName) => frameEvents.Contains(buttonName);
    public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
  }

  /// <summary>
  /// Orthographic, on an 800 by 600 pixel screen.
  /// </summary>
  public class Camera : Component {
    public float orthographicSize;

    public static Camera main => Object.FindObjectOfType<Camera>();

    public Vector3 ScreenToWorldPoint(Vector3 pixel) {
      float unitsAPixel = 2 * orthographicSize / 600;
      Vector3 at = transform.position;
      return new Vector3(at.x + (pixel.x - 400) * unitsAPixel, at.y + (pixel.y - 300) * unitsAPixel, at.z);
    }
  }

  /// <summary>
  /// A box of the given size around its transform's position.
  /// </summary>
  public class Collider2D : Component {
    public Vector2 size = new Vector2(1, 1);

    public Bounds bounds {
      get {
        Vector3 half = size * 0.5f;
        return new Bounds { min = transform.position - half, max = transform.position + half };
      }
    }
  }

  public static class Physics2D {
    static IEnumerable<Collider2D> All() => Engine.Live().OfType<Collider2D>();

    public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => All().Where(c => {
      Bounds b = c.bounds;
      var nearest = new Vector2(Math.Clamp(point.x, b.min.x, b.max.x), Math.Clamp(point.y, b.min.y, b.max.y));
      return Vector2.Distance(point, nearest) <= radius;
    }).ToArray();

    public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB) => All().Where(c => {
      Bounds b = c.bounds;
      return b.min.x <= Math.Max(pointA.x, pointB.x) && b.max.x >= Math.Min(pointA.x, pointB.x)
        && b.min.y <= Math.Max(pointA.y, pointB.y) && b.max.y >= Math.Min(pointA.y, pointB.y);
    }).ToArray();

    public static Collider2D OverlapPoint(Vector2 point) => OverlapAreaAll(point, point).FirstOrDefault();
  }

  public class SpriteRenderer : Component {
    public Color color = new Color(1, 1, 1);
  }

  public class LineRenderer : Component {
    Vector3[] points = new Vector3[0];
    public bool useWorldSpace;

    public int positionCount {
      get => points.Length;
      set => Array.Resize(ref points, value);
    }

    public void SetPositions(Vector3[] positions) => Array.Copy(positions, points, Math.Min(positions.Length, points.Length));
    public Vector3 GetPosition(int index) => points[index];
  }

  public class Shader : Object {
    public static Shader Find(string name) => new Shader();
  }

  public class Material : Object {
    readonly Dictionary<string, int> ints = new Dictionary<string, int>();

    public Material(Shader shader) { }

    public void SetInt(string name, int value) => ints[name] = value;
    public bool SetPass(int pass) => true;
  }

  /// <summary>
  /// Keeps each vertex drawn in the last frame with its colour, so the host can print the quads.
  /// </summary>
  public static class GL {
    public const int QUADS = 4;
    static Color colour;
    public static readonly List<(Vector3 vertex, Color colour)> vertices = new List<(Vector3, Color)>();

    public static void PushMatrix() { }
    public static void PopMatrix() { }
    public static void Begin(int mode) { }
    public static void End() { }
    public static void Color(Color c) => colour = c;
    public static void Vertex3(float x, float y, float z) => vertices.Add((new Vector3(x, y, z), colour));
  }

  /// <summary>
  /// Editor drawing: does nothing.
  /// </summary>
  public static class Gizmos {
    public static Color color;
    public static void DrawWireSphere(Vector3 center, float radius) { }
  }

  /// <summary>
  /// Kept in a file of key=value lines, so values outlive the program.
  /// </summary>
  public static class PlayerPrefs {
    public static string filePath = Path.Combine(Path.GetTempPath(), "PlayerPrefs.txt");

    static Dictionary<string, string> Load() => File.Exists(filePath)
      ? File.ReadAllLines(filePath).Select(line => line.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
      : new Dictionary<string, string>();

    public static int GetInt(string key, int defaultValue) => Load().TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;

    public static void SetInt(string key, int value) {
      Dictionary<string, string> all = Load();
      all[key] = value.ToString();
      File.WriteAllLines(filePath, all.Select(p => p.Key + "=" + p.Value));
    }
  }

  public static class Application {
    /// <summary>
    /// Set by Quit; the host's loop ends on it.
    /// </summary>
    public static bool quitRequested;

    public static void Quit() => quitRequested = true;
  }
}

namespace UnityEngine.SceneManagement {
  public static class SceneManager {
    /// <summary>
    /// The host registers the builder of each scene, by index.
    /// </summary>
    public static readonly List<Action> builders = new List<Action>();

    /// <summary>
    /// Removes every scene object, then builds the scene again.
    /// </summary>
    public static void LoadScene(int sceneBuildIndex) {
      foreach (GameObject g in Engine.scene.ToList()) {
        Engine.Kill(g);
      }
      Engine.pending.Clear();
      builders[sceneBuildIndex]();
    }
  }
}

namespace UnityEngine.UI {
  public class Text : Component {
    public string text;
  }

  public class Button : Component {
    public UnityEvent onClick = new UnityEvent();
    public bool interactable = true;
  }
}

namespace UnityEngine.Events {
  public delegate void UnityAction();

  [Serializable]
  public class UnityEvent {
    readonly List<UnityAction> listeners = new List<UnityAction>();

    public void AddListener(UnityAction call) => listeners.Add(call);
    public void RemoveAllListeners() => listeners.Clear();

    public void Invoke() {
      foreach (UnityAction call in listeners.ToArray()) {
        call();
      }
    }
  }
}

namespace UnityEngine.EventSystems {
  public class EventSystem : MonoBehaviour {
    public static EventSystem current;

    public EventSystem() => current = this;

    /// <summary>
    /// The host clicks UI buttons directly, so the pointer is never over UI.
    /// </summary>
    public bool IsPointerOverGameObject() => false;
  }
}
