// Stand-in for Unity's Instantiate: clones a GameObject with its children and components;
// references inside the original point to the matching clones. Game scripts get their
// serialized fields copied (public or [SerializeField]); engine components all their state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldSpace = false)
        {
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>(), true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            Engine.building++;
            GameObject clone;
            try
            {
                clone = CloneTree(source, map);
                clone.name = source.name + "(Clone)";
                foreach (var pair in map.ToList())
                    if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map, c.GetType().Assembly == typeof(Object).Assembly);
                if (parent != null) clone.transform.SetParent(parent, worldSpace);
                if (position.HasValue) clone.transform.position = position.Value;
                if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            }
            finally { Engine.building--; }
            Engine.Activate(clone);
            return original is GameObject ? clone : (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, source.transform.GetType()) { tag = source.tag, layer = source.layer, active = source.active };
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components.Skip(1))
                map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (Transform child in source.transform)
            {
                var copy = CloneTree(child.gameObject, map);
                copy.transform.parentTransform = go.transform;
                go.transform.children.Add(copy.transform);
            }
            return go;
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        static void CopyFields(object from, object to, Dictionary<object, object> map, bool all)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (t == typeof(Component) || t == typeof(Transform) && f.Name == "children" || t == typeof(Transform) && f.Name == "parentTransform") continue;
                    if (t == typeof(MonoBehaviour) || !(all || t.Assembly == typeof(Object).Assembly) && !Serialized(f)) continue;
                    if (t.Assembly == typeof(Object).Assembly && f.IsInitOnly && !(f.GetValue(from) is ICloneableState)) continue;
                    f.SetValue(to, Copy(f.GetValue(from), map));
                }
        }

        static object Copy(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case string _: return value;
                // Delegate fields come out null here, while Unity does not serialize delegates, so
                // its clone keeps whatever the new script's own initializer set.
                case Delegate _: return null;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType:
                    var l = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) l.Add(Copy(item, map));
                    return l;
                case ICloneableState s: return s.CloneState(x => Copy(x, map));
            }
            var type = value.GetType();
            // A value whose type lacks [Serializable] is carried over as is here, a class by
            // reference; Unity does not serialize such types, so its clone keeps the field's
            // initial value instead.
            if (type.IsPrimitive || type.IsEnum || !type.IsDefined(typeof(SerializableAttribute), false) || type.Namespace == "System") return value;
            var copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map, true);
            return copy;
        }
    }

    // Engine state (events, controllers) that a clone must copy with its references remapped.
    internal interface ICloneableState
    {
        object CloneState(Func<object, object> remap);
    }
}
