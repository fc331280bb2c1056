// Stand-in for Unity's message dispatch: finds script methods by name through reflection (private ones too).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();

        // Methods of that name, most derived first, stopping at the engine's own classes.
        internal static MethodInfo[] Find(Type type, string name)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
                List<MethodInfo> list = new List<MethodInfo>();
                HashSet<string> seen = new HashSet<string>();
                for (Type t = type; t != null && t.Assembly != typeof(Messages).Assembly; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition) continue;
                        string sig = string.Join(",", Array.ConvertAll(m.GetParameters(), p => p.ParameterType.FullName));
                        if (seen.Add(sig)) list.Add(m);
                    }
                found = list.ToArray();
                s_Cache[(type, name)] = found;
                return found;
            }
        }

        static MethodInfo Pick(Type type, string name, object value, bool hasValue)
        {
            MethodInfo zero = null, one = null;
            foreach (MethodInfo m in Find(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0 && zero == null) zero = m;
                else if (ps.Length == 1 && one == null && (value == null ? !ps[0].ParameterType.IsValueType || !hasValue : ps[0].ParameterType.IsInstanceOfType(value))) one = m;
                else if (ps.Length > 1 && one == null && ps[0].IsOptional == false && ps[1].IsOptional && (value == null || ps[0].ParameterType.IsInstanceOfType(value))) one = m;
            }
            return hasValue ? (one ?? zero) : (zero ?? one);
        }

        static object Invoke(MethodInfo m, object target, object value)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                args[i] = i == 0 && value != null ? value : (ps[i].HasDefaultValue ? ps[i].DefaultValue : (ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null));
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { PlayerLoop.Report(e.InnerException ?? e); }
            catch (Exception e) { PlayerLoop.Report(e); }
            return null;
        }

        // Lifecycle call with no argument; returns what the method returned (IEnumerator Start).
        internal static object Call(object target, string name)
        {
            MethodInfo m = Pick(target.GetType(), name, null, false);
            return m == null ? null : Invoke(m, target, null);
        }
        internal static object CallWith(object target, string name, object value)
        {
            MethodInfo m = Pick(target.GetType(), name, value, value != null);
            return m == null ? null : Invoke(m, target, value);
        }
        internal static bool Has(object target, string name) { return Find(target.GetType(), name).Length > 0; }

        // SendMessage: true when the receiver has a method of that name.
        internal static bool Send(object target, string name, object value)
        {
            MethodInfo m = Pick(target.GetType(), name, value, value != null);
            if (m == null) return false;
            Invoke(m, target, value);
            return true;
        }
    }
}
