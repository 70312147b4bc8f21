/*
 * Battery stores energy for a building and hands out no more than it holds. BatteryLevelDrawer
 * draws that level on each render as a two-quad bar above its object using immediate-mode GL: a
 * background quad in emptyColour and a fill quad in fullColour whose width follows the charge. The
 * battery reference is assigned by another component, here SolarPanel.
 */
using UnityEngine;

[System.Serializable]
public class Battery : IEnergySource {
  float _currentEnergy;
  public float capacity = 100;
  public float flowRate = 10;

  /// <summary>
  /// Returns the joules actually removed: asking for 5 with 3 stored returns 3 and empties the
  /// battery.
  /// </summary>
  public float TakeEnergy(float joules) {
    if (_currentEnergy < joules) {
      joules = _currentEnergy;
      _currentEnergy = 0;
    } else {
      _currentEnergy -= joules;
    }

    return joules;
  }

  public void GiveEnergy(float joules) {
    _currentEnergy += joules;
    // Keeps the level between 0 and capacity, so the bar's fill fraction stays within 0 to 1 after
    // a deposit.
    _currentEnergy = Mathf.Clamp(_currentEnergy, 0, capacity);
  }

  public float GetCurrentEnergy() {
    return _currentEnergy;
  }
}

public class BatteryLevelDrawer : MonoBehaviour {

  /// <summary>
  /// Shared by every drawer and built once, on first render, with alpha blending, no culling and no
  /// depth writes.
  /// </summary>
  public static Material lineMaterial;
  [HideInInspector]
  public Battery battery;

  public Vector2 Offset = new Vector2(0, 1);
  public float Width = 1;
  public float Height = 0.5f;

  public Color emptyColour = Color.red;
  public Color fullColour = Color.blue;

  static void CreateLineMaterial() {
    if (!lineMaterial) {
      Shader shader = Shader.Find("Hidden/Internal-Colored");
      lineMaterial = new Material(shader);
      lineMaterial.hideFlags = HideFlags.HideAndDontSave;
      // Set blend mode
      lineMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
      lineMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
      // Turn backface culling off
      lineMaterial.SetInt("_Cull", (int)UnityEngine.Rendering.CullMode.Off);
      // Turn off depth writes
      lineMaterial.SetInt("_ZWrite", 0);
    }
  }

  void OnRenderObject() {
    CreateLineMaterial();
    lineMaterial.SetPass(0);

    GL.PushMatrix();
    GL.Begin(GL.QUADS);

    //Plot background area
    GL.Color(emptyColour);
    if (battery != null) {
      PlotGLRect(new Rect(transform.position.x - Width / 2 + Offset.x, transform.position.y + Offset.y, Width, Height), transform.position.z);

      float percentFilled = battery.GetCurrentEnergy() / battery.capacity;

      GL.Color(fullColour);
      // Drawn after the background so it covers it; 25 of 100 J fills a quarter of Width from the
      // left edge.
      PlotGLRect(new Rect(transform.position.x - Width / 2 + Offset.x, transform.position.y + Offset.y, Width * percentFilled, Height), transform.position.z);
    } else {
      Debug.LogError("Trying to draw battery level without battery");
    }

    GL.End();
    GL.PopMatrix();
  }

  void PlotGLRect(Rect rect, float zIndex) {
    GL.Vertex3(rect.x, rect.y, zIndex);
    GL.Vertex3(rect.x + rect.width, rect.y, zIndex);
    GL.Vertex3(rect.x + rect.width, rect.y + rect.height, zIndex);
    GL.Vertex3(rect.x, rect.y + rect.height, zIndex);
  }
}
