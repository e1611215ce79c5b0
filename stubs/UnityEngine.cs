// Stand-in for the Unity engine, not Unity itself: objects, components, transforms and their messages,
// with only the members that the game's scripts call. Host plays the host's part: it loads a scene,
// makes prefabs and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine;

public class Object {
    private static int _lastId;
    private readonly int _id = ++_lastId;
    public string name;

    public int GetInstanceID() => _id;

    /// <summary>
    /// The copy is built anew by the original's recipe, unlike Unity, which clones the original as
    /// it stands, so changes made to the original after it was built are not carried over, and an
    /// object not made by Host.Prefab throws NotSupportedException.
    /// </summary>
    public static T Instantiate<T>(T original, Transform parent = null) where T : Object =>
        Host.Copy(original, copy => copy.transform.Attach(parent));

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object =>
        Host.Copy(original, copy => {
            copy.transform.Attach(parent);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
        });

    // Deferred to the end of the frame, as Unity does.
    public static void Destroy(Object obj) => Host.Doomed.Add((GameObject)obj);

    public static T FindObjectOfType<T>() where T : Object => Host.Live<T>().FirstOrDefault();

    public static T[] FindObjectsOfType<T>() where T : Object => Host.Live<T>().ToArray();
}

public class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();
    internal bool inScene = !Host.MakingPrefab;
    internal Func<GameObject> recipe;
    private bool _active = true;

    public Transform transform { get; }

    public GameObject(string name = "GameObject", params Type[] components) {
        this.name = name;
        if (inScene) {
            Host.Objects.Add(this);
        }
        transform = (Transform)AddComponent(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
        foreach (Type type in components.Where(type => type != typeof(RectTransform))) {
            AddComponent(type);
        }
    }

    public bool activeSelf => _active;

    public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value) {
        bool wasActive = activeInHierarchy;
        _active = value;
        if (wasActive && !value) {
            Host.Disable(this);
        }
        else if (value) {
            Host.Wake(this);
        }
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    private Component AddComponent(Type type) {
        Component component = (Component)Activator.CreateInstance(type);
        component.gameObject = this;
        components.Add(component);
        if (component is Behaviour) {
            Host.Wake(this);
        }
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

    public T[] GetComponentsInChildren<T>() => Tree(true).SelectMany(o => o.components.OfType<T>()).ToArray();

    internal IEnumerable<GameObject> Tree(bool activeOnly) {
        if (activeOnly && !activeInHierarchy) {
            return Enumerable.Empty<GameObject>();
        }
        return new[] { this }.Concat(transform.children.SelectMany(child => child.gameObject.Tree(activeOnly)));
    }

    /// <summary>
    /// A message that no behaviour takes is dropped silently here, while Unity's SendMessage by
    /// default logs an error when nothing receives it.
    /// </summary>
    public void SendMessage(string methodName, object value) {
        foreach (Behaviour behaviour in components.OfType<Behaviour>().ToArray()) {
            Host.Call(behaviour, methodName, value);
        }
    }
}

public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

    public T GetComponentInParent<T>() where T : class => GetComponent<T>() ?? transform.parent?.GetComponentInParent<T>();
}

public class Behaviour : Component {
    /// <summary>
    /// A plain field: switching it off or on calls neither OnDisable nor OnEnable, as Unity's
    /// property does, though Host.Each skips Update for a disabled behaviour.
    /// </summary>
    public bool enabled = true;
    internal bool awoken, onEnabled, started;
}

public class MonoBehaviour : Behaviour {
    public Coroutine StartCoroutine(IEnumerator routine) {
        Coroutine coroutine = new Coroutine { routine = routine, owner = this };
        if (coroutine.Step()) {
            Host.Coroutines.Add(coroutine);
        }
        return coroutine;
    }

    public void StopCoroutine(Coroutine coroutine) => Host.Coroutines.Remove(coroutine);

    public void StopAllCoroutines() => Host.Coroutines.RemoveAll(coroutine => coroutine.owner == this);
}

