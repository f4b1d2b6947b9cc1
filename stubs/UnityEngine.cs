// Stand-in for the UnityEngine core module, and Host: the engine's frame loop, which the example
// drives. Only the members the scripts call; values only, nothing is drawn or played.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using N = System.Numerics;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => default;
    public static Vector2 one => new(1, 1);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => default;
    public static Vector3 up => new(0, 1, 0);
    public static Vector3 right => new(1, 0, 0);
    public static Vector3 forward => new(0, 0, 1);
    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => MathF.Sqrt(sqrMagnitude);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
    public static implicit operator N.Vector3(Vector3 v) => new(v.x, v.y, v.z);
    public static implicit operator Vector3(N.Vector3 v) => new(v.X, v.Y, v.Z);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

/// <summary>Rotations as the engine composes them (Euler: Z, then X, then Y), in degrees.</summary>
public struct Quaternion
{
    N.Quaternion q;
    public static Quaternion identity => new() { q = N.Quaternion.Identity };
    public static Quaternion Euler(float x, float y, float z) =>
        new() { q = N.Quaternion.CreateFromYawPitchRoll(y * Deg, x * Deg, z * Deg) };
    public static Quaternion LookRotation(Vector3 f) =>
        Euler(-MathF.Asin(f.normalized.y) / Deg, MathF.Atan2(f.x, f.z) / Deg, 0);
    public static Quaternion Inverse(Quaternion a) => new() { q = N.Quaternion.Inverse(a.q) };
    public static Quaternion operator *(Quaternion a, Quaternion b) => new() { q = a.q * b.q };
    public static Vector3 operator *(Quaternion a, Vector3 v) => N.Vector3.Transform(v, a.q);
    public Vector3 eulerAngles
    {
        get
        {
            Vector3 f = this * Vector3.forward, r = this * Vector3.right, u = this * Vector3.up;
            static float D(float a) => (a / Deg % 360 + 360) % 360;
            return new(D(-MathF.Asin(Math.Clamp(f.y, -1, 1))), D(MathF.Atan2(f.x, f.z)), D(MathF.Atan2(r.y, u.y)));
        }
    }
    const float Deg = MathF.PI / 180;
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white => new(1, 1, 1);
    public static Color black => new(0, 0, 0);
    public static Color red => new(1, 0, 0);
    public static Color magenta => new(1, 0, 1);
    public static Color operator *(Color c, float d) => new(c.r * d, c.g * d, c.b * d, c.a * d);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
}

public struct Rect
{
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}

public struct Bounds
{
    public Vector3 center, extents;
    public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size / 2; }
    public Vector3 size => extents * 2;
    public Vector3 min => center - extents;
    public Vector3 max => center + extents;
    public void Encapsulate(Vector3 p)
    {
        Vector3 lo = N.Vector3.Min(min, p), hi = N.Vector3.Max(max, p);
        center = (lo + hi) / 2;
        extents = (hi - lo) / 2;
    }
    public override string ToString() => $"Center: {center}, Extents: {extents}";
}

public static class Mathf
{
    static readonly int[] P = Perm();
    static int[] Perm()
    {
        var r = new Random(1);
        var p = Enumerable.Range(0, 256).OrderBy(_ => r.Next()).ToArray();
        return p.Concat(p).ToArray();
    }
    static float Fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);
    static float Lerp(float a, float b, float t) => a + (b - a) * t;
    static float Grad(int h, float x, float y) => ((h & 1) == 0 ? x : -x) + ((h & 2) == 0 ? y : -y);

    /// <summary>Gradient noise on the integer lattice, in [0, 1].</summary>
    public static float PerlinNoise(float x, float y)
    {
        float fx = MathF.Floor(x), fy = MathF.Floor(y), xf = x - fx, yf = y - fy, u = Fade(xf);
        int xi = (int)fx & 255, yi = (int)fy & 255, a = P[xi] + yi, b = P[xi + 1] + yi;
        var n = Lerp(Lerp(Grad(P[a], xf, yf), Grad(P[b], xf - 1, yf), u),
            Lerp(Grad(P[a + 1], xf, yf - 1), Grad(P[b + 1], xf - 1, yf - 1), u), Fade(yf));
        // Clamped to [0, 1] here, while Unity's noise may fall slightly outside that range; values
        // also come from a fixed-seed permutation rather than Unity's.
        return Math.Clamp((n + 1) / 2, 0, 1);
    }
    public static float Sin(float f) => MathF.Sin(f);
    public static float LinearToGammaSpace(float v) =>
        v <= 0.0031308f ? 12.92f * v : 1.055f * MathF.Pow(v, 1 / 2.4f) - 0.055f;
}

