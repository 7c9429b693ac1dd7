// Stand-in for the Unity engine (UnityEngine.Coroutine): a running coroutine; steps its IEnumerator stack and decides what it waits for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal enum WaitKind { None, NextFrame, ScaledTime, EndOfFrame, OtherCoroutine, Async }

        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly string MethodName;
        internal bool Done;
        internal WaitKind Kind;

        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly List<Coroutine> waiters = new List<Coroutine>();
        int yieldFrame;
        double resumeTime;
        Coroutine waitedCoroutine;
        AsyncOperation waitedOperation;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner;
            Routine = routine;
            MethodName = methodName;
            stack.Push(routine);
        }

        // True when the thing waited for is over (checked in the coroutine pass of a frame).
        internal bool Ready()
        {
            switch (Kind)
            {
                case WaitKind.NextFrame: return Time.frameCount > yieldFrame;
                case WaitKind.ScaledTime: return Time.TimeNow + 1e-6 >= resumeTime;
                case WaitKind.OtherCoroutine: return waitedCoroutine.Done;
                case WaitKind.Async: return waitedOperation.isDone && Time.frameCount > yieldFrame;
                default: return false;
            }
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        internal void Step()
        {
            Kind = WaitKind.None;
            while (!Done)
            {
                if (stack.Count == 0) { Finish(); return; }
                if (Owner.isDestroyed) { Finish(); return; }
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    EngineLoop.ReportScriptError(e);
                    Finish();
                    return;
                }
                if (Done) return; // stopped from inside
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                if (Wait(top.Current)) return;
            }
        }

        bool Wait(object y)
        {
            yieldFrame = Time.frameCount;
            if (y == null) { Kind = WaitKind.NextFrame; return true; }
            WaitForSeconds ws = y as WaitForSeconds;
            if (ws != null)
            {
                Kind = WaitKind.ScaledTime;
                resumeTime = Time.TimeNow + ws.Seconds;
                return true;
            }
            if (y is WaitForEndOfFrame) { Kind = WaitKind.EndOfFrame; return true; }
            Coroutine other = y as Coroutine;
            if (other != null)
            {
                if (other.Done) return false;
                Kind = WaitKind.OtherCoroutine;
                waitedCoroutine = other;
                other.waiters.Add(this);
                return true;
            }
            AsyncOperation op = y as AsyncOperation;
            if (op != null)
            {
                Kind = WaitKind.Async;
                waitedOperation = op;
                return true;
            }
            IEnumerator nested = y as IEnumerator;
            if (nested != null)
            {
                stack.Push(nested);
                return false;
            }
            // This also covers a WaitForFixedUpdate. Here it resumes on the next frame, whereas
            // Unity resumes it after the next FixedUpdate.
            Kind = WaitKind.NextFrame; // any other value waits one frame
            return true;
        }

        internal void Stop()
        {
            Done = true;
            stack.Clear();
        }

        void Finish()
        {
            Done = true;
            stack.Clear();
            Coroutine[] list = waiters.ToArray();
            waiters.Clear();
            foreach (Coroutine w in list)
                if (!w.Done && w.Kind == WaitKind.OtherCoroutine && w.waitedCoroutine == this) w.Step();
        }
    }
}
