// Stand-in for Unity's engine: objects, components, coroutines and the frame loop that sends the
// scripts their messages in Unity's order. Plain: no editor, no renderer, no physics engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

// The host's part: loads the scene and runs it a frame at a time.
public static class Engine
{
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static readonly List<Object> doomed = new List<Object>();
    internal static bool reload;
    private static Action scene;

    // Set by Application.Quit.
    public static bool quit;

    // Destroys the running scene and builds the given one; LoadScene(0) builds it again.
    public static void Load(Action build)
    {
        foreach (GameObject go in objects.ToList())
        {
            go.Kill();
        }
        coroutines.Clear();
        scene = build;
        reload = false;
        quit = false;
        build();
    }

    // Takes a built object out of the running scene, for Instantiate to copy.
    public static GameObject Prefab(GameObject go)
    {
        objects.Remove(go);
        return go;
    }

    public static void Frame(params KeyCode[] keys) => Frame(0f, 0f, keys);

    public static void Frame(float mouseX, float mouseY, params KeyCode[] keys)
    {
        Input.Next(keys, mouseX, mouseY);
        Time.frameCount++;
        Time.time += Time.deltaTime;
        // Awake reaches components on inactive objects too and waits for the next frame. Unity
        // calls it when the component is added or its scene loads, and not while the object is
        // inactive.
        foreach (MonoBehaviour b in Components<MonoBehaviour>(false).Where(b => !b.awoken))
        {
            b.awoken = true;
            b.Send("Awake");
        }
        foreach (MonoBehaviour b in Components<MonoBehaviour>(true).Where(b => !b.started))
        {
            b.started = true;
            b.Send("Start");
        }
        Send("FixedUpdate");
        foreach (Rigidbody body in Components<Rigidbody>(true).Where(r => !r.isKinematic))
        {
            if (body.useGravity)
            {
                body.velocity += new Vector3(0f, -9.81f, 0f) * Time.deltaTime;
            }
            body.transform.position += body.velocity * Time.deltaTime;
        }
        Resume(true);
        Send("Update");
        Resume(false);
        Graphics.blits.Clear();
        foreach (Camera cam in Components<Camera>(true))
        {
            RenderTexture source = new RenderTexture(cam.targetTexture?.width ?? 1280, cam.targetTexture?.height ?? 720, 24);
            cam.gameObject.Send("OnRenderImage", source, cam.targetTexture);
        }
        foreach (Object o in doomed)
        {
            o.Kill();
        }
        doomed.Clear();
        if (reload)
        {
            Load(scene);
        }
    }

    // Enabled components on active objects, or with running false all of the scene's.
    internal static List<T> Components<T>(bool running) where T : Component =>
        objects.Where(o => !running || o.activeInHierarchy).SelectMany(o => o.components).OfType<T>()
            .Where(c => !running || !(c is Behaviour b) || b.enabled).ToList();

    private static void Send(string message)
    {
        foreach (MonoBehaviour b in Components<MonoBehaviour>(true))
        {
            b.Send(message);
        }
    }

    // Steps the coroutines waiting for the physics step, or the others, each at most once a frame.
    private static void Resume(bool fixedStep)
    {
        foreach (Coroutine c in coroutines.ToList())
        {
            // A coroutine stops here only when its owner is destroyed; Unity also stops it when
            // the owner's object is deactivated.
            if (c.owner == null)
            {
                coroutines.Remove(c);
            }
            else if ((c.routine.Current is WaitForFixedUpdate) == fixedStep && c.frame < Time.frameCount && Time.time >= c.until)
            {
                c.Step();
            }
        }
    }
}

public class Object
{
    public string name;
    public HideFlags hideFlags;
    internal bool destroyed;

    // A destroyed object compares equal to null, as in Unity.
    public static bool operator ==(Object a, Object b) =>
        ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);

    public static bool operator !=(Object a, Object b) => !(a == b);

    public override bool Equals(object other) => this == other as Object;

    public override int GetHashCode() => base.GetHashCode();

    // Takes effect at the frame's end.
    public static void Destroy(Object obj) => Engine.doomed.Add(obj);

    /// <summary>
    /// A destroyed component is only flagged: it stays in its object's list and still gets
    /// messages, while Unity removes it.
    /// </summary>
    internal virtual void Kill() => destroyed = true;

    // Enabled components on the running scene's active objects.
    public static T[] FindObjectsOfType<T>() where T : Component => Engine.Components<T>(true).ToArray();

    // Copies the object with its components and their fields; a field that points inside the
    // original points at the copy's own.
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        GameObject copy = new GameObject(original.name + "(Clone)");
        Dictionary<Object, Object> map = new Dictionary<Object, Object> { [original] = copy, [original.transform] = copy.transform };
        List<Component> parts = original.components.Where(c => c != original.transform).ToList();
        foreach (Component c in parts)
        {
            map[c] = copy.AddComponent(c.GetType());
        }
        foreach (Component c in parts)
        {
            for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
            {
                // Every instance field is copied, non-serialized and private ones too, and
                // children are not cloned. Unity copies serialized fields only but clones the
                // whole hierarchy.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(c);
                    f.SetValue(map[c], value is Object o && map.TryGetValue(o, out Object own) ? own : value);
                }
            }
        }
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return copy;
    }
}

