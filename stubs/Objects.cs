// Stands in for the Unity engine (UnityEngine): objects, game objects, components, transforms and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// Base of everything the engine owns. A destroyed Object equals null and is false as a bool.
    public class Object
    {
        internal bool destroyed;
        internal string m_Name = "";
        public string name
        {
            get => this is Component c ? c.go.m_Name : m_Name;
            set { if (this is Component c) c.go.m_Name = value; else m_Name = value; }
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && destroyed);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// Gives only the name in this stub, whereas Unity's ToString also appends the object's
        /// type in parentheses.
        /// </summary>
        public override string ToString() => name;

        /// Destroys the object at the end of the frame, or t scaled seconds later.
        public static void Destroy(Object obj, float t = 0) => EngineHost.ScheduleDestroy(obj, t);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.go;
            if (go == null) return;
            if (go.tr.parentT != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else go.kept = true;
        }

        public static T Instantiate<T>(T original) where T : Object => EngineHost.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => EngineHost.Clone(original, parent, true, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => EngineHost.Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => EngineHost.Clone(original, parent, false, position, rotation);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool activeSelfFlag = true, asset, kept;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            tr = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            tr.go = this;
            comps.Add(tr);
            EngineHost.objects.Add(this);
            foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => Live(this).tr;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, and null becomes "Untagged", whereas Unity rejects
        /// a tag that is not defined in the project.
        /// </summary>
        public string tag { get => tagName; set => tagName = value ?? "Untagged"; }
        public int layer { get; set; }
        public bool CompareTag(string t) => tagName == t;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && (tr.parentT == null || tr.parentT.go.activeInHierarchy);
        internal GameObject Root { get { Transform t = tr; while (t.parentT != null) t = t.parentT; return t.go; } }
        /// In a loaded scene: alive and not part of a prefab asset.
        internal bool InScene => !destroyed && !Root.asset;
        internal bool Running => InScene && activeInHierarchy;

        internal static T Live<T>(T o) where T : Object
        {
            if (o.destroyed) throw new MissingReferenceException("The object of type '" + o.GetType().Name + "' has been destroyed but you are still trying to access it.");
            return o;
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag) return;
            activeSelfFlag = value;
            if (value) EngineHost.Activated(this); else EngineHost.Deactivated(this);
        }

        public Component AddComponent(Type type)
        {
            Live(this);
            if (type == typeof(RectTransform)) { EngineHost.MakeRect(this); return tr; }
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            EngineHost.ComponentAdded(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => Live(this).comps.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => Live(this).comps.Where(c => !c.destroyed).OfType<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            EngineHost.Subtree(Live(this), includeInactive).SelectMany(g => g.comps).Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        /// Active objects of the loaded scenes: by name, or by a '/' path from a root.
        public static GameObject Find(string name)
        {
            if (!name.Contains('/'))
                return EngineHost.objects.FirstOrDefault(g => g.m_Name == name && g.Running);
            string[] parts = name.TrimStart('/').Split('/', 2);
            foreach (GameObject root in EngineHost.RootObjects().Where(g => g.m_Name == parts[0]))
            {
                Transform t = parts.Length > 1 ? root.tr.Find(parts[1]) : root.tr;
                if (t != null && t.go.activeInHierarchy) return t.go;
            }
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag) => EngineHost.objects.FirstOrDefault(g => g.tagName == tag && g.Running);
        public static GameObject[] FindGameObjectsWithTag(string tag) => EngineHost.objects.Where(g => g.tagName == tag && g.Running).ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => GameObject.Live(this).go;
        public Transform transform => GameObject.Live(this).go.tr;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => gameObject.GetComponentInChildren(type, includeInactive);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => gameObject.GetComponentsInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        /// State that Instantiate copies besides the serialized fields (the stand-in's own components).
        internal virtual void CopyFrom(Component source) { }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        internal Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
        public Vector3 position
        {
            get => parentT == null ? lp : parentT.TransformPoint(lp);
            set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? lr : parentT.rotation * lr;
            set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        internal Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == this) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = go.activeInHierarchy;
            parentT?.children.Remove(this);
            parentT = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                lp = Vector3.zero; lr = Quaternion.identity;
                position = pos; rotation = rot;
                ls = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
            if (go.activeInHierarchy && !wasActive) EngineHost.Activated(go);
            else if (!go.activeInHierarchy && wasActive) EngineHost.Deactivated(go);
        }

        /// A child by name, or a '/' path of names; inactive children too.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => !c.destroyed && c.go.m_Name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        /// <summary>
        /// Setting enabled only stores the flag in this stub, whereas Unity also calls OnEnable or
        /// OnDisable on a script whose object is active.
        /// </summary>
        public bool enabled { get => m_Enabled; set { m_Enabled = value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void StopAllCoroutines() => EngineHost.StopCoroutines(this);
        public void Invoke(string methodName, float time) => EngineHost.Invoke(this, methodName, time);
        public void CancelInvoke() => EngineHost.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => EngineHost.CancelInvoke(this, methodName);
    }

    public class ScriptableObject : Object { }

    // Assets: blank named placeholders.
    public class Sprite : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Font : Object { }
    public class AudioClip : Object { }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForSecondsRealtime : YieldInstruction { internal float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double due;
        internal int frame;
        internal bool done;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    /// <summary>
    /// These attribute constructors drop their arguments, whereas Unity's Header, Tooltip and Range
    /// attributes keep them in public fields (header, tooltip, min and max).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public class MissingReferenceException : Exception { public MissingReferenceException(string message) : base(message) { } }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message?.ToString() ?? "Null");
        /// <summary>
        /// Warnings and errors are written exactly like Log messages, with no severity, whereas
        /// Unity logs them as warnings and errors.
        /// </summary>
        public static void LogWarning(object message) => Log(message);
        public static void LogError(object message) => Log(message);
    }

    public static class Application
    {
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public static class Time
    {
        internal static double now, real;
        public static float time => (float)now;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime => EngineHost.FrameTime;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
    }

    public static class LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1920 by 1080 in this stub, whereas Unity reports the real
        /// size of the window or display.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }
}