public static class Time
{
    /// <summary>
    /// Fixed at one thirtieth of a second here, while in Unity it is the measured length of the
    /// last frame.
    /// </summary>
    public static float deltaTime => 1 / 30f;
    public static float time { get; internal set; }
    public static int frameCount { get; internal set; }
}

public static class Debug
{
    public static void Log(object m) => Console.WriteLine(m);
    /// <summary>
    /// Warnings and errors print exactly like plain logs here, while Unity's console marks their
    /// severity.
    /// </summary>
    public static void LogWarning(object m) => Console.WriteLine(m);
    public static void LogError(object m) => Console.WriteLine(m);
    public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
    public static void LogFormat(string f, params object[] a) => Console.WriteLine(f, a);
}

public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
public class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; }

public class Object
{
    internal bool destroyed;
    public virtual string name { get; set; }
    internal Object Clone() => (Object)MemberwiseClone();
    static bool Alive(Object o) => o is not null && !o.destroyed;
    /// <summary>
    /// Any two destroyed or null objects compare equal here, while Unity treats two distinct
    /// destroyed objects as unequal and matches a dead object only against null.
    /// </summary>
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || !Alive(a) && !Alive(b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => Alive(o);
    public override string ToString() => $"{name} ({GetType().FullName})";
    public static T Instantiate<T>(T original) where T : Object => (T)Host.Instantiate(original);
    public static void Destroy(Object o) => Host.doomed.Add(o);
    public static void DontDestroyOnLoad(Object o) => ((o as Component)?.gameObject ?? (GameObject)o).transform.root.gameObject.sceneHandle = -1;
}

public sealed class GameObject : Object
{
    internal List<Component> components = new();
    internal int sceneHandle;
    bool active = true;
    public string tag = "Untagged";
    public int layer;

    public GameObject(string name = "New Game Object", params Type[] types)
    {
        this.name = name;
        sceneHandle = SceneManager.building != 0 ? SceneManager.building : SceneManager.active.handle;
        Host.all.Add(this);
        Attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
        foreach (var t in types.Where(t => t != typeof(RectTransform))) AddComponent(t);
    }

    void Attach(Component c) { c.gameObject = this; components.Add(c); }
    public Transform transform => (Transform)components[0];
    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public void SetActive(bool value)
    {
        if (active == value) return;
        active = value;
        Host.Refresh(this);
    }
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type t)
    {
        var c = (Component)Activator.CreateInstance(t, true);
        Attach(c);
        Host.Refresh(this);
        return c;
    }
    public Component GetComponent(Type t) => components.FirstOrDefault(t.IsInstanceOfType);
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
    public T[] GetComponentsInChildren<T>() =>
        Host.Tree(this, g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
    public T[] GetComponentsInParent<T>()
    {
        var found = new List<T>();
        for (var t = transform; t != null; t = t.parent) found.AddRange(t.gameObject.components.OfType<T>());
        return found.ToArray();
    }
    /// <summary>
    /// A tag that no live object carries gives null here, while Unity throws for a tag that is not
    /// defined in its tag list.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag) => Host.Live().FirstOrDefault(g => g.tag == tag);
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    public T[] GetComponentsInParent<T>() => gameObject.GetComponentsInParent<T>();
}

public class Transform : Component, IEnumerable
{
    internal Transform p;
    internal List<Transform> children = new();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    public Transform parent { get => p; set => SetParent(value); }
    public Transform root => p == null ? this : p.root;
    public Vector3 position
    {
        get => p == null ? localPosition : p.position + p.rotation * localPosition;
        set => localPosition = p == null ? value : Quaternion.Inverse(p.rotation) * (value - p.position);
    }
    public Quaternion rotation
    {
        get => p == null ? localRotation : p.rotation * localRotation;
        set => localRotation = p == null ? value : Quaternion.Inverse(p.rotation) * value;
    }
    public Vector3 eulerAngles => rotation.eulerAngles;
    public Vector3 forward => rotation * Vector3.forward;
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public int GetSiblingIndex() => p == null ? 0 : p.children.IndexOf(this);
    /// <summary>
    /// Only a direct child's exact name is matched here; Unity's Find also follows slash-separated
    /// paths such as "a/b".
    /// </summary>
    public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

