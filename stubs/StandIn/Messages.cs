// The host's message sending: finds a script's method by name (as the engine does, whatever its access),
// calls it, starts it as a coroutine when it returns an enumerator, and logs what it throws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var found)) return found;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                list.AddRange(t.GetMethods(Flags).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
                                                             && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
            return cache[(type, name)] = list.ToArray();
        }

        internal static bool Has(MonoBehaviour m, string name) => Find(m.GetType(), name).Length > 0;

        /// <summary>Sends a message; true when the script has a method of that name.</summary>
        internal static bool Send(MonoBehaviour target, string name, object arg, bool isSendMessage)
        {
            var methods = Find(target.GetType(), name);
            if (methods.Length == 0) return false;
            var method = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && (arg == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
                         ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (method == null)
            {
                if (isSendMessage) Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name);
                return true;
            }
            var result = Invoke(method, target, method.GetParameters().Length == 1 ? new[] { arg } : null);
            // Any message that returns an enumerator starts here as a coroutine, Awake and Update
            // included; Unity refuses those two with a script error.
            if (result is IEnumerator routine) Coroutines.Start(target, routine);
            return true;
        }

        /// <summary>Calls a method by name and returns what it returns.</summary>
        internal static object Call(MonoBehaviour target, string name, object arg)
        {
            var method = Find(target.GetType(), name).FirstOrDefault(m => m.GetParameters().Length == (arg == null ? 0 : 1));
            if (method == null)
            {
                Debug.LogError("Trying to call " + name + " on " + target.GetType().Name + ", which has no such method.");
                return null;
            }
            return Invoke(method, target, arg == null ? null : new[] { arg });
        }

        internal static object Invoke(MethodBase method, object target, object[] args)
        {
            try { return method.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }
    }
}
