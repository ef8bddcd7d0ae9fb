// Stand-in for Unity's coroutines and yield instructions, stepped by the Host once a frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waiting;
        int waitFrame;
        float waitUntil;
        internal bool finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }

        internal void Stop()
        {
            finished = true;
            stack.Clear();
            owner.coroutines.Remove(this);
        }

        bool Ready()
        {
            var w = waiting;
            if (w == null) return Host.frameCount > waitFrame;
            if (w is WaitForSeconds) return Time.time >= waitUntil;
            if (w is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= waitUntil;
            if (w is AsyncOperation op) return op.isDone;
            if (w is WWW www) return www.isDone;
            if (w is Coroutine co) return co.finished;
            return Host.frameCount > waitFrame;
        }

        internal void Step()
        {
            if (finished || !Ready()) return;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Host.Report(e);
                    Stop();
                    return;
                }
                if (finished) return;
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waiting = cur;
                waitFrame = Host.frameCount;
                if (cur is WaitForSeconds ws) waitUntil = Time.time + ws.seconds;
                if (cur is WaitForSecondsRealtime wr) waitUntil = Time.realtimeSinceStartup + wr.seconds;
                return;
            }
            Stop();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Unity's WaitForSecondsRealtime derives from CustomYieldInstruction and so is an IEnumerator.
    /// This stub class is a plain object. Step therefore never pushes it as a nested routine; it
    /// keeps it as the awaited value, and Ready compares realtimeSinceStartup with its deadline.
    /// </summary>
    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}