    public void SetParent(Transform parent, bool worldPositionStays = true)
    {
        Vector3 pos = position;
        Quaternion rot = rotation;
        var scene = root.gameObject.sceneHandle;
        p?.children.Remove(this);
        p = parent;
        p?.children.Add(this);
        gameObject.sceneHandle = scene;
        if (worldPositionStays)
        {
            position = pos;
            rotation = rot;
        }
        Host.Refresh(gameObject);
    }
    public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);
    public void Rotate(Vector3 eulers) => localRotation *= Quaternion.Euler(eulers.x, eulers.y, eulers.z);
    public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
    public Vector3 InverseTransformVector(Vector3 v) => Quaternion.Inverse(rotation) * v;
}

/// <summary>Anchors stand together, so the size is sizeDelta; rect is placed around the pivot.</summary>
public class RectTransform : Transform
{
    public enum Axis { Horizontal, Vertical }
    public Vector2 sizeDelta = new(100, 100), pivot = new(0.5f, 0.5f);
    public Rect rect => new(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    public void SetSizeWithCurrentAnchors(Axis axis, float size)
    {
        if (axis == Axis.Horizontal) sizeDelta.x = size;
        else sizeDelta.y = size;
    }
    public void GetWorldCorners(Vector3[] corners)
    {
        var r = rect;
        Vector3 At(float x, float y) => position + rotation * new Vector3(x, y, 0);
        corners[0] = At(r.x, r.y);
        corners[1] = At(r.x, r.y + r.height);
        corners[2] = At(r.x + r.width, r.y + r.height);
        corners[3] = At(r.x + r.width, r.y);
    }
}

public class Behaviour : Component
{
    bool on = true;
    public bool enabled
    {
        get => on;
        set
        {
            if (on == value) return;
            on = value;
            Host.Refresh(gameObject);
        }
    }
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started, live;
    public static void print(object message) => Debug.Log(message);
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var c = new Coroutine { routine = routine, owner = this };
        Host.coroutines.Add(c);
        c.Advance();
        return c;
    }
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject, new() => new();
}

public class WaitForSeconds
{
    internal float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

/// <summary>A running coroutine: <c>yield return</c> 0 or null waits a frame, WaitForSeconds waits game time.</summary>
public class Coroutine
{
    internal IEnumerator routine;
    internal MonoBehaviour owner;
    float until;
    int frame;

    internal void Advance()
    {
        bool more;
        try { more = routine.MoveNext(); }
        catch (Exception e) { Debug.LogException(e); more = false; }
        if (!more)
        {
            Host.coroutines.Remove(this);
            return;
        }
        until = routine.Current is WaitForSeconds w ? Time.time + w.seconds - 1e-4f : 0;
        frame = Time.frameCount;
    }

