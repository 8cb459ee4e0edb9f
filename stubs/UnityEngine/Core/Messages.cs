// Stand-in for Unity's script messages (Awake, OnEnable, Start, Update...), found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // The most derived instance method of that name taking `args` parameters, private ones and base classes' included.
        internal static MethodInfo Find(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (cache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(Object) && m == null; t = t.BaseType)
                m = t.GetMethods(Flags).FirstOrDefault(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length == args);
            return cache[key] = m;
        }

        // Calls a parameterless message; an exception is logged and does not stop the frame. Start may be a coroutine.
        internal static void Call(Object target, string name)
        {
            var m = Find(target.GetType(), name, 0);
            if (m == null) return;
            try
            {
                var result = m.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb && !mb.destroyed && mb.gameObject.activeInHierarchy)
                    Coroutines.Start(mb, routine, m.Name);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // Sends a message to the awake behaviours of one GameObject.
        internal static void Send(GameObject go, string name)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                if (!mb.destroyed && mb.awoken) Call(mb, name);
        }
    }
}
