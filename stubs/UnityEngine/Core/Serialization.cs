// Stand-in for Unity's serializer rules: which fields are serialized, the defaults it gives scene objects, and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerialRules
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        static bool IsEngineBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                                             || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject);

        // Serialized fields as Unity picks them: public or [SerializeField], not static/readonly/const/[NonSerialized], of a serializable type.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var fs)) return fs;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object) && !IsEngineBase(t); t = t.BaseType)
                    foreach (var f in t.GetFields(Declared))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                        if (!IsSerializableType(f.FieldType)) continue;
                        list.Add(f);
                    }
                return fieldCache[type] = list.ToArray();
            }
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Assembly == EngineAssembly) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
            // A [Serializable] library type such as Dictionary<,> passes this check, so its fields
            // are serialized by JsonUtility and copied by Instantiate here, while Unity's
            // serializer skips dictionaries.
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericTypeDefinition;
        }
        static bool IsElementType(Type e) => !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(e);

        static bool IsPlainClass(Type t) => t.IsClass && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t)
                                            && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        // Gives null serialized fields the values Unity's serializer gives a scene object: "" for strings,
        // empty arrays and lists, new instances of [Serializable] classes (recursively, with a depth guard).
        internal static void FillDefaults(object target) => FillDefaults(target, 0, new HashSet<Type>());
        static void FillDefaults(object target, int depth, HashSet<Type> chain)
        {
            if (target == null || depth > 7) return;
            var type = target.GetType();
            if (!chain.Add(type)) return;
            try
            {
                foreach (var f in SerializedFields(type))
                {
                    if (f.DeclaringType.Assembly == EngineAssembly) continue;
                    var ft = f.FieldType;
                    object value = f.GetValue(target);
                    if (value == null)
                    {
                        value = NewDefault(ft, chain);
                        if (value == null) continue;
                        f.SetValue(target, value);
                    }
                    // Only class-typed fields are filled recursively, so a string inside a
                    // [Serializable] struct stays null here, while Unity's serializer gives it "".
                    if (IsPlainClass(ft) && !ft.IsValueType) FillDefaults(value, depth + 1, chain);
                    else if (value is IList list && !typeof(Object).IsAssignableFrom(ElementType(ft) ?? typeof(Object)))
                        foreach (var item in list) if (item != null && IsPlainClass(item.GetType())) FillDefaults(item, depth + 1, chain);
                }
            }
            finally { chain.Remove(type); }
        }

        static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : null;

        static object NewDefault(Type ft, HashSet<Type> chain)
        {
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            // A class already being filled further up gets no new instance, so a field of its own
            // type stays null; Unity's serializer instead nests new instances down to its depth
            // limit of ten, where this stub stops at seven.
            if (IsPlainClass(ft) && !chain.Contains(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(ft, true);
            return null;
        }

        // ---- Instantiate's copy ----

        // Fields copied from an original to its clone: Unity's serialized fields where the project declares them; where
        // a stand-in type declares them, all but [NonSerialized] and event ones (stand-ins keep their state in private fields).
        internal static IEnumerable<FieldInfo> CopiedFields(Type type)
        {
            lock (copyCache)
            {
                if (copyCache.TryGetValue(type, out var fs)) return fs;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object) && !IsEngineBase(t); t = t.BaseType)
                {
                    if (t.Assembly != EngineAssembly) list.AddRange(SerializedFields(t).Where(f => f.DeclaringType == t));
                    else list.AddRange(t.GetFields(Declared).Where(f => !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
                }
                return copyCache[type] = list.ToArray();
            }
        }
        static readonly Dictionary<Type, FieldInfo[]> copyCache = new Dictionary<Type, FieldInfo[]>();

        // A copy of a field value: Object references are remapped into the cloned hierarchy; arrays, lists and
        // [Serializable] classes are copied deeply; other values are shared.
        internal static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case string _: return value;
            }
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || depth > 10) return value;
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            // A struct is returned as it is, so lists or arrays inside it stay shared with the
            // original and Object references in it are not remapped, whereas Unity's Instantiate
            // gives the clone its own copies and remapped references.
            if (t.IsValueType) return value;
            if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t))
            {
                object copy;
                try { copy = Activator.CreateInstance(t, true); } catch (MissingMethodException) { return value; }
                if (value is IDictionary dict && copy is IDictionary target)
                {
                    foreach (DictionaryEntry e in dict) target[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
                }
                foreach (var f in CopiedFields(t)) f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                return copy;
            }
            return value;
        }
    }

    // Instantiate: clones a GameObject (or the GameObject of a component) with its children and components,
    // then places it and sends Awake/OnEnable; other objects are copied field by field.
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                var m = new Dictionary<Object, Object> { [original] = copy };
                foreach (var f in SerialRules.CopiedFields(original.GetType())) f.SetValue(copy, SerialRules.CopyValue(f.GetValue(original), m, 0));
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>();
            var root = Build(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component sc && !(sc is Transform))
                {
                    var dc = (Component)pair.Value;
                    foreach (var f in SerialRules.CopiedFields(sc.GetType())) f.SetValue(dc, SerialRules.CopyValue(f.GetValue(sc), map, 0));
                    dc.enabledField = sc.enabledField;
                }

            var t = root.transformField;
            var st = srcGo.transformField;
            if (st.parentField != null && !position.HasValue && (parent == null || worldSpace))
            {
                // The clone keeps the original's place in the world.
                t.position = st.position;
                t.rotation = st.rotation;
                t.localScale = st.lossyScale;
            }
            if (position.HasValue)
            {
                t.SetParent(parent, false);
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent != null)
            {
                t.SetParent(parent, worldSpace);
            }
            Engine.Release(root);
            return map[original];
        }

        static GameObject Build(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transformField is RectTransform) { suspended = true };
            Engine.Register(go);
            go.activeSelfField = src.activeSelfField;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            var st = src.transformField; var dt = go.transformField;
            dt.CopyLocal(st);
            map[st] = dt;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var dc = (Component)Activator.CreateInstance(c.GetType(), true);
                dc.Attach(go);
                go.components.Add(dc);
                map[c] = dc;
            }
            foreach (var child in st.children.ToArray())
            {
                var cgo = Build(child.gameObject, map);
                cgo.transformField.parentField = dt;
                dt.children.Add(cgo.transformField);
            }
            return go;
        }
    }
}
