// Stand-in for Unity's Instantiate copy: clones a hierarchy and its serialized fields (public or
// [SerializeField] in game code, every field in engine types), references inside it pointing at the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloning
    {
        internal static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var clone = CreateShell(source, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component original) CopyFields(original, pair.Value, map);
            }
            return clone;
        }

        private static GameObject CreateShell(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.SetActiveSilently(source.activeSelf);
            map[source] = go;
            if (source.transform is RectTransform) go.AddComponent<RectTransform>();
            map[source.transform] = go.transform;
            foreach (var component in source.Components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.gameObject = go;
                go.Components.Add(copy);
                map[component] = copy;
            }
            foreach (Transform child in source.transform)
            {
                CreateShell(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        internal static object CloneSerializable(object value, Dictionary<object, object> map)
        {
            // A [Serializable] object reached twice, or through a cycle, yields one shared copy
            // here because the map entry is set before its fields are copied; Unity's serializer
            // stores such objects by value, so each field gets its own copy unless it is a
            // SerializeReference.
            if (map.TryGetValue(value, out var done)) return done;
            var type = value.GetType();
            object copy;
            try { copy = Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(type); }
            map[value] = copy;
            CopyFields(value, copy, map);
            return copy;
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (var type = source.GetType(); type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                bool engine = type.Assembly == typeof(Object).Assembly;
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field, engine)) field.SetValue(target, Map(field.GetValue(source), map, engine));
                }
            }
        }

        private static bool IsSerialized(FieldInfo field, bool engine)
        {
            if (field.IsNotSerialized || typeof(Delegate).IsAssignableFrom(field.FieldType)) return false;
            if (engine) return true;
            return !field.IsInitOnly && (field.IsPublic ||
                                         field.GetCustomAttributes().Any(a => a.GetType().Name is "SerializeField" or "SerializeReference"));
        }

        /// <summary>Gives the null serialized strings, lists, arrays and [Serializable] objects of game code the
        /// empty values that Unity's serializer gives a new component or asset.</summary>
        internal static void FillDefaults(object target, int depth = 0)
        {
            // Stops after five levels of nested objects; Unity's serializer depth limit is ten.
            for (var type = target.GetType(); depth < 5 && type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(field, false) || field.GetValue(target) != null) continue;
                    var fieldType = field.FieldType;
                    object value = null;
                    if (fieldType == typeof(string)) value = "";
                    else if (fieldType.IsArray) value = Array.CreateInstance(fieldType.GetElementType(), 0);
                    else if (fieldType.IsClass && !fieldType.IsAbstract && !typeof(Object).IsAssignableFrom(fieldType) &&
                             (fieldType.IsSerializable || fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>)) &&
                             fieldType.GetConstructor(Type.EmptyTypes) != null)
                    {
                        value = Activator.CreateInstance(fieldType);
                        FillDefaults(value, depth + 1);
                    }
                    if (value != null) field.SetValue(target, value);
                }
            }
        }

        private static object Map(object value, Dictionary<object, object> map, bool engine)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _:
                    return value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(Map(array.GetValue(i), map, engine), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(Map(item, map, engine));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsValueType) return value;
            if (type.IsSerializable) return CloneSerializable(value, map);
            // In game code, a field holding an object whose class is not [Serializable] is set to
            // null in the clone, overwriting any value its initializer gave; Unity does not touch
            // such fields, so they keep the clone's own initial value.
            return engine ? value : null;
        }
    }
}
