// A plain stand-in for the Unity engine, not Unity: only the members that src/, the example and the
// tests use, written from those calls. EngineLoop does the host's part and runs the scene's frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool destroyed;

    public static implicit operator bool(Object o) => o is not null && !o.destroyed;

    internal virtual void Kill() => destroyed = true;

    // Components are not copied.
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
        var from = original as GameObject ?? (original as Component).gameObject;
        var clone = new GameObject(from.name + "(Clone)") { tag = from.tag, layer = from.layer };
        clone.transform.position = position;
        clone.transform.rotation = rotation;
        return (T)(original is Transform ? clone.transform : (Object)clone);
    }

    // Gone at the end of the frame, or t seconds later.
    public static void Destroy(Object obj, float t = 0) => EngineLoop.destroys.Add((Time.time + t, obj));
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public int layer;
    public readonly Transform transform;
    public bool activeSelf { get; private set; } = true;
    internal readonly List<Component> components = new();

    public GameObject(string name) {
        this.name = name;
        transform = AddComponent<Transform>();
        EngineLoop.objects.Add(this);
    }

    internal bool Active => activeSelf && (transform.parent is null || transform.parent.gameObject.Active);

    /// <summary>
    /// Only this object's own behaviours wake here, not those on children that become active with
    /// it, and turning an object off calls no OnDisable; Unity does both.
    /// </summary>
    public void SetActive(bool value) {
        bool was = Active;
        activeSelf = value;
        if (!was && Active) components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Wake());
    }

    // Null serialized fields are filled, as Unity's serializer does.
    public T AddComponent<T>() where T : Component, new() {
        var component = new T { gameObject = this };
        components.Add(component);
        if (component is MonoBehaviour behaviour) {
            foreach (var f in typeof(T).GetFields(MonoBehaviour.AllMembers)) {
                if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.GetValue(component) != null) continue;
                if (f.FieldType.IsArray) f.SetValue(component, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsDefined(typeof(SerializableAttribute), false) && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(component, Activator.CreateInstance(f.FieldType));
            }
            if (Active) behaviour.Wake();
        }
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    /// <summary>
    /// A message that no component takes is dropped silently, whereas Unity's default options log
    /// an error.
    /// </summary>
    public void SendMessage(string methodName, object value = null) =>
        components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Call(methodName, value));

    /// <summary>
    /// No OnDisable or OnDestroy is called on destroyed behaviours, unlike Unity.
    /// </summary>
    internal override void Kill() {
        base.Kill();
        components.ForEach(c => c.Kill());
        transform.children.ToList().ForEach(child => child.gameObject.Kill());
        EngineLoop.objects.Remove(this);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;

    public bool CompareTag(string tag) => gameObject.tag == tag;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal const BindingFlags AllMembers = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
    internal bool awake, started;

    internal void Wake() {
        if (!awake) {
            awake = true;
            Call("Awake");
        }
        if (enabled) Call("OnEnable");
    }

    internal void Call(string methodName, object arg = null) {
        var method = GetType().GetMethod(methodName, AllMembers);
        method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { arg }, null);
    }

    public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1);

    // A negative repeatRate, as Invoke passes, calls it once.
    public void InvokeRepeating(string methodName, float time, float repeatRate) =>
        EngineLoop.invokes.Add(new EngineLoop.Invocation(this, methodName, repeatRate) { at = Time.time + time });

    /// <summary>
    /// Writes to standard error, whereas Unity's print goes to its log as Debug.Log does.
    /// </summary>
    public static void print(object message) => Console.Error.WriteLine(message);
}

// A child keeps its place and turn relative to its parent.
public class Transform : Component
{
    /// <summary>
    /// No scale is kept, so a parent never scales its children's places as it does in Unity.
    /// </summary>
    Vector3 localPosition;
    Quaternion localRotation = Quaternion.identity;
    Transform parentTransform;
    internal readonly List<Transform> children = new();

    public Vector3 position {
        get => parent is null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent is null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }
    public Quaternion rotation {
        get => parent is null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
    }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 up => rotation * Vector3.up;
    public int childCount => children.Count;

