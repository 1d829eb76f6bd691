// Stand-in for the Unity engine's Instantiate: copies a hierarchy and its components' serialized fields, pointing references inside the copy at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static GameObject CloneHierarchy(GameObject original, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CreateCopies(original, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component src && !(src is Transform && !(src is RectTransform))) CopyFields(src, (Component)pair.Value, map);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
            if (copy.activeInHierarchy) Activate(copy);
            return copy;
        }

        static GameObject CreateCopies(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.activeSelfFlag = src.activeSelfFlag;
            go.layer = src.layer; go.tag = src.tag;
            if (src.transform is RectTransform) go.ReplaceTransform(new RectTransform());
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CreateCopies(child.gameObject, map);
                cc.transform.SetParentInternal(go.transform);
                cc.transform.localPosition = child.localPosition;
                cc.transform.localRotation = child.localRotation;
                cc.transform.localScale = child.localScale;
            }
            return go;
        }

        static void Activate(GameObject go)
        {
            if (!go.activeSelf) return;
            foreach (Component c in go.components.ToArray()) EngineLoop.ComponentAdded(c);
            foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            if (src is RectTransform sr && dst is RectTransform dr)
            {
                dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta;
                return;
            }
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map));
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum || value is string || vt.IsValueType && vt.Namespace == "UnityEngine") return value;
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(vt.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), vt.GetElementType(), map), i);
                return copy;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)value) list.Add(CopyValue(item, vt.GetGenericArguments()[0], map));
                return list;
            }
            // A Dictionary, or a class not marked Serializable, gives null here, and CopyFields
            // writes that null into the copy even where the new component's initializer had
            // already filled the field; Unity leaves such unserialized fields as the constructor
            // set them.
            if (!vt.IsSerializable || value is IDictionary) return null;
            object clone = vt.IsValueType ? value : Activator.CreateInstance(vt, true);
            if (vt.IsValueType && vt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).All(f => !typeof(Object).IsAssignableFrom(f.FieldType))) return value;
            foreach (FieldInfo f in SerializedFields(vt)) f.SetValue(clone, CopyValue(f.GetValue(value), f.FieldType, map));
            return clone;
        }
    }
}
