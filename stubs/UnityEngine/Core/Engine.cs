// Stand-in for Unity's player loop: a frame step that tests and the host drive, and the object registry.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<(Object obj, float time)> delayedDestroy = new List<(Object, float)>();
        internal static bool InFrame { get; private set; }

        // Runs whole frames: Start for new behaviours, Update, MEC Update (and RealtimeUpdate), DOTween, LateUpdate,
        // MEC LateUpdate/EndOfFrame/SlowUpdate, FixedUpdate with MEC FixedUpdate, then the frame's Destroys and scene load.
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        static void Frame()
        {
            InFrame = true;
            try
            {
                Time.Advance();
                RunStarts();
                CallAll("Update");
                Coroutines.Run();
                Hook(() => MEC.Timing.StepSegment(MEC.Segment.Update));
                Hook(() => MEC.Timing.StepSegment(MEC.Segment.RealtimeUpdate));
                Hook(() => DG.Tweening.DOTween.Step(Time.deltaTime, Time.unscaledDeltaTime));
                CallAll("LateUpdate");
                Hook(() => MEC.Timing.StepSegment(MEC.Segment.LateUpdate));
                Hook(() => MEC.Timing.StepSegment(MEC.Segment.EndOfFrame));
                Hook(() => MEC.Timing.StepSegment(MEC.Segment.SlowUpdate));
                // FixedUpdate runs exactly once per frame here, after LateUpdate, while Unity runs
                // it on its fixed timestep before Update, zero or more times a frame.
                Time.inFixedStep = true;
                CallAll("FixedUpdate");
                Hook(() => MEC.Timing.StepSegment(MEC.Segment.FixedUpdate));
                Time.inFixedStep = false;
                EndOfFrame();
            }
            finally { InFrame = false; Time.inFixedStep = false; }
        }

        static void Hook(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        // Destroys every object (with their OnDisable/OnDestroy) and resets prefs, clock, input, MEC, DOTween and the scene.
        public static void Reset()
        {
            // OnDestroy handlers may create objects (a singleton re-made on access): those go too.
            for (int pass = 0; pass < 5; pass++)
            {
                var roots = objects.Where(go => !go.destroyed && go.transformField.parentField == null).ToList();
                if (roots.Count == 0) break;
                foreach (var go in roots) DestroyNow(go);
            }
            pendingDestroy.Clear();
            delayedDestroy.Clear();
            objects.Clear();
            behaviours.Clear();
            Coroutines.Clear();
            PlayerPrefs.ResetMemory();
            Resources.Clear();
            Time.Reset();
            Screen.Reset();
            // Seeds the generator with a fixed 0 on each reset, where Unity picks a seed at
            // startup, so random sequences repeat from run to run.
            Random.InitState(0);
            SceneManager.Reset();
            Hook(() => Input.Clear());
            Hook(() => MEC.Timing.ResetAll());
            Hook(() => DG.Tweening.DOTween.ResetAll());
            Hook(() => UnityEngine.Purchasing.FakeStore.Reset());
            Hook(() => GameAnalyticsSDK.GameAnalytics.Reset());
            Hook(() => CloudConnectorCore.Reset());
        }

        internal static void Register(GameObject go) => objects.Add(go);
        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(o => !o.destroyed).ToList();
        internal static int RootIndex(Transform t) => objects.Where(o => !o.destroyed && o.transformField.parentField == null).ToList().IndexOf(t.gameObject);

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var go in LiveObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- lifecycle messages ----

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            behaviours.Add(mb);
            if (!c.gameObject.activeInHierarchy) return;
            Awaken(mb);
            if (mb.enabledField && !mb.destroyed && mb.gameObject.activeInHierarchy) Messages.Call(mb, "OnEnable");
        }

        static void Awaken(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Messages.Call(mb, "Awake");
        }

        // Sends Awake/OnEnable or OnDisable where activeInHierarchy changed, down the hierarchy.
        internal static void RefreshActive(GameObject go)
        {
            if (go.destroyed || go.suspended) return;
            bool now = go.activeInHierarchy;
            if (now != go.activeCache)
            {
                go.activeCache = now;
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.destroyed) continue;
                    if (now)
                    {
                        Awaken(mb);
                        if (mb.enabledField && !mb.destroyed && go.activeInHierarchy) Messages.Call(mb, "OnEnable");
                    }
                    else
                    {
                        if (mb.awoken && mb.enabledField) Messages.Call(mb, "OnDisable");
                        Coroutines.Stop(mb, _ => true);
                    }
                }
            }
            foreach (var child in go.transformField.children.ToArray()) RefreshActive(child.gameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.destroyed || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
            Messages.Call(mb, mb.enabledField ? "OnEnable" : "OnDisable");
        }

        // Activates a hierarchy that Instantiate built with messages held back.
        internal static void Release(GameObject root)
        {
            var all = root.transformField.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
            foreach (var go in all) { go.suspended = false; go.activeCache = false; }
            foreach (var go in all) foreach (var mb in go.components.OfType<MonoBehaviour>()) behaviours.Add(mb);
            RefreshActive(root);
        }

        static void RunStarts()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var todo = behaviours.Where(b => !b.started && b.awoken && b.isActiveAndEnabled).ToList();
                if (todo.Count == 0) return;
                foreach (var b in todo)
                {
                    if (b.started || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    Messages.Call(b, "Start");
                }
            }
        }

        static void CallAll(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled) Messages.Call(b, message);
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f) delayedDestroy.Add((obj, Time.time + t));
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void EndOfFrame()
        {
            foreach (var d in delayedDestroy.Where(d => d.time <= Time.time).ToList())
            {
                delayedDestroy.Remove(d);
                if (!pendingDestroy.Contains(d.obj)) pendingDestroy.Add(d.obj);
            }
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            SceneManager.FinishLoad();
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    var all = go.transformField.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
                    foreach (var g in all)
                        if (g.activeInHierarchy && !g.suspended)
                            foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                                if (mb.awoken && mb.enabledField && !mb.destroyed) Messages.Call(mb, "OnDisable");
                    foreach (var g in all)
                        foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                            if (mb.awoken && !mb.destroyed) Messages.Call(mb, "OnDestroy");
                    go.transformField.parentField?.children.Remove(go.transformField);
                    go.transformField.parentField = null;
                    foreach (var g in all)
                    {
                        foreach (var c in g.components) Kill(c);
                        g.destroyed = true;
                    }
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c is MonoBehaviour m)
                    {
                        if (m.awoken && m.enabledField && m.gameObject.activeInHierarchy) Messages.Call(m, "OnDisable");
                        if (m.awoken) Messages.Call(m, "OnDestroy");
                    }
                    Kill(c);
                    c.gameObject.components.Remove(c);
                    break;
                default:
                    Messages.Call(obj, "OnDisable");
                    Messages.Call(obj, "OnDestroy");
                    obj.destroyed = true;
                    break;
            }
        }

        static void Kill(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                Coroutines.Stop(mb, _ => true);
                behaviours.Remove(mb);
            }
        }
    }
}