public class Coroutine {
    internal IEnumerator routine;
    internal MonoBehaviour owner;
    private int _frame;
    private float _until;

    internal bool Ready => _frame < Time.frameCount && Time.time >= _until;

    internal bool Step() {
        if (!routine.MoveNext()) {
            return false;
        }
        _frame = Time.frameCount;
        // Any other yielded value, a nested coroutine included, waits just one frame here, while
        // Unity waits for a yielded coroutine to finish.
        _until = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        return true;
    }
}

public class WaitForSeconds {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute {
}

/// <summary>Position and rotation about z, kept local to the parent.</summary>
public class Transform : Component, IEnumerable {
    internal readonly List<Transform> children = new List<Transform>();
    private Transform _parent;
    private float _angle;
    public Vector3 localPosition;
    public Vector3 localScale = Vector3.one;

    // Unity keeps the world position and rotation when the parent changes.
    public Transform parent {
        get => _parent;
        set {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Attach(value);
            position = worldPosition;
            rotation = worldRotation;
        }
    }

    internal void Attach(Transform newParent) {
        _parent?.children.Remove(this);
        _parent = newParent;
        newParent?.children.Add(this);
    }

    private float WorldAngle => (_parent?.WorldAngle ?? 0) + _angle;

    public Quaternion localRotation {
        get => Quaternion.Euler(0, 0, _angle);
        set => _angle = value.eulerAngles.z;
    }

    public Quaternion rotation {
        get => Quaternion.Euler(0, 0, WorldAngle);
        set => _angle = value.eulerAngles.z - (_parent?.WorldAngle ?? 0);
    }

    public Vector3 position {
        // The parent's scale is not applied, while Unity scales the local position by it.
        get => _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition;
        set => localPosition = _parent == null ? value : Quaternion.Euler(0, 0, -_parent.WorldAngle) * (value - _parent.position);
    }

    public Vector3 right => rotation * Vector3.right;

    /// <summary>
    /// The x and y turns are ignored, in both overloads, unlike Unity, which turns about all three
    /// axes.
    /// </summary>
    public void Rotate(Vector3 eulers) => _angle += eulers.z;

    public void Rotate(float x, float y, float z) => _angle += z;

    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
}

public class RectTransform : Transform {
    public Vector2 sizeDelta;

    public Vector2 anchoredPosition {
        get => localPosition;
        // Taken as the local position, unlike Unity, where it is measured from the anchors.
        set => localPosition = new Vector3(value.x, value.y, localPosition.z);
    }
}

/// <summary>The stand-in's own entry, which plays the host's part; Unity has no such class.</summary>
public static class Host {
    internal static readonly List<GameObject> Objects = new List<GameObject>();
    internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
    internal static readonly List<GameObject> Doomed = new List<GameObject>();
    internal static bool MakingPrefab;
    private static int _deferWake;
    private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>Builds a scene; as in Unity's scene load, Awake runs once the whole scene is built.</summary>
    public static void Load(Action build) {
        _deferWake++;
        build();
        _deferWake--;
        foreach (GameObject root in Objects.Where(o => o.transform.parent == null).ToArray()) {
            Wake(root);
        }
    }

    /// <summary>A prefab asset: built outside the scene, and built again by the recipe for each copy.</summary>
    public static GameObject Prefab(Func<GameObject> recipe) {
        MakingPrefab = true;
        GameObject prefab = recipe();
        MakingPrefab = false;
        prefab.recipe = recipe;
        return prefab;
    }

    /// <summary>Sets fields, [SerializeField] ones too, as the editor would: name, value, name, value...</summary>
    public static T Set<T>(T target, params object[] fields) {
        for (int i = 0; i < fields.Length; i += 2) {
            FieldInfo field = null;
            for (Type type = target.GetType(); field == null; type = type.BaseType ?? throw new MissingFieldException((string)fields[i])) {
                field = type.GetField((string)fields[i], Declared);
            }
            field.SetValue(target, fields[i + 1]);
        }
        return target;
    }

