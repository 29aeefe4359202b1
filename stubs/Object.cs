// Stand-in for UnityEngine's Object: names, "fake null" for destroyed objects, Instantiate, Destroy, FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal string m_Name;
        internal bool dead;

        public string name
        {
            get { return this is Component c ? c.go.m_Name : m_Name; }
            set { if (this is Component c) c.go.m_Name = value; else m_Name = value; }
        }

        internal static bool IsNull(Object o) => o is null || o.dead;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) { if (!IsNull(obj)) Engine.Destroy(obj); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            // Only components are searched, so T = GameObject gives an empty array here, while
            // Unity also returns active GameObjects.
            foreach (Component c in Engine.components) if (c is T t && c.go.activeInHierarchy) found.Add(t);
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            Transform t = Root(original).transform;
            return Instantiate(original, t.position, t.rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject src = Root(original), root = Copy(src, map);
            root.m_Name = src.m_Name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            root.transform.Link(parent);
            root.transform.position = position;
            root.transform.rotation = rotation;
            Engine.Refresh(root);
            return (T)map[original];
        }

        static GameObject Root(Object o) => o as GameObject ?? ((Component)o).go;

        static GameObject Copy(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.m_Name) { layer = src.layer, tag = src.tag, self = src.self };
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (Component c in src.components) if (!(c is Transform)) map[c] = g.AddRaw(c.GetType());
            foreach (Transform child in src.transform.children)
            {
                Transform t = Copy(child.go, map).transform;
                t.Link(g.transform);
                t.localPosition = child.localPosition;
                t.localRotation = child.localRotation;
            }
            return g;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).on = b.on;
            // Every declared instance field is copied, private and non-serialized ones included,
            // and reference types other than arrays and List<> stay shared; Unity's Instantiate
            // copies only serialized fields and duplicates serializable nested classes.
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, Remap(f.GetValue(from), map));
        }

        // references into the original hierarchy point into the clone; lists and arrays are copied
        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is Array a && a.Rank == 1)
            {
                a = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
                return a;
            }
            Type type = v?.GetType();
            if (v is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object e in list) copy.Add(Remap(e, map));
                return copy;
            }
            return v;
        }
    }
}
