// Stand-in for the Unity engine (it cannot be had here): GameObjects and their components, the player
// loop that calls Awake, OnEnable, Start, Update and OnDisable and steps coroutines in real time,
// Debug to the console and PlayerPrefs in memory.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool destroyed;

    // As in the engine, a destroyed object compares equal to null.
    public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object other) => other is Object o && this == o;
    public override int GetHashCode() => base.GetHashCode();

    /// <summary>
    /// Marks the object destroyed at once and calls nothing, unlike Unity, which destroys it at the
    /// end of the frame and calls OnDisable and OnDestroy.
    /// </summary>
    public static void Destroy(Object obj)
    {
        obj.destroyed = true;
        if (obj is GameObject go) foreach (var c in go.GetComponents<Component>()) c.destroyed = true;
    }

    public static void DontDestroyOnLoad(Object target) { } // no scene is unloaded here

    /// <summary>
    /// Searches only the MonoBehaviours the loop holds, unlike Unity, which finds any loaded object
    /// of the type, such as a Camera.
    /// </summary>
    public static T FindAnyObjectByType<T>() where T : Object => Engine.behaviours.FirstOrDefault(b => b is T && b.Live) as T;

    /// <summary>
    /// Copies only this object's components, shallowly and without its children, unlike Unity,
    /// which clones the whole hierarchy.
    /// </summary>
    public static GameObject Instantiate(GameObject original)
    {
        var clone = new GameObject(original.name + "(Clone)");
        clone.SetActive(false);
        foreach (var c in original.GetComponents<Component>().Where(c => c is not Transform))
        {
            var copy = (Component)c.MemberwiseClone();
            if (copy is MonoBehaviour m) m.awoken = m.started = false;
            clone.Add(copy);
        }
        clone.SetActive(original.activeSelf);
        return clone;
    }
}

