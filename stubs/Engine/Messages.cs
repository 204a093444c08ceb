// Stand-in for the Unity engine: calling script methods by name (messages), found by reflection and cached.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        // The most derived declaration with at most one parameter, private ones included.
        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Declared))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        break;
                    }
                }
            }
            cache[(type, name)] = found;
            return found;
        }

        // Calls the method if the target declares it; an exception is logged, as the engine does.
        internal static bool Send(object target, string name, object arg = null)
        {
            var method = Find(target.GetType(), name);
            if (method == null) return false;
            var parameters = method.GetParameters();
            object[] args = null;
            try
            {
                if (parameters.Length == 1) args = new[] { Convert(arg, parameters[0].ParameterType) };
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + ": " + e.Message);
                return true;
            }
            try
            {
                // The return value is dropped, so a message method written as an IEnumerator, such
                // as an IEnumerator Start, never runs its body in this stub, while Unity starts
                // such a method as a coroutine.
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        private static object Convert(object arg, Type type)
        {
            if (arg == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(arg)) return arg;
            return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
        }
    }
}