public class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    private bool active = true;

    public GameObject(string name = "GameObject")
    {
        this.name = name;
        AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public Transform transform { get; private set; }
    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// Only the flag changes; Unity also sends OnDisable or OnEnable to the object's behaviours.
    /// </summary>
    public void SetActive(bool value) => active = value;

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        Component c = (Component)Activator.CreateInstance(type);
        c.gameObject = this;
        if (c is Transform t)
        {
            // A RectTransform takes the Transform's place.
            components.Remove(transform);
            transform = t;
        }
        components.Add(c);
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    internal void Send(string message, params object[] args)
    {
        foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
        {
            b.Send(message, args);
        }
    }

    internal override void Kill()
    {
        base.Kill();
        Engine.objects.Remove(this);
        components.ForEach(c => c.destroyed = true);
        foreach (GameObject child in Engine.objects.Where(o => ReferenceEquals(o.transform.parent, transform)).ToList())
        {
            child.Kill();
        }
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component
{
    /// <summary>
    /// A plain field, so changing it sends no OnEnable or OnDisable, unlike Unity's property.
    /// </summary>
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken;
    internal bool started;

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        Coroutine c = new Coroutine { owner = this, routine = routine };
        Engine.coroutines.Add(c);
        c.Step();
        return c;
    }

    // Calls the script's message method, private or public, when it has one.
    internal void Send(string message, params object[] args) =>
        GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
}

public class YieldInstruction
{
}

public sealed class WaitForFixedUpdate : YieldInstruction
{
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal int frame;
    internal float until;

    internal void Step()
    {
        frame = Time.frameCount;
        if (!routine.MoveNext())
        {
            Engine.coroutines.Remove(this);
            return;
        }
        until = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
    }
}

public class Transform : Component
{
    /// <summary>
    /// A plain field: setting it keeps the local position, so the object moves in the world,
    /// whereas Unity's parent setter keeps the world position.
    /// </summary>
    public Transform parent;
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;

    public Vector3 position
    {
        get => parent is null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent is null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent is null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

    public void RotateAround(Vector3 point, Vector3 axis, float angle)
    {
        Quaternion q = Quaternion.AngleAxis(angle, axis);
        position = point + q * (position - point);
        rotation = q * rotation;
    }
}

public class RectTransform : Transform
{
}

public static class Time
{
    // One fixed step of 0.02 s a frame.
    public static float deltaTime => 0.02f;
    public static float time { get; internal set; }
    public static int frameCount { get; internal set; }
}

public static class Input
{
    private static HashSet<KeyCode> held = new HashSet<KeyCode>();
    private static HashSet<KeyCode> before = new HashSet<KeyCode>();
    private static float mouseX;
    private static float mouseY;

    internal static void Next(KeyCode[] keys, float x, float y)
    {
        before = held;
        held = new HashSet<KeyCode>(keys);
        mouseX = x;
        mouseY = y;
    }

    public static bool GetKey(KeyCode key) => held.Contains(key);

    public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);

    /// <summary>
    /// Keys give 0 or 1 at once, and any other axis name reads the vertical mouse value. Unity
    /// smooths key axes and throws for an unknown name.
    /// </summary>
    public static float GetAxis(string axisName) => axisName switch
    {
        "Vertical" => Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow),
        "Horizontal" => Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow),
        "Mouse X" => mouseX,
        _ => mouseY,
    };

    private static float Axis(KeyCode key, KeyCode arrow) => GetKey(key) || GetKey(arrow) ? 1f : 0f;
}

public enum KeyCode
{
    Backspace, Space, Escape, LeftShift,
    Alpha1, Alpha2, Alpha3, Keypad1, Keypad2, Keypad3,
    UpArrow, DownArrow, RightArrow, LeftArrow,
    A, D, E, P, Q, S, W,
}

public enum CursorLockMode
{
    None, Locked,
}

public static class Cursor
{
    public static CursorLockMode lockState;
    public static bool visible = true;
}

public static class Application
{
    public static void Quit() => Engine.quit = true;
}