    public static void Clear() {
        Objects.Clear();
        Coroutines.Clear();
        Doomed.Clear();
        DG.Tweening.DOTween.Active.Clear();
        Time.timeScale = 1;
    }

    /// <summary>One frame: destroys, FixedUpdate and physics, coroutines, Update, LateUpdate, tweens, destroys.</summary>
    public static void Frame(float seconds = 1 / 60f) {
        DestroyDoomed();
        Time.frameCount++;
        Time.unscaledDeltaTime = seconds;
        Time.deltaTime = seconds * Time.timeScale;
        Time.time += Time.deltaTime;
        // FixedUpdate and physics run once per frame with the frame's own time, not on Unity's
        // fixed timestep, which may run them zero or several times in a frame.
        Each("FixedUpdate");
        foreach (Rigidbody2D body in Live<Rigidbody2D>()) {
            body.Step(Time.deltaTime);
        }
        // Coroutines resume before Update here, while Unity resumes them after Update and before
        // LateUpdate.
        foreach (Coroutine coroutine in Coroutines.ToArray()) {
            if (Coroutines.Contains(coroutine) && coroutine.Ready && !coroutine.Step()) {
                Coroutines.Remove(coroutine);
            }
        }
        Each("Update");
        Each("LateUpdate");
        DG.Tweening.DOTween.Update();
        DestroyDoomed();
    }

    // Also at the start of a frame, for what was destroyed between frames by the host's own calls.
    private static void DestroyDoomed() {
        foreach (GameObject doomed in Doomed.ToArray()) {
            Disable(doomed);
            doomed.transform.Attach(null);
            foreach (GameObject o in doomed.Tree(false)) {
                o.inScene = false;
                Objects.Remove(o);
            }
        }
        Doomed.Clear();
    }

    internal static IEnumerable<T> Live<T>() =>
        Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

    private static void Each(string message) {
        foreach (Behaviour behaviour in Live<Behaviour>()) {
            if (behaviour.enabled && behaviour.awoken && behaviour.gameObject.activeInHierarchy) {
                if (!behaviour.started) {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
                Call(behaviour, message);
            }
        }
    }

    internal static T Copy<T>(T original, Action<GameObject> place) where T : Object {
        GameObject prefab = original as GameObject ?? ((Component)(Object)original).gameObject;
        _deferWake++;
        GameObject copy = (prefab.recipe ?? throw new NotSupportedException("only a Host.Prefab is copied"))();
        place(copy);
        _deferWake--;
        Wake(copy);
        return copy as T ?? (T)(object)copy.components.First(original.GetType().IsInstanceOfType);
    }

    // Awake, then OnEnable, component by component; an Awake may deactivate its own object.
    internal static void Wake(GameObject o) {
        if (_deferWake > 0 || !o.inScene || !o.activeInHierarchy) {
            return;
        }
        foreach (Behaviour behaviour in o.components.OfType<Behaviour>().ToArray()) {
            if (!behaviour.awoken) {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            if (!o.activeInHierarchy) {
                return;
            }
            if (behaviour.enabled && !behaviour.onEnabled) {
                behaviour.onEnabled = true;
                Call(behaviour, "OnEnable");
            }
        }
        foreach (Transform child in o.transform) {
            Wake(child.gameObject);
        }
    }

    internal static void Disable(GameObject o) {
        foreach (Behaviour behaviour in o.components.OfType<Behaviour>().Where(b => b.onEnabled).ToArray()) {
            behaviour.onEnabled = false;
            Coroutines.RemoveAll(coroutine => coroutine.owner == behaviour);
            Call(behaviour, "OnDisable");
        }
        foreach (Transform child in o.transform) {
            Disable(child.gameObject);
        }
    }

    // Unity's messages may be private, and may be declared on a base class.
    internal static void Call(Behaviour behaviour, string message, object value = null) {
        MethodInfo method = null;
        for (Type type = behaviour.GetType(); method == null && type != null; type = type.BaseType) {
            method = type.GetMethod(message, Declared);
        }
        try {
            method?.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { value });
        }
        catch (TargetInvocationException e) {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }
}