    internal void Tick()
    {
        if (!owner || !owner.gameObject.activeInHierarchy) Host.coroutines.Remove(this);
        else if (frame != Time.frameCount && Time.time >= until) Advance();
    }
}

public class AsyncOperation
{
    internal int scene;
    public float progress;
    public bool allowSceneActivation = true, isDone;
}

public enum KeyCode { None, Return = 13, Escape = 27, Space = 32, Plus = 43, L = 108, KeypadPlus = 270 }

public static class Input
{
    internal static HashSet<KeyCode> pending = new(), down = new();
    /// <summary>Host: the key goes down in the next frame.</summary>
    public static void Press(KeyCode key) => pending.Add(key);
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    public static bool anyKeyDown => down.Count > 0;
}

public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

public struct Ray
{
    public Vector3 origin, direction;
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
}

public struct RaycastHit
{
    public Collider collider;
    public Vector3 point;
    public float distance;
    public Transform transform => collider.transform;
}

public class Collider : Component { public bool isTrigger; }
public class SphereCollider : Collider { public float radius = 0.5f; }
public class Rigidbody : Component { }

public static class Physics
{
    /// <summary>Nearest sphere on the mask's layers; a ray that starts inside a sphere does not hit it.</summary>
    public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask,
        QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal)
    {
        hit = default;
        foreach (var s in Host.Live<SphereCollider>())
        {
            if ((layerMask & 1 << s.gameObject.layer) == 0 || s.isTrigger && query == QueryTriggerInteraction.Ignore) continue;
            var o = ray.origin - s.transform.position;
            float b = Vector3.Dot(o, ray.direction), c = o.sqrMagnitude - s.radius * s.radius, disc = b * b - c;
            if (c <= 0 || disc < 0) continue;
            var t = -b - MathF.Sqrt(disc);
            if (t < 0 || t > maxDistance || hit.collider != null && t >= hit.distance) continue;
            hit = new RaycastHit { collider = s, point = ray.origin + ray.direction * t, distance = t };
        }
        return hit.collider != null;
    }
}

public struct LayerMask
{
    /// <summary>The engine's built-in layers; the host adds the project's user layers.</summary>
    public static readonly Dictionary<string, int> Layers = new()
        { ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5 };
    public static int NameToLayer(string layerName) => Layers.TryGetValue(layerName, out var l) ? l : -1;
}

public class Camera : Behaviour
{
    /// <summary>
    /// aspect is fixed at 16:9 here, while Unity derives it from the screen or target texture size.
    /// </summary>
    public float fieldOfView = 60, aspect = 16 / 9f;
    public Ray ViewportPointToRay(Vector3 p)
    {
        var h = MathF.Tan(fieldOfView * MathF.PI / 360);
        return new Ray(transform.position, transform.rotation * new Vector3((p.x - 0.5f) * 2 * h * aspect, (p.y - 0.5f) * 2 * h, 1));
    }
}

/// <summary>Parameters by hash; root motion is what the host's controller gives, as a local velocity.</summary>
public class Animator : Behaviour
{
    readonly Dictionary<int, float> values = new();
    /// <summary>Host: the controller's root motion for the current parameters.</summary>
    public Func<Animator, Vector3> controller;
    /// <summary>
    /// string.GetHashCode is randomized per process in modern .NET, so unlike Unity's fixed hashes
    /// these ids hold only within one run.
    /// </summary>
    public static int StringToHash(string name) => name.GetHashCode();
    public void SetBool(int id, bool value) => values[id] = value ? 1 : 0;
    public bool GetBool(int id) => values.GetValueOrDefault(id) != 0;
    public void SetFloat(int id, float value) => values[id] = value;
    public float GetFloat(int id) => values.GetValueOrDefault(id);
    public Vector3 rootPosition =>
        transform.position + transform.rotation * (controller?.Invoke(this) ?? Vector3.zero) * Time.deltaTime;
}

public class Texture : Object { }

public class Texture2D : Texture
{
    Color[] pixels;
    public int width { get; }
    public int height { get; }
    public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
    public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
    public Color[] GetPixels() => (Color[])pixels.Clone();
    /// <summary>
    /// Does nothing here, because pixels are read straight from the array; Unity uploads them to
    /// the GPU.
    /// </summary>
    public void Apply() { }
}

public class Sprite : Object
{
    public Texture2D texture;
    public Rect rect;
    /// <summary>
    /// The pivot argument is ignored here, while Unity keeps it as the sprite's pivot.
    /// </summary>
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new() { texture = texture, rect = rect };
}

