// Stands in for the Unity engine (UnityEngine): the engine's own loop, which the start (example/) and the tests run.
// Scenes are built by registered builders; each Step is one frame of a simulated 50 fps clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cinemachine;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal const float FrameTime = 0.02f;
        const double Eps = 1e-6;
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal class Invocation { public MonoBehaviour owner; public MethodInfo method; public double due; }

        internal static int lastId;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        static readonly List<CinemachineVirtualCamera> vcams = new List<CinemachineVirtualCamera>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
        static List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        static int building;
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static string activeScene = "";
        static string requestedScene;
        static readonly HashSet<KeyCode> wanted = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        static Vector2? mouseWorld;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static bool QuitRequested { get; internal set; }
        public static event Action<string> SceneLoaded;

        /// Adds a scene in build-index order: the first call is index 0.
        public static void RegisterScene(string name, Action build)
        {
            int i = SceneIndex(name);
            if (i >= 0) scenes[i] = (name, build); else scenes.Add((name, build));
        }

        /// Destroys every object and all pending work, sets the clocks back to 0 and seeds Random; keeps the scenes.
        public static void Reset(int seed)
        {
            foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.comps) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); colliders.Clear(); bodies.Clear(); cameras.Clear(); vcams.Clear();
            invokes.Clear(); coroutines.Clear(); destroys.Clear(); pendingAwake.Clear();
            Physics2D.triggerPairs.Clear(); Physics2D.contactPairs.Clear(); Physics2D.queriesStartInColliders = true;
            building = 0; activeScene = ""; requestedScene = null; QuitRequested = false;
            Time.now = Time.real = 0; Time.timeScale = 1; Time.deltaTime = FrameTime; Time.frameCount = 0;
            wanted.Clear(); pressed.Clear(); mouseWorld = null;
            Input.held.Clear(); Input.down.Clear(); Input.up.Clear();
            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            Cursor.visible = true;
            Random.InitState(seed);
        }

        /// Builds a scene now, as the engine does at the start and at a load.
        public static void LoadScene(string name)
        {
            int index = SceneIndex(name);
            if (index < 0) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            foreach (GameObject root in RootObjects().Where(g => !g.kept).ToList()) DestroyNow(root);
            activeScene = name;
            building++;
            try { scenes[index].build(); }
            catch (Exception e) { Report(e); }
            finally { building--; }
            FlushAwake();
            RunDestroys();   // what Awake destroyed (duplicate singletons) goes before any Start
            SceneLoaded?.Invoke(name);
        }

        /// A new root asset object: it and what is parented under it are in no scene.
        public static GameObject Prefab(string name) => new GameObject(name) { asset = true };

        public static IEnumerable<GameObject> RootObjects() => objects.Where(g => !g.destroyed && g.tr.parentT == null && !g.asset).ToList();

        public static void Hold(KeyCode key) => wanted.Add(key);
        public static void Release(KeyCode key) => wanted.Remove(key);
        /// Held for exactly the next frame.
        public static void Press(KeyCode key) => pressed.Add(key);
        /// Points the mouse at a world point, kept in world terms as the camera moves.
        public static void SetMouseWorld(Vector2 world) { mouseWorld = world; UpdateMouse(); }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        /// One frame: Starts, FixedUpdate and physics, Update, Invokes, coroutines, LateUpdate, camera, OnGUI, Destroys, scene load.
        public static void Step()
        {
            Time.frameCount++;
            Time.real += FrameTime;
            Time.now += FrameTime * Time.timeScale;
            Time.deltaTime = FrameTime * Time.timeScale;
            var now = new HashSet<KeyCode>(wanted);
            now.UnionWith(pressed);
            pressed.Clear();
            Input.down = new HashSet<KeyCode>(now.Except(Input.held));
            Input.up = new HashSet<KeyCode>(Input.held.Except(now));
            Input.held = now;
            UpdateMouse();

            foreach (MonoBehaviour b in behaviours.ToList())
                if (b.awoken && !b.started && Runs(b)) { b.started = true; Call(b, "Start", null); }
            // Each frame is exactly one fixed step long, so FixedUpdate and the physics step run
            // once per frame whenever timeScale is above zero, and a timeScale other than 1
            // changes only the clocks, not how often they run. In Unity, fixed steps follow scaled
            // time, so a time scale of 0.5 gives a FixedUpdate only about every other frame.
            if (Time.timeScale > 0)
            {
                Time.deltaTime = FrameTime;
                Each("FixedUpdate");
                Physics2D.Step(FrameTime);
                Time.deltaTime = FrameTime * Time.timeScale;
            }
            Each("Update");
            RunInvokes();
            RunCoroutines();
            Each("LateUpdate");
            FollowCamera();
            Event.current.mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            Each("OnGUI");
            RunDestroys();
            // A load requested during the frame is built at the end of that same Step, after its
            // destroys. Its Awake and OnEnable therefore come in this Step and its Start in the
            // next. Unity documents that such a load completes in the next frame.
            if (requestedScene != null) { string s = requestedScene; requestedScene = null; LoadScene(s); }
            Compact();
        }

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.m_Enabled && b.go.Running;

        static void Each(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToList())
                if (b.started && Runs(b)) Call(b, message, null);
        }

        /// The message method declared by the class or its nearest base class that has one, at any access.
        static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(Declared).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return messages[(type, name)] = m;
        }

        internal static void Call(MonoBehaviour b, string message, object arg)
        {
            MethodInfo m = Message(b.GetType(), message);
            if (m != null) Invoke(b, m, m.GetParameters().Length == 0 ? null : new[] { arg });
        }

        static void Invoke(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try
            {
                if (m.Invoke(b, args) is IEnumerator routine) StartCoroutine(b, routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        /// Prints an exception from a script as the engine's console does, and goes on.
        static void Report(Exception e)
        {
            Console.Out.WriteLine(e.GetType().Name + ": " + e.Message);
            string frame = e.StackTrace?.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => !l.StartsWith("at UnityEngine.") && !l.StartsWith("at System."));
            if (frame != null) Console.Out.WriteLine("  " + frame);
        }

        internal static void SendMessage(GameObject go, string message, object arg)
        {
            if (!go.Running) return;
            foreach (Component c in go.comps.ToArray())
                if (c is MonoBehaviour b && !b.destroyed) Call(b, message, arg);
        }

        internal static void ComponentAdded(Component c)
        {
            switch (c)
            {
                case MonoBehaviour b:
                    behaviours.Add(b);
                    if (building > 0) pendingAwake.Add(b);
                    else if (b.go.Running) Awake(b);
                    break;
                case Collider2D col: colliders.Add(col); break;
                case Rigidbody2D rb: bodies.Add(rb); break;
                case Camera cam: cameras.Add(cam); break;
                case CinemachineVirtualCamera v: vcams.Add(v); break;
                case UI.Graphic _: case UI.Selectable _: MakeRect(c.go); break;
            }
        }

        /// Gives the object a RectTransform in place of its Transform (UI objects have one).
        internal static void MakeRect(GameObject go)
        {
            Transform old = go.tr;
            if (old is RectTransform) return;
            var r = new RectTransform { go = go, parentT = old.parentT, lp = old.lp, lr = old.lr, ls = old.ls };
            r.children.AddRange(old.children);
            foreach (Transform c in r.children) c.parentT = r;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = r;
            go.comps[go.comps.IndexOf(old)] = r;
            go.tr = r;
            old.destroyed = true;
        }

        static void Awake(MonoBehaviour b)
        {
            b.awoken = true;
            Call(b, "Awake", null);
            if (b.m_Enabled) Call(b, "OnEnable", null);
        }

        static void FlushAwake()
        {
            if (building > 0) return;
            List<MonoBehaviour> list = pendingAwake;
            pendingAwake = new List<MonoBehaviour>();
            foreach (MonoBehaviour b in list)
                if (!b.awoken && !b.destroyed && b.go.Running) Awake(b);
        }

        /// The object and its descendants, pre-order; inactive ones only when asked.
        internal static List<GameObject> Subtree(GameObject go, bool includeInactive)
        {
            var list = new List<GameObject>();
            void Walk(GameObject g)
            {
                if (g.destroyed || !(includeInactive || g.activeInHierarchy)) return;
                list.Add(g);
                foreach (Transform c in g.tr.children.ToArray()) Walk(c.go);
            }
            Walk(go);
            return list;
        }

        internal static void Activated(GameObject go)
        {
            if (!go.Running) return;
            foreach (GameObject g in Subtree(go, false))
                foreach (Component c in g.comps.ToArray())
                    if (c is MonoBehaviour b && !b.destroyed)
                    {
                        if (b.awoken) { if (b.m_Enabled) Call(b, "OnEnable", null); }
                        else if (building > 0) pendingAwake.Add(b); else Awake(b);
                    }
        }

        /// Coroutines end when their object is deactivated.
        internal static void Deactivated(GameObject go)
        {
            foreach (Coroutine co in coroutines)
                if (!co.done && !co.owner.go.activeInHierarchy) co.done = true;
        }

        // Coroutines: run at once up to the first yield, then resumed after Update each frame.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            Advance(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            co.frame = Time.frameCount;
            while (true)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); co.done = true; return; }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; return; }
                    continue;
                }
                if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = top.Current;
                co.due = co.wait is WaitForSeconds w ? Time.now + w.seconds : co.wait is WaitForSecondsRealtime r ? Time.real + r.seconds : 0;
                return;
            }
        }

        /// <summary>
        /// Any yielded value that is not a nested enumerator, a WaitForSeconds, a
        /// WaitForSecondsRealtime or a Coroutine is ready on the next frame and resumes after
        /// Update. Unity resumes some instructions at other points: WaitForFixedUpdate after the
        /// next physics step, and WaitForEndOfFrame late in the same frame.
        /// </summary>
        static bool Ready(Coroutine co) => co.wait switch
        {
            WaitForSeconds _ => Time.now + Eps >= co.due,
            WaitForSecondsRealtime _ => Time.real + Eps >= co.due,
            Coroutine other => other.done,
            _ => true
        };

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                if (co.frame != Time.frameCount && Ready(co)) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
                if (ReferenceEquals(co.owner, owner)) co.done = true;
        }

        // Invoke: a method by name anywhere in the class hierarchy, after time scaled seconds, even on an inactive object.
        internal static void Invoke(MonoBehaviour owner, string name, float time)
        {
            MethodInfo m = null;
            for (Type t = owner.GetType(); m == null && t != null; t = t.BaseType)
                m = t.GetMethods(Declared).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            if (m == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called."); return; }
            invokes.Add(new Invocation { owner = owner, method = m, due = Time.now + time });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name) =>
            invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (name == null || i.method.Name == name));

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.Where(i => Time.now + Eps >= i.due).OrderBy(i => i.due).ToList())
                if (invokes.Remove(i) && !i.owner.destroyed) Invoke(i.owner, i.method, null);
        }

        // Destroy: at the end of the frame (or t scaled seconds later), with OnDestroy.
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!ReferenceEquals(obj, null) && !obj.destroyed) destroys.Add((obj, Time.now + t));
        }

        static void RunDestroys()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var due = destroys.Where(d => Time.now + Eps >= d.due).ToList();
                if (due.Count == 0) return;
                destroys.RemoveAll(d => Time.now + Eps >= d.due);
                foreach (var (obj, _) in due)
                {
                    if (obj.destroyed) continue;
                    if (obj is GameObject go) DestroyNow(go);
                    else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
                    else if (obj is Component c) DestroyComponent(c);
                    else obj.destroyed = true;
                }
            }
        }

        static void DestroyNow(GameObject go)
        {
            List<GameObject> all = Subtree(go, true);
            Physics2D.Forget(new HashSet<Collider2D>(all.SelectMany(g => g.comps).OfType<Collider2D>()));
            foreach (GameObject g in all)
                foreach (Component c in g.comps.ToArray())
                    if (c is MonoBehaviour b && b.awoken && !b.destroyed) Call(b, "OnDestroy", null);
            foreach (GameObject g in all) { g.destroyed = true; foreach (Component c in g.comps) c.destroyed = true; }
            go.tr.parentT?.children.Remove(go.tr);
        }

        static void DestroyComponent(Component c)
        {
            if (c is Collider2D col) Physics2D.Forget(new HashSet<Collider2D> { col });
            if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy", null);
            c.destroyed = true;
            c.go.comps.Remove(c);
        }

        static void Compact()
        {
            objects.RemoveAll(o => o.destroyed); behaviours.RemoveAll(o => o.destroyed); colliders.RemoveAll(o => o.destroyed);
            bodies.RemoveAll(o => o.destroyed); cameras.RemoveAll(o => o.destroyed); vcams.RemoveAll(o => o.destroyed);
            invokes.RemoveAll(i => i.owner.destroyed);
        }

        /// The main camera goes to the virtual camera's Follow target and takes its lens size.
        static void FollowCamera()
        {
            Camera cam = Camera.main;
            // The first registered virtual camera that is enabled on a running object drives the
            // main camera, whatever its priority. The camera lands exactly on the Follow target's
            // x and y each frame. Cinemachine instead picks the live camera by priority and can
            // add damping, dead zones and blends.
            CinemachineVirtualCamera v = vcams.FirstOrDefault(x => !x.destroyed && x.m_Enabled && x.go.Running);
            if (cam == null || v == null) return;
            if (v.Follow != null)
            {
                Vector3 f = v.Follow.position;
                cam.go.tr.position = new Vector3(f.x, f.y, cam.go.tr.position.z);
                v.go.tr.position = new Vector3(f.x, f.y, v.go.tr.position.z);
            }
            cam.orthographicSize = v.m_Lens.OrthographicSize;
        }

        static void UpdateMouse()
        {
            Camera cam = Camera.main;
            if (mouseWorld.HasValue && cam != null)
            {
                Vector3 s = cam.WorldToScreenPoint(mouseWorld.Value);
                Input.mousePosition = new Vector3(s.x, s.y, 0);
            }
        }

        // Scenes
        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);
        internal static string SceneName(int index)
        {
            if (index >= 0 && index < scenes.Count) return scenes[index].name;
            Debug.LogError("Cannot load scene: Invalid scene index " + index);
            return null;
        }
        internal static void RequestLoad(string name) { if (name != null) requestedScene = name; }

        // Instantiate: a deep copy of the hierarchy, serialized fields copied, references into the copy remapped.
        internal static T Clone<T>(T original, Transform parent, bool keepLocal, Vector3? position, Quaternion? rotation) where T : Object
        {
            if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? ((Component)(Object)original).go;
            var map = new Dictionary<Object, Object>();
            building++;
            try
            {
                GameObject root = CopyTree(src, map);
                root.m_Name = src.m_Name + "(Clone)";
                foreach (var kv in map.ToList())
                    if (kv.Key is Component sc) { CopyFields(sc, kv.Value, map); ((Component)kv.Value).CopyFrom(sc); }
                Transform t = root.tr;
                if (parent != null) t.SetParent(parent, !keepLocal);
                else if (src.tr.parentT != null && !position.HasValue) { t.position = src.tr.position; t.rotation = src.tr.rotation; }
                if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            }
            finally { building--; }
            FlushAwake();
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.m_Name);
            if (src.tr is RectTransform) MakeRect(g);
            g.tag = src.tag; g.layer = src.layer; g.activeSelfFlag = src.activeSelfFlag;
            g.tr.lp = src.tr.lp; g.tr.lr = src.tr.lr; g.tr.ls = src.tr.ls;
            map[src] = g; map[src.tr] = g.tr;
            foreach (Component c in src.comps.ToArray())
                if (!(c is Transform) && !c.destroyed) map[c] = g.AddComponent(c.GetType());
            foreach (Transform child in src.tr.children.ToArray())
            {
                if (child.destroyed) continue;
                GameObject cg = CopyTree(child.go, map);
                cg.tr.parentT = g.tr;
                g.tr.children.Add(cg.tr);
            }
            return g;
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && SerializableType(f.FieldType);

        static bool SerializableType(Type t)
        {
            // Every struct counts as serializable here and is copied as a value. Unity copies only
            // built-in structs and those marked Serializable, so it leaves other struct fields at
            // their defaults in a clone. A jagged array or a list of arrays also passes this
            // check, and Unity serializes neither.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && SerializableType(t.GetGenericArguments()[0]);
            return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                    if (Serialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                // A null field stays null in the clone, and a class value is rebuilt from its
                // runtime type. Unity gives a field of a Serializable class a new default instance
                // rather than null. Without SerializeReference, Unity also rebuilds such a value
                // as the field's declared type, so a derived instance comes back as its base.
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return v;
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l) nl.Add(CopyValue(e, map));
                    return nl;
            }
            if (v.GetType().IsValueType) return v;
            object n = Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, n, map);
            return n;
        }
    }
}
