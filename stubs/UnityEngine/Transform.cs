// Stand-in for the Unity engine's Transform and RectTransform: a plain hierarchy where the world position
// is the parent's position plus the local one (no rotation or scale in it). Not Unity's code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        /// <summary>
        /// rotation and eulerAngles are separate fields here, so Rotate changes eulerAngles but not
        /// rotation; in Unity both describe the same rotation.
        /// </summary>
        public Quaternion rotation = Quaternion.identity;
        public Vector3 eulerAngles;

        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount { get { return children.Count; } }
        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == (object)_parent) return;
            for (Transform t = p; t != null; t = t._parent)
                if (t == (object)this) { Debug.LogError("Cannot set the parent of " + name + " to itself or its child " + p.name); return; }
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            if (_parent != null) _parent.children.Remove(this);
            else EngineHost.roots.Remove(gameObject);
            _parent = p;
            if (p != null) p.children.Add(this);
            else if (!gameObject.isPrefab) EngineHost.roots.Add(gameObject);
            if (worldPositionStays) position = world;
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive != isActive) EngineHost.activationChanged(gameObject, isActive);
        }
        internal void detach()
        {
            if (_parent != null) _parent.children.Remove(this);
            else EngineHost.roots.Remove(gameObject);
            _parent = null;
        }

        /// <summary>
        /// For a root object these do nothing and give 0, whereas Unity also orders root objects
        /// within the scene.
        /// </summary>
        public void SetAsFirstSibling() { if (_parent != null) { _parent.children.Remove(this); _parent.children.Insert(0, this); } }
        public int GetSiblingIndex() { return _parent == null ? 0 : _parent.children.IndexOf(this); }

        /// <summary>A child by name, or a path of names ("a/b").</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.children) if (c.name == part) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        public void Translate(float x, float y, float z) { localPosition += new Vector3(x, y, z); }
        public void Translate(Vector3 v) { localPosition += v; }
        public void Rotate(Vector3 euler) { eulerAngles += euler; }

        internal void collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) return;
            foreach (Component c in gameObject.components) if (c is T t && !c.destroyed) list.Add(t);
            foreach (Transform child in children) child.collect(list, includeInactive);
        }
        public new T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            collect(list, includeInactive);
            return list.Count > 0 ? list[0] : default(T);
        }
        public new T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            collect(list, includeInactive);
            return list.ToArray();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }
    }
}
