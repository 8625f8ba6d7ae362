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

    /// <summary>Runtime listeners (AddListener); a clone made by Instantiate starts with none.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> listeners = new List<Delegate>();

        public void RemoveAllListeners() { listeners.Clear(); }

        protected void invoke(object[] args)
        {
            foreach (Delegate d in listeners.ToArray()) call(() => d.DynamicInvoke(args));
        }
        static void call(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        /// <summary>
        /// The stub keeps only runtime listeners, so a copy starts empty; Unity also stores
        /// persistent listeners set in the Inspector, which are serialized and carried into a
        /// clone, and those do not exist here.
        /// </summary>
        internal object copy() { return Activator.CreateInstance(GetType(), true); }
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
