// Instantiate, as the engine does it: a copy of the object's hierarchy with its components and their
// serialized fields (deep-copied), references inside the hierarchy pointing at the copies; the copies wake
// when the whole copy is made.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, (Vector3 pos, Quaternion rot)? pose)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (source == null)
            {
                var copy = (Object)CopyValue(original, map, true);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Host.Hold();
            GameObject root;
            try
            {
                root = CloneTree(source, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
                root.name = source.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, worldSpace && pose == null);
                if (pose != null) root.transform.SetPositionAndRotation(pose.Value.pos, pose.Value.rot);
                else if (parent == null || worldSpace)
                {
                    root.transform.position = source.transform.position;
                    root.transform.rotation = source.transform.rotation;
                }
            }
            finally { Host.Release(); }
            if (root.activeInHierarchy && !Host.IsAsset(root)) Host.Wake(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform)
            {
                tag = source.tag, layer = source.layer, fillOnAwake = source.fillOnAwake,
            };
            copy.selfActive = source.selfActive;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform sr && copy.transform is RectTransform cr)
            {
                cr.anchorMin = sr.anchorMin; cr.anchorMax = sr.anchorMax; cr.pivot = sr.pivot; cr.sizeDelta = sr.sizeDelta;
            }
            foreach (var c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var cc = Host.NewComponent(copy, c.GetType());
                if (c is Behaviour b) ((Behaviour)cc).enabledFlag = b.enabledFlag;
                cc.emptyFields = c.emptyFields;
                map[c] = cc;
            }
            foreach (var child in source.transform.children.Where(t => !t.destroyed))
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        /// <summary>The fields a copy takes: a script's serialized fields; all the state of an engine object.</summary>
        static IEnumerable<FieldInfo> CopiedFields(Type type)
        {
            if (Serialization.IsScript(type)) return Serialization.Fields(type);
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                list.AddRange(t.GetFields(Flags).Where(f => !f.IsLiteral));
            return list;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in CopiedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, false));
        }

        static object CopyValue(object value, Dictionary<object, object> map, bool top)
        {
            if (value == null) return null;
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is Type || value is MemberInfo) return value;
            if (!top && value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (map.TryGetValue(value, out var done)) return done;
            if (value is Delegate d) return RetargetDelegate(d, map);
            if (t.IsValueType && !Serialization.IsScript(t) && t.GetFields(Flags).All(f => f.FieldType.IsValueType)) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, false), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                map[value] = copy;
                foreach (var item in list) copy.Add(CopyValue(item, map, false));
                return copy;
            }
            if (value is IDictionary dict && t.IsGenericType)
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                map[value] = copy;
                foreach (DictionaryEntry e in dict) copy[CopyValue(e.Key, map, false)] = CopyValue(e.Value, map, false);
                return copy;
            }
            if (!top && !t.IsValueType && !t.IsDefined(typeof(SerializableAttribute), false) && !(value is UnityEventBase)) return value;
            // Unlike Unity, which builds a nested serializable object through its constructor and
            // then sets only its serialized fields, this creates it without running any
            // constructor and copies every instance field of it and its base types, private
            // unserialized ones included, so those keep the source's values rather than their
            // initial ones.
            var result = RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType) map[value] = result;
            for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(Flags).Where(f => !f.IsLiteral))
                    f.SetValue(result, CopyValue(f.GetValue(value), map, false));
            if (result is Object copied) copied.instanceId = Object.NextId();
            return result;
        }

        /// <summary>
        /// Unity serializes no plain C# delegate, but here a delegate field that is copied keeps
        /// its methods, and each one whose target object was copied now calls the copy.
        /// </summary>
        static object RetargetDelegate(Delegate d, Dictionary<object, object> map)
        {
            var parts = d.GetInvocationList().Select(p =>
                p.Target != null && map.TryGetValue(p.Target, out var target) ? Delegate.CreateDelegate(p.GetType(), target, p.Method) : p).ToArray();
            return Delegate.Combine(parts);
        }
    }
}
