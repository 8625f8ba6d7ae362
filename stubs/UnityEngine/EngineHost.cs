// Stand-in for the Unity engine's player loop: frames on simulated time, the lifecycle messages
// (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), coroutines, Invoke, end-of-frame
// destruction, plain 2D trigger/collision events and scene loading. The host drives it. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal class Invocation { public object target; public string method; public float at; }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<float, Action>> timed = new List<KeyValuePair<float, Action>>();
        static readonly List<Action> posted = new List<Action>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static readonly List<Coroutine> endOfFrame = new List<Coroutine>();
        static int building;

        /// <summary>The fixed step of one frame, in seconds.</summary>
        public static float frameStep = 1f / 30f;
        public static bool online = true;
        public static int frameCount;
        /// <summary>Every line written to the log (Debug.Log and the stand-ins' output).</summary>
        public static readonly List<string> logLines = new List<string>();
        public static Action<string> logSink = Console.WriteLine;
        public static Touch[] touches = new Touch[0];

        public static void log(string line)
        {
            logLines.Add(line);
            logSink?.Invoke(line);
        }

        /// <summary>Runs an action on the game's thread at the start of the next frame.</summary>
        public static void post(Action a) { lock (posted) posted.Add(a); }
        internal static void schedule(float at, Action a) { timed.Add(new KeyValuePair<float, Action>(at, a)); }

        public static void registerResource(string path, Object asset) { resources[path] = asset; }
        internal static Object registered(string path) { resources.TryGetValue(path, out Object o); return o; }

        /// <summary>Makes an object built in code a prefab asset: out of the scene, no lifecycle runs on it.</summary>
        public static GameObject prefab(GameObject go)
        {
            go.transform.detach();
            go.isPrefab = true;
            roots.Remove(go);
            return go;
        }

        /// <summary>Forgets every object and pending call (a fresh process, for tests).</summary>
        public static void reset()
        {
            foreach (GameObject r in roots.ToArray()) destroyNow(r);
            roots.Clear(); destroyQueue.Clear(); invokes.Clear(); timed.Clear(); posted.Clear(); resources.Clear();
            touching.Clear(); endOfFrame.Clear(); building = 0; logLines.Clear();
            touches = new Touch[0]; online = true; frameCount = 0;
            Time.reset();
            SceneManagement.SceneManager.reset();
            PlayerPrefs.reload();
        }

        // ---- hierarchy ----

        internal static List<GameObject> sceneObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject r in roots.ToArray()) addTree(r.transform, list);
            return list;
        }
        static void addTree(Transform t, List<GameObject> list)
        {
            if (t.gameObject.destroyed) return;
            list.Add(t.gameObject);
            foreach (Transform c in t.children.ToArray()) addTree(c, list);
        }
        public static string pathOf(GameObject go)
        {
            string p = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
            return p;
        }
        /// <summary>Finds an object of the scene by its path from a root, active or not.</summary>
        public static GameObject findPath(string path)
        {
            string[] parts = path.Split('/');
            foreach (GameObject r in roots.ToArray())
            {
                if (r.name != parts[0] || r.destroyed) continue;
                Transform t = find(r.transform, parts, 1);
                if (t != null) return t.gameObject;
            }
            return null;
        }

        /// <summary>Down the path; where siblings share a name (pooled clones), the first whose rest of the path exists.</summary>
        static Transform find(Transform t, string[] parts, int i)
        {
            if (i == parts.Length) return t;
            foreach (Transform c in t.children)
                if (c.name == parts[i] && find(c, parts, i + 1) is Transform found) return found;
            return null;
        }

        // ---- lifecycle ----

        internal static void componentAdded(Component c)
        {
            if (building > 0 || c.gameObject.isPrefab) return;
            // Awake runs here as soon as the component is added, even on an inactive GameObject,
            // unlike Unity, which holds Awake back until the object first becomes active in the
            // hierarchy; only OnEnable waits for activeInHierarchy here.
            if (c is MonoBehaviour mb) awake(mb);
        }

        static void awake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                callMethod(mb, "Awake", null);
            }
            if (mb.enabledField && !mb.destroyed && mb.gameObject.activeInHierarchy) callMethod(mb, "OnEnable", null);
        }

        internal static void activationChanged(GameObject go, bool nowActive)
        {
            if (building > 0 || go.isPrefab) return;
            var list = new List<MonoBehaviour>();
            collectChanged(go.transform, list, true);
            foreach (MonoBehaviour mb in list)
            {
                if (mb.destroyed) continue;
                if (nowActive)
                {
                    if (mb.gameObject.activeInHierarchy) awake(mb);
                }
                else
                {
                    mb.StopAllCoroutines();
                    if (mb.awoken && mb.enabledField) callMethod(mb, "OnDisable", null);
                }
            }
            foreach (Animator an in go.GetComponentsInChildren<Animator>()) if (nowActive) an.fire("enable");
        }
        static void collectChanged(Transform t, List<MonoBehaviour> list, bool root = false)
        {
            if (!root && !t.gameObject.activeSelf) return;
            foreach (Component c in t.gameObject.components) if (c is MonoBehaviour mb) list.Add(mb);
            foreach (Transform c in t.children.ToArray()) collectChanged(c, list);
        }

        /// <summary>Starts a scene build: lifecycle waits until endBuild, as while Unity loads a scene.</summary>
        public static void beginBuild()
        {
            building++;
        }
        public static void endBuild()
        {
            if (--building > 0) return;
            var all = new List<MonoBehaviour>();
            foreach (GameObject r in roots.ToArray())
                if (!r.isPrefab && r.activeInHierarchy) collectChanged(r.transform, all);
            foreach (MonoBehaviour mb in all) if (!mb.awoken && !mb.destroyed && mb.gameObject.activeInHierarchy) awake(mb);
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>A script's method by name (its own or a base script's), looked up once per type.</summary>
        internal static MethodInfo findMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
            methods[(type, name)] = found;
            return found;
        }

        internal static object callMethod(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = findMethod(mb.GetType(), name);
            if (m == null) return null;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg };
            object result;
            try { result = m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
            if (result is IEnumerator routine && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
            return result;
        }

        // ---- frames ----

        public static void runSeconds(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / frameStep));
            for (int i = 0; i < frames; i++) runFrame();
        }

        public static void runFrame()
        {
            frameCount++;
            Time.advance(frameStep);
            List<Action> now;
            lock (posted) { now = new List<Action>(posted); posted.Clear(); }
            foreach (Action a in now) guarded(a);
            foreach (var t in timed.Where(t => t.Key <= Time.time).ToList()) { timed.Remove(t); guarded(t.Value); }

            List<GameObject> objects = sceneObjects();
            var behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components) if (c is MonoBehaviour mb && mb.enabledField && mb.awoken) behaviours.Add(mb);

            // No FixedUpdate message is ever sent by this loop, unlike Unity, which calls
            // FixedUpdate on its fixed physics timestep, ahead of Update.
            foreach (MonoBehaviour mb in behaviours)
                if (!mb.started && !mb.destroyed && mb.isActiveAndEnabled) { mb.started = true; callMethod(mb, "Start", null); }
            foreach (MonoBehaviour mb in behaviours)
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) callMethod(mb, "Update", null);

            foreach (Invocation inv in invokes.Where(i => i.at <= Time.time).ToList())
            {
                var mb = (MonoBehaviour)inv.target;
                invokes.Remove(inv);
                if (!mb.destroyed) callMethod(mb, inv.method, null);
            }

            foreach (GameObject go in objects)
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb)
                        foreach (Coroutine co in mb.coroutines.ToArray()) co.tick();

            foreach (MonoBehaviour mb in behaviours)
                if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) callMethod(mb, "LateUpdate", null);

            // Physics runs once per frame here, after LateUpdate and the Update-time coroutines,
            // unlike Unity, whose physics step runs in the fixed-timestep loop before Update,
            // possibly several times or not at all in one frame.
            physics();
            foreach (Coroutine co in endOfFrame.ToArray()) { endOfFrame.Remove(co); co.resume(); }
            flushDestroyed();
        }

        static void guarded(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void waitEndOfFrame(Coroutine c) { endOfFrame.Add(c); }

        internal static void flushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in list) destroyNow(o);
            }
        }

        internal static void destroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                var all = new List<MonoBehaviour>();
                go.transform.collect(all, true);
                foreach (MonoBehaviour mb in all)
                {
                    mb.StopAllCoroutines();
                    if (mb.awoken && mb.enabledField && mb.gameObject.activeInHierarchy) callMethod(mb, "OnDisable", null);
                }
                foreach (MonoBehaviour mb in all) if (mb.awoken) callMethod(mb, "OnDestroy", null);
                go.transform.detach();
                markDestroyed(go.transform);
                invokes.RemoveAll(i => ((Component)i.target).gameObject == (object)go || ((Component)i.target).destroyed);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.awoken && mb.enabledField && mb.gameObject.activeInHierarchy) callMethod(mb, "OnDisable", null);
                    if (mb.awoken) callMethod(mb, "OnDestroy", null);
                    invokes.RemoveAll(i => i.target == (object)mb);
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }
        static void markDestroyed(Transform t)
        {
            t.gameObject.destroyed = true;
            foreach (Component c in t.gameObject.components) c.destroyed = true;
            foreach (Transform child in t.children) markDestroyed(child);
        }

        // ---- physics 2D ----

        static void physics()
        {
            var cols = new List<Collider2D>();
            foreach (GameObject go in sceneObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components) if (c is Collider2D col && col.enabled && !col.destroyed) cols.Add(col);
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    // Any two enabled colliders on different objects that overlap raise events
                    // here, unlike Unity, which sends 2D trigger and collision messages only when
                    // at least one of the two objects has a Rigidbody2D.
                    if (a.gameObject == b.gameObject || !a.overlaps(b)) continue;
                    now.Add((a, b));
                    // A pair that stays in contact gets nothing more, and a pair that stops
                    // overlapping just drops out of touching, unlike Unity, which also sends
                    // OnTriggerStay2D, OnTriggerExit2D, OnCollisionStay2D and OnCollisionExit2D.
                    if (touching.Contains((a, b)) || touching.Contains((b, a))) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        sendAll(a.gameObject, "OnTriggerEnter2D", b);
                        sendAll(b.gameObject, "OnTriggerEnter2D", a);
                    }
                    else
                    {
                        // Only the message is sent: unlike Unity, no physical response follows, so
                        // colliding bodies are not pushed apart or stopped.
                        sendAll(a.gameObject, "OnCollisionEnter2D", new Collision2D(b));
                        sendAll(b.gameObject, "OnCollisionEnter2D", new Collision2D(a));
                    }
                }
            touching.Clear();
            foreach (var p in now) touching.Add(p);
        }
        static void sendAll(GameObject go, string method, object arg)
        {
            if (go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.enabledField && mb.awoken && !mb.destroyed) callMethod(mb, method, arg);
        }

        // ---- instantiate ----

        internal static Object instantiate(Object original, Transform parent, Vector3? position, bool worldPositionStays = false)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                Serialization.copyFields(original, copy, new Dictionary<object, object>());
                // A non-GameObject clone keeps the original's name here, unlike Unity, which
                // appends "(Clone)" to the name of every object it instantiates, assets such as
                // ScriptableObjects included.
                copy.name = original.name;
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject clone = cloneTree(src, map);
            clone.name = src.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component oc && !(oc is Transform)) Serialization.copyFields(oc, (Component)pair.Value, map);
            building++;
            if (parent != null) clone.transform.SetParent(parent, false);
            building--;
            if (position.HasValue) clone.transform.position = position.Value;
            else if (worldPositionStays && parent != null) clone.transform.position = src.transform.position;
            if (building == 0 && clone.activeInHierarchy)
            {
                var all = new List<MonoBehaviour>();
                collectChanged(clone.transform, all);
                foreach (MonoBehaviour mb in all) if (!mb.awoken) awake(mb);
            }
            return original is Component ? (Object)map[original] : clone;
        }

        static GameObject cloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name);
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeSelfField = src.activeSelf;
            map[src] = go;
            var st = (RectTransform)src.transform;
            var gt = (RectTransform)go.transform;
            gt.localPosition = st.localPosition; gt.localScale = st.localScale; gt.rotation = st.rotation;
            gt.eulerAngles = st.eulerAngles; gt.sizeDelta = st.sizeDelta; gt.pivot = st.pivot;
            map[st] = gt;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                Serialization.applyDefaults(nc);
                nc.attach(go);
                go.components.Add(nc);
                if (c is Behaviour b) ((Behaviour)nc).enabledField = b.enabledField;
                map[c] = nc;
            }
            foreach (Transform child in st.children)
            {
                GameObject cc = cloneTree(child.gameObject, map);
                building++;
                cc.transform.SetParent(gt, false);
                building--;
            }
            return go;
        }
    }

    /// <summary>Unity's serialization rules, plainly: defaults of a new object and copying on Instantiate.</summary>
    internal static class Serialization
    {
        static bool isSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(NonSerializedAttribute))) return false;
            Type d = f.DeclaringType;
            if (d == typeof(Object) || d == typeof(Component) || d == typeof(Behaviour) || d == typeof(MonoBehaviour)) return false;
            bool engine = d.Assembly == typeof(Serialization).Assembly;
            return engine || f.IsPublic || f.IsDefined(typeof(SerializeField));
        }

        static IEnumerable<FieldInfo> fields(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (isSerialized(f)) yield return f;
        }

        static bool isSerializableClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray
                && (t.IsSerializable || typeof(Events.UnityEventBase).IsAssignableFrom(t)) && !typeof(Delegate).IsAssignableFrom(t)
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        /// <summary>Serialized fields are never null: events and [Serializable] classes made, arrays and lists empty, strings "".</summary>
        internal static void applyDefaults(object o, int depth = 0)
        {
            // Nesting stops after seven levels here, unlike Unity, whose serializer goes down to a
            // depth limit of ten.
            if (depth > 6) return;
            foreach (FieldInfo f in fields(o.GetType()))
            {
                if (f.GetValue(o) != null) continue;
                Type t = f.FieldType;
                object v = null;
                if (t == typeof(string)) v = "";
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                else if (isSerializableClass(t) && t != o.GetType())
                {
                    v = Activator.CreateInstance(t, true);
                    applyDefaults(v, depth + 1);
                }
                if (v != null) f.SetValue(o, v);
            }
        }

        internal static void copyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in fields(from.GetType())) f.SetValue(to, copyValue(f.GetValue(from), map));
        }

        static object copyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out object m) ? m : uo;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Events.UnityEventBase ev) return ev.copy();
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(copyValue(a.GetValue(i), map), i);
                return n;
            }
            if (v is IList list && t.IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object e in list) n.Add(copyValue(e, map));
                return n;
            }
            if (isSerializableClass(t))
            {
                object n = Activator.CreateInstance(t, true);
                copyFields(v, n, map);
                return n;
            }
            return v;
        }
    }
}
