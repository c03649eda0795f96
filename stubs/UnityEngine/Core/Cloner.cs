// Stand-in for the Unity engine's Instantiate: clones a hierarchy, copies serialized fields, remaps references into the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is GameObject || original is Component)
            {
                GameObject source = original as GameObject ?? ((Component)original).gameObject;
                GameObject clone;
                Engine.Suspend();
                try
                {
                    clone = CreateShell(source, map);
                    foreach (KeyValuePair<object, object> pair in map)
                    {
                        if (pair.Key is Component c && !(c is Transform))
                        {
                            CopyFields(pair.Key, pair.Value, map, 0);
                        }
                    }
                    clone.name = source.name + "(Clone)";
                    Transform t = clone.transformRef;
                    Transform s = source.transformRef;
                    if (parent != null)
                    {
                        t.SetParent(parent, false);
                        if (position.HasValue)
                        {
                            t.position = position.Value;
                            t.rotation = rotation.Value;
                        }
                        else if (worldStays)
                        {
                            t.position = s.position;
                            t.rotation = s.rotation;
                        }
                    }
                    else
                    {
                        t.localPosition = position ?? s.position;
                        t.localRotation = rotation ?? s.rotation;
                    }
                }
                finally
                {
                    Engine.Resume();
                }
                return (Object)map[original];
            }
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                map[so] = copy;
                CopyFields(so, copy, map, 0);
                copy.name = so.name + "(Clone)";
                Engine.Wake(copy);
                return copy;
            }
            Object other = (Object)memberwiseClone.Invoke(original, null);
            other.RenewInstanceId();
            for (Type type = other.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(other);
                    if (v is Array a)
                    {
                        f.SetValue(other, a.Clone());
                    }
                    else if (v != null && v.GetType().IsGenericType && v is IEnumerable && !(v is string))
                    {
                        try
                        {
                            f.SetValue(other, Activator.CreateInstance(v.GetType(), v));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            other.name = original.name + "(Clone)";
            return other;
        }

        private static GameObject CreateShell(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go.activeSelfFlag = source.activeSelfFlag;
            go.tag = source.tag;
            go.layer = source.layer;
            go.hideFlags = source.hideFlags;
            map[source] = go;
            foreach (Component c in source.components.ToArray())
            {
                if (c.isDestroyed)
                {
                    continue;
                }
                if (c is Transform st)
                {
                    if (st is RectTransform sr)
                    {
                        go.Attach(new RectTransform());
                        RectTransform r = (RectTransform)go.transformRef;
                        r.anchorMin = sr.anchorMin;
                        r.anchorMax = sr.anchorMax;
                        r.sizeDelta = sr.sizeDelta;
                        r.pivot = sr.pivot;
                    }
                    Transform t = go.transformRef;
                    t.localPos = st.localPos;
                    t.localRot = st.localRot;
                    t.localScl = st.localScl;
                    map[st] = t;
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).enabledFlag = b.enabledFlag;
                }
                map[c] = copy;
            }
            Engine.MarkPending(go);
            foreach (Transform child in source.transformRef.children.ToArray())
            {
                if (child.isDestroyed)
                {
                    continue;
                }
                GameObject cc = CreateShell(child.gameObject, map);
                cc.transformRef.parentRef = go.transformRef;
                go.transformRef.children.Add(cc.transformRef);
            }
            return go;
        }

        private static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Transform); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || !IsCopyable(f.FieldType))
                    {
                        continue;
                    }
                    // Every auto-property's backing field is copied here. Unity serializes such a
                    // field only when the property carries [field: SerializeField], so a plain
                    // auto-property's value reaches the clone in this stub but is not carried over
                    // by Unity.
                    bool backing = f.Name.StartsWith("<", StringComparison.Ordinal) && f.Name.EndsWith(">k__BackingField", StringComparison.Ordinal);
                    if (f.IsPublic || backing || f.IsDefined(typeof(SerializeField), false))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        private static bool IsCopyable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer)
            {
                return false;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsCopyable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsCopyable(t.GetGenericArguments()[0]);
            }
            // Any struct passes this check, so fields of struct types without [Serializable] are
            // copied too. Unity serializes only its own built-in structs and ones marked
            // [Serializable], and does not carry other struct fields into the clone.
            if (t.IsValueType)
            {
                return true;
            }
            // Custom classes count only when they are defined in the same assembly as Object.
            // Unity also serializes [Serializable] classes from the game's own script assemblies,
            // so fields of such classes from any other assembly are not copied here but would be
            // in Unity.
            return t.IsClass && !t.IsAbstract && t.Assembly == typeof(Object).Assembly && t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
            }
        }

        private static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string)
            {
                return v;
            }
            Type t = v.GetType();
            if (v is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            if (t.IsPrimitive || t.IsEnum || depth > 10)
            {
                return v;
            }
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    copy.Add(CopyValue(item, map, depth + 1));
                }
                return copy;
            }
            if (t.Assembly != typeof(Object).Assembly || !t.IsDefined(typeof(SerializableAttribute), false))
            {
                return v;
            }
            if (t.IsValueType)
            {
                object boxed = v;
                CopyFields(v, boxed, map, depth + 1);
                return boxed;
            }
            object instance = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, instance, map, depth + 1);
            return instance;
        }
    }
}
