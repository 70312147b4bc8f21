// Stand-in for the Unity engine, written from what the game's scripts call: objects, components,
// cloning, destruction and the frame loop. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public class Object {
    internal bool destroyed, dying;
    public HideFlags hideFlags;

    // A destroyed object compares equal to null and tests false.
    public static bool operator ==(Object a, Object b) {
      bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
      return aNull || bNull ? aNull == bNull : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => o != null;
    public override bool Equals(object o) => base.Equals(o);
    public override int GetHashCode() => base.GetHashCode();

    /// <summary>
    /// Clones the whole hierarchy. Public fields are copied; references into the hierarchy point at
    /// the clone and [Serializable] class values are copied, not shared.
    /// </summary>
    public static GameObject Instantiate(GameObject original, Transform parent = null) {
      var map = new Dictionary<Object, Object>();
      GameObject clone = CopyTree(original, parent, map);
      foreach (var pair in map.Where(p => p.Key is Component)) {
        CopyFields(pair.Key, pair.Value, map);
      }
      return clone;
    }

    static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map) {
      // The clone keeps the original's name, unlike Unity, which appends "(Clone)".
      var clone = new GameObject(original.name);
      clone.SetActive(original.activeSelf);
      clone.transform.parent = parent;
      map[original] = clone;
      map[original.transform] = clone.transform;
      foreach (Component c in original.components.Skip(1)) {
        var copy = (Component)Activator.CreateInstance(c.GetType());
        clone.Attach(copy);
        map[c] = copy;
      }
      foreach (Transform child in original.transform.children) {
        CopyTree(child.gameObject, clone.transform, map);
      }
      return clone;
    }

    static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
      // Only public fields are copied, unlike Unity, which also copies private [SerializeField]
      // fields and leaves out [NonSerialized] ones.
      foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
        f.SetValue(to, CopyValue(f.GetValue(from), map));
      }
    }

    static object CopyValue(object value, Dictionary<Object, Object> map) {
      if (value is Object o) {
        return map.TryGetValue(o, out Object clone) ? clone : o;
      }
      if (value is Array array) {
        var copy = (Array)array.Clone();
        for (int i = 0; i < copy.Length; i++) {
          copy.SetValue(CopyValue(copy.GetValue(i), map), i);
        }
        return copy;
      }
      if (value == null || !IsSerializableClass(value.GetType())) {
        return value;
      }
      object copied = Activator.CreateInstance(value.GetType());
      CopyFields(value, copied, map);
      return copied;
    }

    internal static bool IsSerializableClass(Type type) =>
      type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null;

    /// <summary>
    /// Takes effect at the end of the frame; until then the object gets no more calls.
    /// </summary>
    public static void Destroy(Object obj) {
      foreach (Object o in Tree(obj)) {
        o.dying = true;
      }
      Engine.pending.Add(obj);
    }

    public static void DestroyImmediate(Object obj) => Engine.Kill(obj);

    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

    public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live().OfType<T>().ToArray();

    /// <summary>
    /// The object, and for a game object its components and its children's trees.
    /// </summary>
    internal static List<Object> Tree(Object obj) {
      var all = new List<Object> { obj };
      if (obj is GameObject g) {
        all.AddRange(g.components);
        foreach (Transform child in g.transform.children) {
          all.AddRange(Tree(child.gameObject));
        }
      }
      return all;
    }
  }

  public class GameObject : Object {
    public string name;
    public readonly Transform transform;
    internal readonly List<Component> components = new List<Component>();

    public GameObject(string name, params Type[] components) {
      this.name = name;
      transform = new Transform();
      Attach(transform);
      foreach (Type type in components) {
        AddComponent(type);
      }
      Engine.scene.Add(this);
    }

    public bool activeSelf { get; private set; } = true;

    internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// Only the flag changes, unlike Unity, which also calls OnEnable or OnDisable on the object's
    /// scripts.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;

    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

    public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

    /// <summary>
    /// Inactive children are searched too, unlike Unity's default, which skips components on
    /// inactive game objects.
    /// </summary>
    public T GetComponentInChildren<T>() where T : Component =>
      GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

    /// <summary>
    /// Adds the components named by [RequireComponent] first, and fills null public fields of a
    /// [Serializable] class type.
    /// </summary>
    public Component AddComponent(Type type) {
      foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true)) {
        if (GetComponent(required.type) == null) {
          AddComponent(required.type);
        }
      }
      var component = (Component)Activator.CreateInstance(type);
      foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public)) {
        if (f.GetValue(component) == null && IsSerializableClass(f.FieldType)) {
          f.SetValue(component, Activator.CreateInstance(f.FieldType));
        }
      }
      Attach(component);
      return component;
    }

    internal void Attach(Component component) {
      component.gameObject = this;
      components.Add(component);
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public Component GetComponent(Type type) => gameObject.GetComponent(type);
    public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();
  }

  /// <summary>
  /// Position without rotation or scale: a child's position is its parent's plus its own offset.
  /// </summary>
  public class Transform : Component {
    Transform _parent;
    internal readonly List<Transform> children = new List<Transform>();
    public Vector3 localPosition;
    public Quaternion rotation;

    /// <summary>
    /// Setting it keeps the local position.
    /// </summary>
    public Transform parent {
      // Unity's parent setter keeps the world position instead, so here a reparented object moves
      // with its new parent.
      get => _parent;
      set {
        _parent?.children.Remove(this);
        _parent = value;
        _parent?.children.Add(this);
      }
    }

    public Vector3 position {
      get => parent == null ? localPosition : parent.position + localPosition;
      set => localPosition = parent == null ? value : value - parent.position;
    }

    public void Rotate(Vector3 axis, float angle) => rotation.eulerAngles += axis * angle;
  }

  public class MonoBehaviour : Component {
    internal bool started;

    public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);

    public void InvokeRepeating(string methodName, float time, float repeatRate) =>
      Engine.invokes.Add(new Engine.Call { target = this, method = methodName, due = Time.time + time, repeat = repeatRate });

    public void CancelInvoke(string methodName) =>
      Engine.invokes.RemoveAll(c => ReferenceEquals(c.target, this) && c.method == methodName);

    internal void Call(string methodName) =>
      GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
        ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
  }

  [AttributeUsage(AttributeTargets.Class)]
  public class RequireComponent : Attribute {
    public readonly Type type;
    public RequireComponent(Type type) => this.type = type;
  }

  public class HideInInspector : Attribute { }

  public class RangeAttribute : Attribute {
    public RangeAttribute(float min, float max) { }
  }

  /// <summary>
  /// The host's side of the stand-in: the scene, the frame loop and the prefabs.
  /// </summary>
  public static class Engine {
    internal class Call {
      public MonoBehaviour target;
      public string method;
      public double due;
      public float repeat;
    }

    internal static readonly List<GameObject> scene = new List<GameObject>();
    internal static readonly List<Object> pending = new List<Object>();
    internal static readonly List<Call> invokes = new List<Call>();
    static double time;

    /// <summary>
    /// A prefab stands outside the scene: never started, updated, found or hit.
    /// </summary>
    public static void MarkPrefab(GameObject prefab) {
      foreach (GameObject g in Object.Tree(prefab).OfType<GameObject>()) {
        scene.Remove(g);
      }
    }

    /// <summary>
    /// One frame of 0.02 s of game time (times Time.timeScale) with one fixed step.
    /// </summary>
    public static void Frame() {
      time += Time.deltaTime;
      Time.time = (float)time;
      // No Awake or OnEnable is ever called, unlike Unity, which calls both before Start.
      Each("Start");
      Each("FixedUpdate");
      Each("Update");
      foreach (Call c in invokes.Where(c => c.due <= time).ToList()) {
        if (c.repeat > 0) {
          c.due += c.repeat;
        } else {
          invokes.Remove(c);
        }
        if (!c.target.dying) {
          c.target.Call(c.method);
        }
      }
      GL.vertices.Clear();
      Each("OnRenderObject");
      foreach (Object o in pending.ToList()) {
        Kill(o);
      }
      pending.Clear();
      Input.frameEvents.Clear();
    }

    // Start goes to the components not yet started, the other calls to those started.
    static void Each(string method) {
      bool starting = method == "Start";
      foreach (MonoBehaviour b in Live().OfType<MonoBehaviour>().ToList()) {
        if (b.started != starting && !b.dying && !b.destroyed) {
          b.started = true;
          b.Call(method);
        }
      }
    }

    internal static List<Component> Live() =>
      scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList();

    internal static void Kill(Object obj) {
      if (obj.destroyed) {
        return;
      }
      foreach (Object o in Object.Tree(obj)) {
        o.destroyed = true;
        if (o is MonoBehaviour b) {
          invokes.RemoveAll(c => ReferenceEquals(c.target, b));
          b.Call("OnDestroy");
        }
        if (o is GameObject g) {
          scene.Remove(g);
        }
      }
      if (obj is Component component) {
        component.gameObject.components.Remove(component);
      } else {
        ((GameObject)obj).transform.parent = null;
      }
    }
  }
}