public class GameObject : Object
{
    private readonly List<Component> components = new List<Component>();
    public Transform transform { get; }
    public bool activeSelf { get; private set; } = true;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        SynchronizationContext.SetSynchronizationContext(Engine.context); // the host's thread is the main thread
    }

    public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

    internal Component Add(Component c)
    {
        c.gameObject = this;
        components.Add(c);
        if (c is MonoBehaviour m)
        {
            Engine.behaviours.Add(m);
            if (activeSelf) m.Enable();
        }
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    // An inactive object's components wait for activation to get Awake.
    public void SetActive(bool value)
    {
        if (value == activeSelf) return;
        activeSelf = value;
        // Only this object's behaviours are switched and its children stay live, unlike Unity,
        // where an inactive parent makes everything beneath it inactive.
        foreach (var m in GetComponents<MonoBehaviour>())
        {
            if (value) m.Enable();
            else if (m.enabled) m.Call("OnDisable");
        }
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
}

public class Transform : Component, IEnumerable
{
    private readonly List<Transform> children = new List<Transform>();
    public Transform parent { get; private set; }
    public Vector3 localPosition;

    public void SetParent(Transform newParent)
    {
        parent?.children.Remove(this);
        parent = newParent;
        newParent?.children.Add(this);
    }

    public IEnumerator GetEnumerator() => children.GetEnumerator();
}

public class Behaviour : Component
{
    /// <summary>
    /// A plain field: changing it calls neither OnEnable nor OnDisable, unlike Unity's enabled
    /// property.
    /// </summary>
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;
    internal bool Live => !destroyed && enabled && gameObject.activeSelf;

    internal void Enable()
    {
        if (!awoken)
        {
            awoken = true;
            Call("Awake");
        }
        if (enabled) Call("OnEnable");
    }

    // The engine calls the message methods by name, private ones too, and logs what they throw.
    internal void Call(string method)
    {
        try { GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
    }

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var coroutine = new Coroutine(this, routine);
        if (coroutine.Step()) Engine.coroutines.Add(coroutine);
        return coroutine;
    }
}

public class Coroutine(MonoBehaviour owner, IEnumerator routine)
{
    // Runs the routine on to its next yield unless it still waits; false once it has ended.
    internal bool Step()
    {
        // A disabled behaviour ends its coroutines here, while Unity keeps them running until the
        // object is deactivated or the behaviour is destroyed.
        if (!owner.Live) return false;
        if (routine.Current is YieldInstruction wait && wait.keepWaiting) return true;
        try { return routine.MoveNext(); }
        catch (Exception e) { Debug.LogException(e); return false; }
    }
}

public class YieldInstruction
{
    internal virtual bool keepWaiting => false;
}

public class WaitForSeconds(float seconds) : YieldInstruction
{
    private readonly double until = Engine.Now + seconds;
    internal override bool keepWaiting => Engine.Now < until;
}

public class WaitUntil(Func<bool> predicate) : YieldInstruction
{
    internal override bool keepWaiting => !predicate();
}

public class AsyncOperation : YieldInstruction
{
    public virtual bool isDone => true;
    internal override bool keepWaiting => !isDone;
}

// The player loop, which the host's part runs as the engine would.
public static class Engine
{
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static readonly FrameContext context = new FrameContext();
    private static readonly Stopwatch clock = Stopwatch.StartNew();
    internal static double Now => clock.Elapsed.TotalSeconds;

    // Runs frames until the condition holds or the seconds are up; tells whether it holds.
    public static bool RunUntil(Func<bool> condition, float seconds)
    {
        double end = Now + seconds;
        while (!condition() && Now < end)
        {
            context.Run();
            foreach (var b in behaviours.ToArray().Where(b => b.Live && !b.started))
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (var b in behaviours.ToArray().Where(b => b.Live && b.started)) b.Call("Update");
            foreach (var c in coroutines.ToArray()) if (!c.Step()) coroutines.Remove(c);
            Thread.Sleep(10);
        }
        return condition();
    }

    internal static void NextFrame(Action action) => context.Post(_ => action(), null);
}

// Async continuations come back to the main thread on the next frame, as in the engine.
internal sealed class FrameContext : SynchronizationContext
{
    private readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();

    public override void Post(SendOrPostCallback callback, object state) => posted.Enqueue(() => callback(state));

    internal void Run()
    {
        for (int n = posted.Count; n > 0 && posted.TryDequeue(out var action); n--)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    public static void LogError(object message) => Console.WriteLine("Error: " + message);
    public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
}

public static class PlayerPrefs
{
    private static readonly Dictionary<string, string> values = new Dictionary<string, string>();
    public static void SetString(string key, string value) => values[key] = value;
    public static string GetString(string key, string defaultValue = "") => values.GetValueOrDefault(key, defaultValue);
    public static int GetInt(string key, int defaultValue = 0) => int.TryParse(GetString(key), out int i) ? i : defaultValue;
    public static bool HasKey(string key) => values.ContainsKey(key);
    public static void DeleteKey(string key) => values.Remove(key);
    public static void Save() { }
}

public static class Mathf
{
    public static int RoundToInt(float f) => (int)Math.Round(f);
}

public readonly record struct Color(float r, float g, float b, float a)
{
    public static Color white => new Color(1, 1, 1, 1);
    public static Color black => new Color(0, 0, 0, 1);
    public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
}

public readonly record struct Vector3(float x, float y, float z)
{
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public class Texture2D(int width, int height) : Object
{
    public int width { get; private set; } = width;
    public int height { get; private set; } = height;

    // Takes the size from a PNG's header; false for anything else.
    public bool LoadImage(byte[] data)
    {
        if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
        width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
        height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
        return true;
    }
}

public class WWWForm
{
    internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
    public void AddField(string fieldName, string value) => fields[fieldName] = value;
}

public class Sprite : Object { }
public class Camera : Behaviour { }
public class AudioListener : Behaviour { }

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
}

public class SerializeField : Attribute { }

public class HeaderAttribute(string header) : Attribute;
