// Stand-in for the Unity engine (UnityEngine): Object.Instantiate's copying of a GameObject
// hierarchy and of the serialized fields of its components. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // the serialization flags ([Serializable], [NonSerialized]) are what Unity reads

namespace UnityEngine
{
    /// <summary>
    /// Clones a hierarchy: new objects with the same names, tags, layers, activity and local
    /// placement; each component made with its constructor, then its serialized fields (public, or
    /// [SerializeField]) copied, references into the hierarchy pointed at the clones.
    /// </summary>
    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 8;

        public static Object Clone(Object original, Transform parent, bool placeInWorld, Vector3 position, Quaternion rotation)
        {
            if (!Object.IsAlive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
                return original.CloneAsset();
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject root = CloneTree(source, map, sources);
            root.name = source.name + "(Clone)";
            foreach (Component c in sources)
                CopyFields(c, map[c], typeof(Component), map);
            Transform rootT = root.transform;
            if (parent == null)
            {
                rootT.localPosition = placeInWorld ? position : source.transform.position;
                rootT.localRotation = placeInWorld ? rotation : source.transform.rotation;
            }
            else
            {
                // With a parent, position and rotation are ignored here and the clone keeps the
                // original's local placement, while Unity's Instantiate with position, rotation
                // and parent puts it at that world position.
                rootT.m_Parent = parent;
                parent.m_Children.Add(rootT);
            }
            if (root.activeInHierarchy)
                EngineLoop.ActivationChanged(root, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject go = new GameObject(source.name, source.transform is RectTransform);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform)
                CopyFields(source.transform, go.transform, typeof(Transform), map);
            foreach (Component c in source.m_Components)
            {
                if (!(c is Transform))
                {
                    Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(copy);
                    map[c] = copy;
                    sources.Add(c);
                }
            }
            foreach (Transform child in source.transform.m_Children)
            {
                Transform childCopy = CloneTree(child.gameObject, map, sources).transform;
                childCopy.m_Parent = go.transform;
                go.transform.m_Children.Add(childCopy);
            }
            return go;
        }

        /// <summary>Copies the serialized fields declared below stopAt in the type hierarchy.</summary>
        static void CopyFields(object source, object target, Type stopAt, Dictionary<Object, Object> map, int depth = 0)
        {
            for (Type t = source.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (IsSerialized(f))
                        f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
                return false;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            // A list of lists or an array of arrays passes here, though Unity serializes neither.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableType(t.GetGenericArguments()[0]);
            // Every struct counts here, while Unity serializes only its own structs and those
            // marked [Serializable].
            if (t.IsValueType)
                return true;
            bool system = t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal);
            return !system && t.IsClass && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                && (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        /// <summary>Objects in the hierarchy map to their clones; containers and plain classes are copied.</summary>
        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null list, array or plain-class field stays null here, while Unity's copy gives an
            // empty container or a new default instance.
            if (value == null)
                return null;
            if (value is Object uo)
                return map.TryGetValue(uo, out Object mapped) ? mapped : uo;
            Type t = value.GetType();
            if (t.IsValueType || value is string)
                return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list)
                    copy.Add(CopyValue(item, map, depth));
                return copy;
            }
            // Unity's nesting limit for plain classes is ten levels, not eight.
            if (depth >= MaxDepth)
                return null;
            object plain;
            try
            {
                plain = Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                plain = RuntimeHelpers.GetUninitializedObject(t);
            }
            CopyFields(value, plain, typeof(object), map, depth + 1);
            return plain;
        }
    }
}
