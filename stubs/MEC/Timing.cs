// Stand-in for More Effective Coroutines (MEC) Timing: runs IEnumerator<float> coroutines in the engine's frame segments.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    // A reference to one coroutine started by Timing.RunCoroutine.
    public struct CoroutineHandle : IEquatable<CoroutineHandle>
    {
        internal readonly int id;
        internal CoroutineHandle(int id) { this.id = id; }

        public bool Equals(CoroutineHandle other) => id == other.id;
        public override bool Equals(object obj) => obj is CoroutineHandle h && h.id == id;
        public override int GetHashCode() => id;
    }

    public static class Timing
    {
        // Yielding this waits for one frame.
        public const float WaitForOneFrame = float.NegativeInfinity;

        sealed class Routine
        {
            public int id;
            public IEnumerator<float> body;
            public Segment segment;
            public string tag;
            public GameObject owner;
            public bool hasOwner;
            public bool paused, dead;
            public float resumeAt = float.NegativeInfinity;
            public Routine waitingFor;
            public int steppedFrame = -1;
        }

        static readonly List<Routine> routines = new List<Routine>();
        static int nextId;
        static Segment current = Segment.Update;
        // Set by WaitUntilDone and taken by the coroutine that yields its NaN marker right after.
        static Routine pendingWait;

        // The clock of the segment running now: unscaled for RealtimeUpdate, fixed time for FixedUpdate.
        public static float LocalTime => ClockOf(current);

        static float ClockOf(Segment s) => s == Segment.RealtimeUpdate ? Time.unscaledTime
            : s == Segment.FixedUpdate ? Time.fixedTime : Time.time;

        // The time at which a coroutine yielding it resumes.
        public static float WaitForSeconds(float waitTime)
        {
            if (float.IsNaN(waitTime)) waitTime = 0f;
            return LocalTime + waitTime;
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine) => Start(coroutine, Segment.Update, null, null);
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, string tag) => Start(coroutine, Segment.Update, tag, null);
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, Segment segment, string tag) => Start(coroutine, segment, tag, null);
        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, GameObject gameObj) => Start(coroutine, Segment.Update, null, gameObj);

        // Runs the action after the delay; with a GameObject, not at all if that object is destroyed first.
        public static CoroutineHandle CallDelayed(float delay, Action action) => Start(Delayed(delay, action), Segment.Update, null, null);
        public static CoroutineHandle CallDelayed(float delay, Action action, GameObject gameObject) => Start(Delayed(delay, action), Segment.Update, null, gameObject);

        static IEnumerator<float> Delayed(float delay, Action action)
        {
            yield return WaitForSeconds(delay);
            action?.Invoke();
        }

        // Starts the coroutine (if not already running) and returns the marker that makes the yielding coroutine wait for it.
        public static float WaitUntilDone(IEnumerator<float> coroutine) => WaitUntilDone(coroutine, Segment.Update, null);
        public static float WaitUntilDone(IEnumerator<float> coroutine, string tag) => WaitUntilDone(coroutine, Segment.Update, tag);
        public static float WaitUntilDone(IEnumerator<float> coroutine, Segment segment, string tag)
        {
            var handle = Start(coroutine, segment, tag, null);
            return WaitUntilDone(handle);
        }
        public static float WaitUntilDone(CoroutineHandle otherCoroutine)
        {
            pendingWait = Find(otherCoroutine);
            return float.NaN;
        }

        public static int KillCoroutines(string tag) => tag == null ? 0 : Apply(r => r.tag == tag, r => r.dead = true);

        public static int PauseCoroutines(string tag) => tag == null ? 0 : Apply(r => r.tag == tag, r => r.paused = true);
        public static int ResumeCoroutines(string tag) => tag == null ? 0 : Apply(r => r.tag == tag, r => r.paused = false);

        static int Apply(Predicate<Routine> match, Action<Routine> act)
        {
            int n = 0;
            foreach (var r in routines)
                if (!r.dead && match(r)) { act(r); n++; }
            return n;
        }

        static Routine Find(CoroutineHandle h)
        {
            if (h.id == 0) return null;
            foreach (var r in routines) if (r.id == h.id && !r.dead) return r;
            return null;
        }

        static CoroutineHandle Start(IEnumerator<float> body, Segment segment, string tag, GameObject owner)
        {
            if (body == null) return default;
            if (segment == Segment.Invalid) segment = Segment.Update;
            var r = new Routine { id = ++nextId, body = body, segment = segment, tag = tag, owner = owner, hasOwner = !ReferenceEquals(owner, null) };
            routines.Add(r);
            Advance(r);   // runs up to its first yield at once
            return new CoroutineHandle(r.id);
        }

        // Runs one step of the coroutine and records what it waits for next.
        static void Advance(Routine r)
        {
            var saved = current;
            current = r.segment;
            r.steppedFrame = Time.frameCount;
            bool more;
            try
            {
                pendingWait = null;
                more = r.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            finally { current = saved; }
            if (!more) { r.dead = true; pendingWait = null; return; }
            float v = r.body.Current;
            r.waitingFor = float.IsNaN(v) ? pendingWait : null;
            pendingWait = null;
            r.resumeAt = float.IsNaN(v) ? float.NegativeInfinity : v;
        }

        // Steps, once, every coroutine of this segment that is due.
        internal static void StepSegment(Segment seg)
        {
            var snapshot = routines.ToArray();
            foreach (var r in snapshot)
            {
                if (r.dead || r.segment != seg) continue;
                if (r.hasOwner && r.owner == null) { r.dead = true; continue; }
                if (r.paused || r.steppedFrame == Time.frameCount) continue;
                if (r.waitingFor != null)
                {
                    if (!r.waitingFor.dead) continue;
                    r.waitingFor = null;
                }
                else if (ClockOf(seg) < r.resumeAt) continue;
                Advance(r);
            }
            routines.RemoveAll(r => r.dead);
        }

        internal static void ResetAll()
        {
            foreach (var r in routines) r.dead = true;
            routines.Clear();
            pendingWait = null;
            current = Segment.Update;
        }
    }
}
