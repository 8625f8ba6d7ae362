// Stand-in for the Unity engine's coroutines and yield instructions (null, WaitForSeconds on simulated
// time, WaitForEndOfFrame, a Coroutine, a nested IEnumerator, an AsyncOperation). Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingFor;
        float resumeAt;
        internal bool done;
        int steppedFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            methodName = routine.GetType().Name.Split('>')[0].TrimStart('<');
            stack.Push(routine);
        }

        internal void stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        /// <summary>Called once a frame, after Update: resumes the routine when what it waits for is over.</summary>
        internal void tick()
        {
            if (done || steppedFrame == EngineHost.frameCount) return;
            switch (waitingFor)
            {
                case WaitForSeconds _: if (Time.time + 1e-4f < resumeAt) return; break;
                case WaitForEndOfFrame _: return;
                case Coroutine c: if (!c.done) return; break;
                case AsyncOperation op: if (!op.isDone) return; break;
            }
            resume();
        }

        internal void resume()
        {
            waitingFor = null;
            step();
        }

        internal void step()
        {
            steppedFrame = EngineHost.frameCount;
            while (!done)
            {
                if (owner.destroyed || owner.gameObject == null) { stop(); return; }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); stop(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { stop(); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is Coroutine)) { stack.Push(nested); continue; }
                waitingFor = y;
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                else if (y is WaitForEndOfFrame) EngineHost.waitEndOfFrame(this);
                return;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        internal float progressValue;
        public float progress { get { return isDone ? 1f : progressValue; } }
        public bool allowSceneActivation = true;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