public class Material : Object
{
    readonly Dictionary<string, object> values = new();
    public Material() { }
    public Material(Material source) { values = new(source.values); name = source.name; }
    public void SetTexture(string n, Texture t) => values[n] = t;
    public Texture GetTexture(string n) => values.GetValueOrDefault(n) as Texture;
    public void SetTextureOffset(string n, Vector2 offset) => values[n + "_ST"] = offset;
    public void SetFloat(string n, float f) => values[n] = f;
    public void SetColor(string n, Color c) => values[n] = c;
    public Color GetColor(string n) => values.GetValueOrDefault(n) is Color c ? c : default;
}

public class Renderer : Component
{
    Material instance;
    public Material sharedMaterial;
    /// <summary>This renderer's own copy of its material, made on first use.</summary>
    public Material material => instance ??= sharedMaterial = new Material(sharedMaterial);
}

public class LineRenderer : Renderer
{
    Vector3[] positions = new Vector3[0];
    public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
    public void SetPosition(int index, Vector3 position) => positions[index] = position;
    public Vector3 GetPosition(int index) => positions[index];
}

public class Canvas : Behaviour
{
    public string sortingLayerName = "Default";
    public int sortingOrder;
}

public class AudioSource : Behaviour
{
    public float maxDistance = 500, time;
    public bool isPlaying;
    /// <summary>
    /// isPlaying stays true until Pause or Stop, and time never advances here; Unity clears
    /// isPlaying when the clip ends.
    /// </summary>
    public void Play() => isPlaying = true;
    public void Pause() => isPlaying = false;
    public void Stop() { isPlaying = false; time = 0; }
}

public class TextAsset : Object
{
    public string text { get; }
    public TextAsset(string text) { this.text = text; }
}

public static class Resources
{
    /// <summary>Host: the folder that holds Resources/.</summary>
    public static string folder = ".";
    /// <summary>
    /// Only TextAsset from a .txt file loads; any other type gives null, while Unity's Resources
    /// loads any asset type and other text extensions.
    /// </summary>
    public static T Load<T>(string path) where T : Object
    {
        var file = Path.Combine(folder, "Resources", path + ".txt");
        return typeof(T) == typeof(TextAsset) && File.Exists(file) ? new TextAsset(File.ReadAllText(file)) as T : null;
    }
}

/// <summary>Kept in a file, written on each change, so a later run reads what an earlier one saved.</summary>
public static class PlayerPrefs
{
    static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "walk-tour", "prefs.txt");
    static Dictionary<string, string> values;
    public static string path { get => file; set { file = value; values = null; } }
    static Dictionary<string, string> Values => values ??= File.Exists(file)
        ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(a => a[0], a => a[1]) : new();
    public static bool HasKey(string key) => Values.ContainsKey(key);
    /// <summary>
    /// A missing key throws KeyNotFoundException here, while Unity's GetInt and GetFloat return 0,
    /// so callers here need HasKey first.
    /// </summary>
    public static int GetInt(string key) => int.Parse(Values[key], CultureInfo.InvariantCulture);
    public static float GetFloat(string key) => float.Parse(Values[key], CultureInfo.InvariantCulture);
    public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
    public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
    /// <summary>
    /// Each set rewrites the whole file at once, while Unity writes preferences on Save or when the
    /// application quits.
    /// </summary>
    static void Set(string key, string value)
    {
        Values[key] = value;
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllLines(file, Values.Select(v => v.Key + "=" + v.Value));
    }
}

public static class Application
{
    /// <summary>Host: true while playing, false where a caller stands in for the editor.</summary>
    public static bool isPlaying = true;
    /// <summary>
    /// Only sets the flag that the command loop reads; Unity closes a built player.
    /// </summary>
    public static void Quit() => Host.quit = true;
}

public static class DynamicGI
{
    /// <summary>The emission last handed over for each renderer.</summary>
    public static readonly Dictionary<Renderer, Color> emissive = new();
    public static void SetEmissive(Renderer renderer, Color color) => emissive[renderer] = color;
}

/// <summary>Nothing is drawn: the last values drawn are kept.</summary>
public static class Gizmos
{
    public static Color color;
    public static Vector3[] lineStrip;
    public static Bounds wireCube;
    public static void DrawWireCube(Vector3 center, Vector3 size) => wireCube = new Bounds(center, size);
    public static void DrawLineStrip(ReadOnlySpan<Vector3> points, bool looped) => lineStrip = points.ToArray();
}

