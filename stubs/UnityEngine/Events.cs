// Stand-in for UnityEngine.Events: UnityEvent (0 to 3 arguments) and UnityAction. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>Runtime listeners (AddListener) and persistent ones (a target object and a method name, as the
    /// inspector sets them; the host adds them with addPersistent, and Instantiate points them at the clone).</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();
        internal readonly List<(Object target, string method)> persistent = new List<(Object, string)>();

        public void RemoveAllListeners() { listeners.Clear(); }
        public int GetPersistentEventCount() { return persistent.Count; }
        /// <summary>Host: a listener as the inspector would set it.</summary>
        public void addPersistent(Object target, string method) { persistent.Add((target, method)); }

        protected void invoke(object[] args)
        {
            foreach ((Object target, string method) in persistent.ToArray())
            {
                if (target == null) continue;
                MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m != null) call(() => m.Invoke(target, m.GetParameters().Length == 0 ? null : args));
            }
            foreach (Delegate d in listeners.ToArray()) call(() => d.DynamicInvoke(args));
        }
        static void call(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        internal object copy(Dictionary<object, object> map)
        {
            var n = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var p in persistent) n.persistent.Add((p.target != null && map.TryGetValue(p.target, out object t) ? (Object)t : p.target, p.method));
            return n;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke() { invoke(new object[0]); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0) { invoke(new object[] { arg0 }); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { invoke(new object[] { arg0, arg1 }); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { invoke(new object[] { arg0, arg1, arg2 }); }
    }
}
