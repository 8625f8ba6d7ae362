// Stand-in for the Unity engine (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour):
// the object hierarchy and its lifecycle, as the game's scripts expect it. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        readonly int id = nextId++;
        internal bool destroyed;
        internal bool destroyPending;
        string _name = "";

        public string name
        {
            get { return this is Component c && c.gameObject != null ? c.gameObject.name : _name; }
            set { if (this is Component c && c.gameObject != null) c.gameObject.name = value; else _name = value; }
        }

        public int GetInstanceID() { return id; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool isNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = isNull(a), bn = isNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !isNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && isNull(this); }
        public override int GetHashCode() { return id; }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (isNull(obj)) return;
            if (t > 0f) { EngineHost.schedule(Time.time + t, () => Destroy(obj)); return; }
            if (obj.destroyPending) return;
            obj.destroyPending = true;
            EngineHost.destroyQueue.Add(obj);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // The root of a child's hierarchy is kept here with no warning, whereas Unity keeps
            // only root objects and warns when given anything else.
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)EngineHost.instantiate(original, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)EngineHost.instantiate(original, parent, null, worldPositionStays);
        }
        /// <summary>
        /// rotation is never passed to EngineHost.instantiate, here or in the other overloads below
        /// that take one, whereas Unity gives the copy the rotation passed.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)EngineHost.instantiate(original, null, position); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)EngineHost.instantiate(original, parent, position); }
        public static Object Instantiate(Object original) { return EngineHost.instantiate(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return EngineHost.instantiate(original, null, position); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in EngineHost.sceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type == typeof(GameObject)) return go;
                foreach (Component c in go.components) if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (GameObject go in EngineHost.sceneObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components) if (c is T t) list.Add(t);
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool dontDestroy;
        internal bool isPrefab;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] componentTypes)
        {
            this.name = name;
            // Every GameObject gets a RectTransform here, even outside a canvas, whereas Unity
            // gives a plain Transform unless the object is a UI element; the transform getter
            // relies on it being the first component.
            var t = new RectTransform();
            t.attach(this);
            components.Add(t);
            EngineHost.roots.Add(this);
            foreach (Type type in componentTypes) AddComponent(type);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfField; } }
        public bool activeInHierarchy
        {
            get { return activeSelfField && (transform.parent == null ? !isPrefab : transform.parent.gameObject.activeInHierarchy); }
        }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            bool now = activeInHierarchy;
            if (was != now) EngineHost.activationChanged(this, now);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            Serialization.applyDefaults(c);
            c.attach(this);
            components.Add(c);
            if (activeInHierarchy) EngineHost.componentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return transform.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.GetComponentsInChildren<T>(includeInactive); }

        /// <summary>
        /// options is never read, so RequireReceiver, the default, adds no check here; Unity logs
        /// an error when no component has the method.
        /// </summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !c.destroyed) EngineHost.callMethod(mb, methodName, value);
        }

        /// <summary>Finds an active object by name, or by a path from a root ("Canvas/store/btn").</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineHost.sceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (!name.Contains('/')) { if (go.name == name) return go; continue; }
                string path = EngineHost.pathOf(go);
                if (path == name || path.EndsWith("/" + name)) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        /// <summary>
        /// A tag that is not defined gives an empty array here, whereas Unity throws a
        /// UnityException for it; FindGameObjectWithTag and FindWithTag then get null through
        /// FirstOrDefault.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineHost.sceneObjects().Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        GameObject _gameObject;
        internal void attach(GameObject go) { _gameObject = go; }
        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
        public bool CompareTag(string t) { return _gameObject.tag == t; }
        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default(T);
        }
        public void SendMessage(string methodName, object value = null) { _gameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.activeInHierarchy && mb.awoken)
                    EngineHost.callMethod(mb, value ? "OnEnable" : "OnDisable", null);
            }
        }
        internal bool enabledField { get { return _enabled; } set { _enabled = value; } }
        public bool isActiveAndEnabled { get { return _enabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            c.step();
            return c;
        }
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = EngineHost.findMethod(GetType(), methodName);
            return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (c.root == routine) c.stop();
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (c.methodName == methodName) c.stop();
        }
        public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToArray()) c.stop(); }

        public void Invoke(string methodName, float time)
        {
            EngineHost.invokes.Add(new EngineHost.Invocation { target = this, method = methodName, at = Time.time + time });
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var o = (T)Activator.CreateInstance(typeof(T), true);
            Serialization.applyDefaults(o);
            return o;
        }
    }
}
