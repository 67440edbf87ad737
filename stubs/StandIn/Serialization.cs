// What the engine's serializer does to a script's fields, as far as the game relies on it: a serialized
// string, list, array or [Serializable] class is never null; and, for the objects a scene builder made, a
// serialized reference to an engine object that the builder left unset is filled when the object wakes,
// with the scene's one object of that type or else a blank one (a child named after the field).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Serialization
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static bool IsScript(Type t) => t.Assembly != engine;

        /// <summary>The serialized fields of a script and its bases (an asset's base classes among them), up to
        /// the engine's own MonoBehaviour.</summary>
        internal static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && (IsScript(t) || !(t.Namespace ?? "").StartsWith("UnityEngine")); t = t.BaseType)
                list.AddRange(t.GetFields(Flags).Where(f => !f.IsInitOnly && !f.IsNotSerialized && !f.IsLiteral
                    && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType)));
            return cache[type] = list.ToArray();
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Assembly == engine);
        }

        static bool IsElement(Type t) => !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(t);

        /// <summary>Gives a new script's serialized fields the values the serializer would.</summary>
        internal static void ApplyDefaults(object target, int depth = 0)
        {
            if (depth > 7 || !IsScript(target.GetType())) return;
            foreach (var f in Fields(target.GetType()))
            {
                var t = f.FieldType;
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(t)) continue;
                object value;
                if (t == typeof(string)) value = "";
                else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsClass && t.GetConstructor(Type.EmptyTypes) != null) value = Activator.CreateInstance(t);
                else continue;
                if (!t.IsArray && t != typeof(string) && IsScript(t)) ApplyDefaults(value, depth + 1);
                f.SetValue(target, value);
            }
        }

        /// <summary>Fills the unset references of a builder-made script with blank objects.</summary>
        internal static void FillReferences(Component c)
        {
            if (!IsScript(c.GetType())) return;
            foreach (var f in Fields(c.GetType()))
            {
                var t = f.FieldType;
                if (!typeof(Object).IsAssignableFrom(t) || t.IsAbstract || !Object.IsNull((Object)f.GetValue(c)) || (c.emptyFields?.Contains(f.Name) ?? false)) continue;
                var value = Blank(c.gameObject, f.Name, t);
                if (value != null) f.SetValue(c, value);
            }
        }

        static Object Blank(GameObject owner, string name, Type t)
        {
            if (typeof(Component).IsAssignableFrom(t) && t != typeof(Transform) && t != typeof(RectTransform) && IsScript(t))
            {
                var existing = Host.FindObjects(t, true).FirstOrDefault();
                if (existing != null) return existing;
            }
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                var child = new GameObject(name, t == typeof(RectTransform) || owner.transform is RectTransform) { fillOnAwake = true, isBlank = true };
                child.transform.SetParent(owner.transform, false);
                if (t == typeof(GameObject)) return child;
                if (typeof(Transform).IsAssignableFrom(t)) return child.transform;
                return child.AddComponent(t);
            }
            if (t.GetConstructor(Type.EmptyTypes) == null) return null;
            var asset = (Object)Activator.CreateInstance(t);
            asset.name = name;
            return asset;
        }
    }
}
