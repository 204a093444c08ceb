// Stand-in for the Unity engine: Object.Instantiate, cloning an object tree with its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly Engine = typeof(Object).Assembly;
        private static readonly object Skip = new object();

        private sealed class ByReference : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }

        internal static Object Instantiate(Object original, Transform parent, bool useParent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = original.ShallowCopy();
                copy.TakeNewId();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var source = original as GameObject ?? ((Component)original).gameObject;
            // Originals (objects and components) and plain serialized values, each to its copy.
            var copies = new Dictionary<object, object>(new ByReference());
            var root = CloneTree(source, copies);
            foreach (var pair in copies.ToArray())
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), copies);
            }

            root.name = source.name + "(Clone)";
            var t = root.transform;
            if (useParent)
            {
                t.SetParent(parent, false);
            }
            else
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            if (!Runtime.building && root.activeInHierarchy) Runtime.Activate(root);
            return (Object)copies[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> copies)
        {
            var go = new GameObject(source.name, false) { tag = source.tag, layer = source.layer };
            go.isActiveSelf = source.activeSelf;
            copies[source] = go;
            foreach (var c in source.components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Transform t) CopyPlacement(t, (Transform)copy);
                if (c is Behaviour b) ((Behaviour)copy).isEnabled = b.isEnabled;
                go.Attach(copy);
                copies[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                CloneTree(child.gameObject, copies).transform.SetParent(go.transform, false);
            }
            return go;
        }

        private static void CopyPlacement(Transform from, Transform to)
        {
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            if (from is RectTransform a && to is RectTransform b)
            {
                b.sizeDelta = a.sizeDelta;
                b.anchorMin = a.anchorMin;
                b.anchorMax = a.anchorMax;
                b.pivot = a.pivot;
            }
        }

        // Copies the serialized fields of type and its bases, below the engine's own base classes.
        private static void CopyFields(object from, object to, Type type, Dictionary<object, object> copies)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                               && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var field in t.GetFields(Declared))
                {
                    if (!IsSerialized(field)) continue;
                    var value = Copy(field.GetValue(from), copies);
                    if (value != Skip) field.SetValue(to, value);
                }
            }
        }

        // Scripts follow the engine's serialization rules; the stand-ins' own state is copied whole.
        private static bool IsSerialized(FieldInfo field)
        {
            if (field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (typeof(Delegate).IsAssignableFrom(field.FieldType)) return false;
            if (field.DeclaringType.Assembly == Engine) return true;
            return (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && IsSerializable(field.FieldType, true);
        }

        private static bool IsSerializable(Type type, bool collectionAllowed)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return collectionAllowed && type.GetArrayRank() == 1 && IsSerializable(type.GetElementType(), false);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return collectionAllowed && IsSerializable(type.GetGenericArguments()[0], false);
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) return false;
            if (type.Assembly == Engine) return true;
            return type.Assembly != typeof(object).Assembly && type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object Copy(object value, Dictionary<object, object> copies)
        {
            // A null field of a [Serializable] class type stays null in the clone here; Unity's
            // serializer has no null for such fields and gives the clone a new default instance.
            if (value == null) return null;
            if (value is Object obj) return copies.TryGetValue(obj, out var mapped) ? mapped : obj;
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string) return value;
            if (copies.TryGetValue(value, out var done)) return done;

            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                copies[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Element(array.GetValue(i), copies), i);
                }
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                copies[value] = copy;
                foreach (var item in list)
                {
                    copy.Add(Element(item, copies));
                }
                return copy;
            }
            if (value is IDictionary dictionary && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                copies[value] = copy;
                foreach (DictionaryEntry entry in dictionary)
                {
                    copy[Element(entry.Key, copies)] = Element(entry.Value, copies);
                }
                return copy;
            }
            if (type.Assembly == typeof(object).Assembly) return type.IsValueType ? value : Skip;

            // Structs and [Serializable] classes: a new instance with its fields copied the same way.
            var fresh = type.IsValueType ? RuntimeHelpers.GetObjectValue(value)
                : type.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : FormatterServices.GetUninitializedObject(type);
            // The copies map keeps shared instances of a [Serializable] class shared in the clone;
            // Unity serializes such instances inline, so its clone gets a separate instance for
            // each field that held one.
            if (!type.IsValueType) copies[value] = fresh;
            CopyFields(value, fresh, type, copies);
            return fresh;
        }

        private static object Element(object value, Dictionary<object, object> copies)
        {
            var copy = Copy(value, copies);
            return copy == Skip ? null : copy;
        }
    }
}
