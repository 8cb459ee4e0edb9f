// Stand-in for Unity's coroutines: Coroutine, YieldInstruction, WaitForSeconds and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Root;
        internal string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Wait;
        internal float ResumeAt;
        internal int YieldFrame;
        internal bool Done;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        volatile bool done;
        public bool isDone => done;
        internal void Complete() => done = true;
    }

    // Runs coroutines after Update: a yielded null (or any other value) waits a frame, WaitForSeconds waits on the
    // scaled clock, a Coroutine or AsyncOperation until it is done; a yielded IEnumerator runs nested at once.
    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { Owner = owner, Root = routine, MethodName = methodName };
            c.Stack.Push(routine);
            running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in running.Where(c => c.Owner == (object)owner && which(c)).ToList()) Finish(c, false);
        }

        internal static void Clear() => running.Clear();

        internal static void Run()
        {
            foreach (var c in running.ToArray())
            {
                if (c.Done) continue;
                if (c.Owner.destroyed) { Finish(c, false); continue; }
                if (Ready(c)) Advance(c);
            }
        }

        static bool Ready(Coroutine c)
        {
            if (Time.frameCount <= c.YieldFrame && !(c.Wait is Coroutine) && !(c.Wait is AsyncOperation)) return false;
            switch (c.Wait)
            {
                case WaitForSeconds _: return Time.time >= c.ResumeAt;
                case Coroutine other: return other.Done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void Advance(Coroutine c)
        {
            while (!c.Done)
            {
                var top = c.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c, true); return; }
                if (c.Done) return;
                if (!moved)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0) { Finish(c, true); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.Stack.Push(nested); continue; }
                if (y is Coroutine other && (other.Done || other == c)) continue;
                c.Wait = y;
                c.YieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) c.ResumeAt = Time.time + w.seconds;
                return;
            }
        }

        // A finished coroutine resumes, in the same frame, the coroutines that yielded it.
        static void Finish(Coroutine c, bool resumeWaiters)
        {
            if (c.Done) return;
            c.Done = true;
            running.Remove(c);
            if (!resumeWaiters) return;
            foreach (var w in running.Where(w => w.Wait == c && !w.Done).ToList()) { w.Wait = null; Advance(w); }
        }
    }
}
