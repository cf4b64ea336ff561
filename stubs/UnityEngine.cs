// Stand-in for UnityEngine: a plain, working replacement for the members draraTor and the example host call, not the Unity engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public virtual string name { get; set; }
    /// <summary>
    /// Removes a component at once and takes only components; Unity also destroys GameObjects and
    /// delays destruction until after the current frame's update.
    /// </summary>
    public static void Destroy(Object obj) => ((Component)obj).gameObject.components.Remove((Component)obj);
    /// <summary>
    /// Only null gives false here; Unity's operator also gives false for a destroyed object.
    /// </summary>
    public static implicit operator bool(Object obj) => obj != null;
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public override string name => gameObject.name;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
}

public class Transform : Component
{
    internal readonly List<Transform> children = new();
    public void SetParent(Transform parent) => parent.children.Add(this);
}

public class GameObject : Object
{
    internal readonly List<Component> components = new();
    public GameObject(string name) => (this.name, transform) = (name, AddComponent<Transform>());
    public Transform transform { get; }
    public int layer { get; set; }
    public bool activeSelf { get; private set; } = true;
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    public T[] GetComponentsInChildren<T>() => GetComponents<T>().Concat(transform.children.Select(t => t.gameObject).Where(g => g.activeSelf).SelectMany(g => g.GetComponentsInChildren<T>())).ToArray();
    public void SendMessage(string methodName, object value) => Array.ForEach(GetComponents<MonoBehaviour>(), m => m.Send(methodName, value));

    public Component AddComponent(Type type)
    {
        var component = (Component)(typeof(MonoBehaviour).IsAssignableFrom(type) ? Activator.CreateInstance(type, IntPtr.Zero) : Activator.CreateInstance(type));
        component.gameObject = this;
        components.Add(component);
        if (component is MonoBehaviour behaviour)
        {
            behaviour.Send("Awake");
            if (activeSelf) behaviour.Send("OnEnable");
            // Start runs at once here; Unity calls it later, before the behaviour's first Update.
            behaviour.Send("Start");
        }
        return component;
    }

    public void SetActive(bool value)
    {
        if (value == activeSelf) return;
        activeSelf = value;
        Array.ForEach(GetComponents<MonoBehaviour>(), m => m.Send(value ? "OnEnable" : "OnDisable"));
    }
}

public class Behaviour : Component
{
    bool on = true;
    public int timesEnabled;
    /// <summary>
    /// Setting this sends no OnEnable or OnDisable here, unlike Unity.
    /// </summary>
    public bool enabled { get => on; set { if (value && !on) timesEnabled++; on = value; } }
}

public class MonoBehaviour : Behaviour
{
    static readonly List<(float at, MonoBehaviour by, string method)> queue = new();
    public MonoBehaviour(IntPtr intPtr) { }
    internal void Send(string method, params object[] args) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
    public void Invoke(string methodName, float time) => queue.Add((Time.time + time, this, methodName));
    public void CancelInvoke(string methodName) => queue.RemoveAll(q => q.by == this && q.method == methodName);

    public static bool RunNext(float until)
    {
        var next = queue.Where(q => q.at <= until).OrderBy(q => q.at).FirstOrDefault();
        if (next.by == null) return false;
        queue.Remove(next);
        Time.time = Math.Max(Time.time, next.at);
        next.by.Send(next.method);
        return true;
    }
}

public static class Time
{
    /// <summary>
    /// A writable field here, moved by the host and RunNext; Unity's Time.time is read-only.
    /// </summary>
    public static float time;
}

public class Collider : Behaviour
{
    public bool isTrigger;
}

public class BoxCollider : Collider { }
public class SphereCollider : Collider { }
public class CapsuleCollider : Collider { }
public class MeshCollider : Collider { }
public class MeshRenderer : Behaviour { }
public class Animator : Behaviour { }
public class Camera : Behaviour { }

public class AudioClip : Object
{
    public float length;
}

public class AudioSource : Behaviour
{
    float end;
    public AudioClip clip;
    public bool isPlaying => Time.time < end;
    public void Play() => end = Time.time + clip.length;
}

public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

public class ParticleSystem : Component
{
    public bool isEmitting { get; private set; }
    public void Play(bool withChildren) => isEmitting = true;
    public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => isEmitting = false;
}

public static class LayerMask
{
    static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "FeetOnly", "HandOnly", "EnemyColliders" };
    public static string LayerToName(int layer) => layer >= 0 && layer < names.Length ? names[layer] : "";
    public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
}

public static class Random
{
    static System.Random random = new();
    public static void InitState(int seed) => random = new System.Random(seed);
    public static float value => (float)random.NextDouble();
}