/// <summary>
/// The host's side of the engine: the objects, the messages sent to scripts, and one frame at a time.
/// </summary>
public static class Host
{
    public static readonly List<GameObject> all = new();
    internal static readonly List<Coroutine> coroutines = new();
    internal static readonly List<Object> doomed = new();
    static HashSet<(SphereCollider, SphereCollider)> touching = new();
    static readonly Dictionary<(Type, string, int), MethodInfo> methods = new();
    public static bool quit;

    /// <summary>Starts afresh: no objects, no pending work.</summary>
    public static void Reset()
    {
        all.Clear();
        coroutines.Clear();
        doomed.Clear();
        touching.Clear();
        LeanTween.tweens.Clear();
        Input.pending.Clear();
        quit = false;
        SceneManager.active = default;
        Gamepad.current = null;
    }

    /// <summary>Keeps the hierarchy out of the scene: not woken, updated or found.</summary>
    public static void Prefab(GameObject g) => g.sceneHandle = 0;

    public static bool IsLive(GameObject g)
    {
        var h = g.transform.root.gameObject.sceneHandle;
        return h == -1 || h != 0 && h == SceneManager.active.handle;
    }

    internal static List<GameObject> Live() => all.Where(g => g.activeInHierarchy && IsLive(g)).ToList();

    internal static List<T> Live<T>() =>
        Live().SelectMany(g => g.components.OfType<T>()).Where(c => c is not Behaviour b || b.enabled).ToList();

    internal static IEnumerable<GameObject> Tree(GameObject g, Func<GameObject, bool> where = null)
    {
        if (where != null && !where(g)) yield break;
        yield return g;
        foreach (var c in g.transform.children.ToList())
            foreach (var d in Tree(c.gameObject, where)) yield return d;
    }

    /// <summary>Awake, OnEnable and OnDisable for the scripts under g, as their state now asks.</summary>
    internal static void Refresh(GameObject g)
    {
        foreach (var o in Tree(g).ToList())
        foreach (var b in o.components.OfType<MonoBehaviour>().ToList())
        {
            var active = !o.destroyed && o.activeInHierarchy && IsLive(o);
            if (active && !b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            var on = active && b.enabled && !b.destroyed;
            if (on == b.live) continue;
            b.live = on;
            Send(b, on ? "OnEnable" : "OnDisable");
        }
    }

    /// <summary>Calls the script's own method of that name, with the arguments it takes; false if it has none.</summary>
    internal static bool Send(MonoBehaviour b, string name, params object[] args)
    {
        var key = (b.GetType(), name, args.Length);
        if (!methods.TryGetValue(key, out var m))
            methods[key] = m = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(x => x.Name == name && x.GetParameters().Length <= args.Length)
                .OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
        if (m == null) return false;
        try
        {
            if (m.Invoke(b, args.Take(m.GetParameters().Length).ToArray()) is IEnumerator routine) b.StartCoroutine(routine);
        }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        return true;
    }

    internal static Object Instantiate(Object original)
    {
        var map = new Dictionary<Object, Object>();
        var copy = Copy(original as GameObject ?? ((Component)original).gameObject, null, map);
        copy.name += "(Clone)";
        copy.sceneHandle = SceneManager.active.handle;
        foreach (var c in map.Values.OfType<Component>()) Remap(c, map);
        Refresh(copy);
        return map[original];
    }

    static GameObject Copy(GameObject g, Transform parent, Dictionary<Object, Object> map)
    {
        var n = (GameObject)g.Clone();
        map[g] = n;
        n.components = new();
        all.Add(n);
        foreach (var c in g.components)
        {
            var k = (Component)c.Clone();
            k.gameObject = n;
            n.components.Add(k);
            map[c] = k;
            if (k is MonoBehaviour b) b.awoken = b.started = b.live = false;
        }
        n.transform.p = parent;
        n.transform.children = new();
        parent?.children.Add(n.transform);
        foreach (var c in g.transform.children) Copy(c.gameObject, n.transform, map);
        return n;
    }

    /// <summary>References to objects inside the copied hierarchy are pointed at their copies.</summary>
    static void Remap(Component c, Dictionary<Object, Object> map)
    {
        for (var t = c.GetType(); t != typeof(Object); t = t.BaseType)
        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
            var v = f.GetValue(c);
            if (v is Object o && map.TryGetValue(o, out var copy)) f.SetValue(c, copy);
            else if (v is Object[] a && a.Any(x => x is not null && map.ContainsKey(x)))
                f.SetValue(c, Array.ConvertAll(a, x => x is not null && map.TryGetValue(x, out var y) ? y : x));
        }
    }