    // Setting the parent keeps the world place and turn.
    public Transform parent {
        get => parentTransform;
        set {
            var (p, r) = (position, rotation);
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
            (position, rotation) = (p, r);
        }
    }

    public Transform GetChild(int index) => children[index];

    public void LookAt(Transform target) {
        var d = target.position - position;
        eulerAngles = new Vector3(MathF.Atan2(-d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)), MathF.Atan2(d.x, d.z), 0) * (180 / MathF.PI);
    }
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static implicit operator N.Vector3(Vector3 v) => new(v.x, v.y, v.z);
    public static implicit operator Vector3(N.Vector3 v) => new(v.X, v.Y, v.Z);

    public static Vector3 up => new(0, 1, 0);
    public static Vector3 forward => new(0, 0, 1);
    public float sqrMagnitude => ((N.Vector3)this).LengthSquared();
    public float magnitude => ((N.Vector3)this).Length();
    public Vector3 normalized => magnitude > 0 ? N.Vector3.Normalize(this) : this;

    public static float Distance(Vector3 a, Vector3 b) => N.Vector3.Distance(a, b);
    public static Vector3 operator +(Vector3 a, Vector3 b) => N.Vector3.Add(a, b);
    public static Vector3 operator -(Vector3 a, Vector3 b) => N.Vector3.Subtract(a, b);
    public static Vector3 operator -(Vector3 a) => N.Vector3.Negate(a);
    public static Vector3 operator *(Vector3 a, float f) => N.Vector3.Multiply(a, f);
}

// Euler angles in degrees, turned as Unity does: about z, then x, then y.
public struct Quaternion
{
    readonly N.Quaternion q;

    Quaternion(N.Quaternion q) => this.q = q;

    public static Quaternion identity => new(N.Quaternion.Identity);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.q * b.q);
    public static Vector3 operator *(Quaternion a, Vector3 v) => N.Vector3.Transform(v, a.q);
    public static Quaternion Inverse(Quaternion a) => new(N.Quaternion.Inverse(a.q));
    public static Quaternion Euler(Vector3 e) => new(N.Quaternion.CreateFromYawPitchRoll(e.y * Radians, e.x * Radians, e.z * Radians));

    public Vector3 eulerAngles {
        get {
            Vector3 f = this * Vector3.forward, r = this * new Vector3(1, 0, 0), u = this * Vector3.up;
            return new(Degrees(MathF.Asin(Math.Clamp(-f.y, -1, 1))), Degrees(MathF.Atan2(f.x, f.z)), Degrees(MathF.Atan2(r.y, u.y)));
        }
    }

    const float Radians = MathF.PI / 180;

    static float Degrees(float radians) => (radians / Radians + 360) % 360;
}

public static class Mathf
{
    public const float Infinity = float.PositiveInfinity;
}

public static class Random
{
    static readonly System.Random random = new();

    public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
}

public static class Time
{
    public static float time { get; internal set; }
}

public struct RaycastHit
{
    public Transform transform;
}

public static class Physics
{
    // The nearest enabled, non-trigger collider on an active object whose layer is in the mask, taken
    // as a sphere of its radius; one that holds the origin is not hit.
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
        // Triggers are always skipped, while Unity's default settings let a raycast hit them too.
        hitInfo = default;
        foreach (var c in EngineLoop.Live<Collider>()) {
            var to = c.transform.position - origin;
            float along = N.Vector3.Dot(to, direction.normalized), r2 = c.radius * c.radius, off = to.sqrMagnitude - along * along;
            if (!c.enabled || c.isTrigger || (layerMask & 1 << c.gameObject.layer) == 0 || to.sqrMagnitude <= r2 || along < 0 || off > r2) continue;
            float distance = along - MathF.Sqrt(r2 - off);
            if (distance <= maxDistance) (maxDistance, hitInfo.transform) = (distance, c.transform);
        }
        return hitInfo.transform is not null;
    }
}

public class Collider : Component
{
    public bool enabled = true, isTrigger;
    public float radius = 0.5f;
    internal List<Collider> touching = new();
}

public class CapsuleCollider : Collider { }

public class SphereCollider : Collider { }

public enum ForceMode { Impulse }

