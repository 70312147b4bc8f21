// Stand-in for the Unity engine, written from what the game's scripts call: value types, maths,
// time, randomness and the log.
using System;

namespace UnityEngine {
  public struct Vector2 {
    public float x, y;

    public Vector2(float x, float y) {
      this.x = x;
      this.y = y;
    }

    public void Normalize() {
      float length = Distance(this, new Vector2(0, 0));
      if (length > 0) {
        x /= length;
        y /= length;
      }
    }

    public static float Distance(Vector2 a, Vector2 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

    public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta) {
      float distance = Distance(current, target);
      if (distance <= maxDistanceDelta) {
        return target;
      }
      return new Vector2(current.x + (target.x - current.x) / distance * maxDistanceDelta, current.y + (target.y - current.y) / distance * maxDistanceDelta);
    }

    public static Vector2 operator *(Vector2 v, float f) => new Vector2(v.x * f, v.y * f);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
  }

  public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z = 0) {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
  }

  /// <summary>
  /// Holds the Euler angles only.
  /// </summary>
  public struct Quaternion {
    public Vector3 eulerAngles;

    public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
  }

  public struct Color {
    public float r, g, b, a;

    public Color(float r, float g, float b, float a = 1) {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }

    public static Color red => new Color(1, 0, 0);
    public static Color blue => new Color(0, 0, 1);
    public static Color gray => new Color(0.5f, 0.5f, 0.5f);
    public override string ToString() => $"colour({r:F2}, {g:F2}, {b:F2}, {a:F2})";
  }

  public struct Rect {
    public float x, y, width, height;

    public Rect(float x, float y, float width, float height) {
      this.x = x;
      this.y = y;
      this.width = width;
      this.height = height;
    }
  }

  public struct Bounds {
    public Vector3 min, max;
  }

  public enum HideFlags { None, HideAndDontSave }

  public static class Mathf {
    public const float Rad2Deg = (float)(180 / Math.PI);
    public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
    public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    public static int FloorToInt(float f) => (int)Math.Floor(f);
  }

  public static class Random {
    static readonly System.Random random = new System.Random();

    /// <summary>
    /// The maximum is never returned, because NextDouble is below 1; Unity's float Range can return
    /// the maximum.
    /// </summary>
    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);

    public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
  }

  /// <summary>
  /// Game time advances by a fixed 0.02 s a frame, times timeScale.
  /// </summary>
  public static class Time {
    public static float timeScale = 1;
    public static float time { get; internal set; }
    public static float deltaTime => 0.02f * timeScale;
    public static float fixedDeltaTime => 0.02f;
  }

  public static class Debug {
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogError(object message) => Console.Error.WriteLine(message);
  }
}

namespace UnityEngine.Rendering {
  public enum BlendMode { SrcAlpha, OneMinusSrcAlpha }

  public enum CullMode { Off }
}