    /// <summary>
    /// Destroying sends OnDisable through Refresh but never OnDestroy, which Unity calls on
    /// destroyed scripts that had been active.
    /// </summary>
    internal static void Kill(Object o)
    {
        if (o.destroyed) return;
        if (o is Component c)
        {
            c.destroyed = true;
            Refresh(c.gameObject);
            c.gameObject.components.Remove(c);
            return;
        }
        var g = (GameObject)o;
        var tree = Tree(g).ToList();
        tree.ForEach(x => x.destroyed = true);
        Refresh(g);
        foreach (var x in tree)
        {
            x.components.ForEach(k => k.destroyed = true);
            all.Remove(x);
        }
        g.transform.p?.children.Remove(g.transform);
    }

    /// <summary>One frame: input, triggers, Start, Update, coroutines, tweens, agents, animators, destroys.</summary>
    public static void Step()
    {
        Time.frameCount++;
        Time.time += Time.deltaTime;
        SceneManager.Progress();
        (Input.down, Input.pending) = (Input.pending, Input.down);
        foreach (var a in InputSystem.InputSystem.actions?.all ?? Enumerable.Empty<InputAction>()) a.Tick();
        Triggers();
        foreach (var b in Live<MonoBehaviour>())
            if (b.live && !b.started)
            {
                b.started = true;
                Send(b, "Start");
            }
        // Only Start and Update are sent each frame; Unity's FixedUpdate and LateUpdate messages
        // are never sent here.
        foreach (var b in Live<MonoBehaviour>()) if (b.live && b.started) Send(b, "Update");
        foreach (var c in coroutines.ToList()) c.Tick();
        LeanTween.Tick();
        foreach (var a in Live<NavMeshAgent>()) a.Tick();
        foreach (var a in Live<Animator>())
        {
            // A script with OnAnimatorMove applies the root motion itself.
            var handled = false;
            foreach (var b in a.GetComponents<MonoBehaviour>()) if (b.live) handled |= Send(b, "OnAnimatorMove");
            if (!handled) a.transform.position = a.rootPosition;
        }
        foreach (var o in doomed.ToList()) Kill(o);
        doomed.Clear();
        Input.down.Clear();
    }

    /// <summary>Enter and exit between overlapping spheres, one a trigger, one with a Rigidbody.</summary>
    static void Triggers()
    {
        // Only sphere colliders are tested, and no OnTriggerStay is sent, unlike Unity.
        var live = Live<SphereCollider>();
        var now = new HashSet<(SphereCollider, SphereCollider)>();
        for (var i = 0; i < live.Count; i++)
        for (var j = i + 1; j < live.Count; j++)
        {
            SphereCollider a = live[i], b = live[j];
            if ((a.isTrigger || b.isTrigger) && (a.GetComponent<Rigidbody>() || b.GetComponent<Rigidbody>()) &&
                Vector3.Distance(a.transform.position, b.transform.position) < a.radius + b.radius)
                now.Add((a, b));
        }
        void Tell(Collider c, string message, Collider other)
        {
            foreach (var s in c.GetComponents<MonoBehaviour>()) if (s.live) Send(s, message, other);
        }
        foreach (var (a, b) in now.Except(touching))
        {
            Tell(a, "OnTriggerEnter", b);
            Tell(b, "OnTriggerEnter", a);
        }
        foreach (var (a, b) in touching.Except(now).Where(p => live.Contains(p.Item1) && live.Contains(p.Item2)))
        {
            Tell(a, "OnTriggerExit", b);
            Tell(b, "OnTriggerExit", a);
        }
        touching = now;
    }
}