public class Rigidbody : Component
{
    public bool isKinematic;
    /// <summary>
    /// Nothing moves the body by this velocity and no gravity acts on it, unlike Unity's physics.
    /// </summary>
    public Vector3 velocity;

    // With a mass of 1, an impulse adds to the velocity.
    public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
}

public class Animator : Behaviour
{
    readonly Dictionary<string, object> parameters = new();

    public void SetBool(string name, bool value) => parameters[name] = value;
    public bool GetBool(string name) => parameters.GetValueOrDefault(name) is true;
    public void SetFloat(string name, float value) => parameters[name] = value;
    public float GetFloat(string name) => parameters.GetValueOrDefault(name) as float? ?? 0;
    /// <summary>
    /// A trigger stays set until it is overwritten, whereas Unity clears it once a transition uses
    /// it.
    /// </summary>
    public void SetTrigger(string name) => parameters[name] = true;
}

public class AudioClip : Object { }

public class AudioSource : Behaviour
{
    public readonly List<AudioClip> played = new();

    public void PlayOneShot(AudioClip clip) => played.Add(clip);
}

public class SkinnedMeshRenderer : Component
{
    public bool enabled = true;
}

public struct LayerMask { }

public class RangeAttribute : Attribute
{
    public RangeAttribute(float min, float max) { }
}

public class SerializeField : Attribute { }

public class HideInInspector : Attribute { }

// Run plays the scene in frames of 0.02 s; NewScene empties it, as loading a new scene would.
public static class EngineLoop
{
    public static readonly List<GameObject> objects = new();
    internal static readonly List<Invocation> invokes = new();
    internal static readonly List<(float at, Object obj)> destroys = new();
    static int frame;

    internal record Invocation(MonoBehaviour by, string method, float repeat)
    {
        public float at;
    }

    public static void NewScene() {
        objects.Clear();
        invokes.Clear();
        destroys.Clear();
        Time.time = frame = 0;
    }

    public static void Run(float seconds) {
        for (int end = frame + (int)MathF.Round(seconds / 0.02f); frame < end;) Frame();
    }

    internal static List<T> Live<T>() => objects.Where(o => o.Active).SelectMany(o => o.components.OfType<T>()).ToList();

    // Start once, before a behaviour's first frame; the frame methods after it.
    static void Each(string methodName, bool starting = false) {
        foreach (var b in Live<MonoBehaviour>()) {
            if (!b.enabled || b.destroyed || !b.gameObject.Active || b.started == starting) continue;
            b.started = true;
            b.Call(methodName);
        }
    }

    /// <summary>
    /// Each frame is one fixed 0.02 s step with exactly one FixedUpdate, and no LateUpdate is ever
    /// called; in Unity frame times vary and the fixed step may run zero or more times per frame.
    /// </summary>
    static void Frame() {
        Time.time = ++frame * 0.02f;
        Each("Start", starting: true);
        Each("FixedUpdate");
        foreach (var agent in Live<AI.NavMeshAgent>()) {
            if (agent.enabled) agent.Walk(0.02f);
        }
        // Triggers, both colliders taken as spheres.
        var colliders = Live<Collider>();
        foreach (var trigger in colliders) {
            var now = colliders.Where(c => trigger.enabled && trigger.isTrigger && c != trigger && c.enabled
                && Vector3.Distance(c.transform.position, trigger.transform.position) < c.radius + trigger.radius).ToList();
            // Only the trigger's object gets OnTriggerEnter and no Rigidbody is needed, whereas
            // Unity sends the message to both objects and needs a Rigidbody on one of them.
            foreach (var other in now.Except(trigger.touching)) trigger.gameObject.SendMessage("OnTriggerEnter", other);
            trigger.touching = now;
        }
        Each("Update");
        // Invokes fire on a disabled behaviour or an inactive object too, as in Unity.
        invokes.RemoveAll(i => i.by.destroyed);
        foreach (var due in invokes.Where(i => i.at <= Time.time).ToList()) {
            if (due.repeat < 0) invokes.Remove(due); else due.at += due.repeat;
            due.by.Call(due.method);
        }
        foreach (var due in destroys.Where(d => d.at <= Time.time).ToList()) {
            destroys.Remove(due);
            due.obj.Kill();
        }
    }
}
