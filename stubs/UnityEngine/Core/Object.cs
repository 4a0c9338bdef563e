// Stands in for UnityEngine.Object: name, fake null (destroyed objects == null), deferred Destroy, Instantiate (deep clone), DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;

        int m_InstanceID = Interlocked.Increment(ref s_NextId);
        internal string m_Name = "";
        internal bool m_Destroyed;    // gone: compares equal to null
        internal bool m_Destroying;   // in its destroy, between OnDisable and the end

        /// <summary>A component's name is its GameObject's.</summary>
        public string name { get => NameHolder.m_Name; set => NameHolder.m_Name = value; }

        internal virtual Object NameHolder => this;

        public int GetInstanceID() => m_InstanceID;

        public override int GetHashCode() => m_InstanceID;

        public override bool Equals(object other) => (other == null || other is Object) && Compare(this, other as Object);

        public override string ToString() => m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";

        static bool Compare(Object a, Object b)
        {
            if (a is null && b is null) return true;
            if (b is null) return a.m_Destroyed;
            if (a is null) return b.m_Destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y) => Compare(x, y);

        public static bool operator !=(Object x, Object y) => !Compare(x, y);

        public static implicit operator bool(Object exists) => !Compare(exists, null);

        /// <summary>Deferred to the end of the frame (or t seconds of game time later), as in Unity.</summary>
        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        /// <summary>Keeps the target's root object when SceneManager loads another scene.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null) return;
            if (go.transform.m_Parent is not null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_Persistent = true;
        }

        public static Object Instantiate(Object original) => Clone(original, null);

        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent);

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        // Instantiate: a GameObject (or a component's GameObject) is copied with its whole hierarchy and
        // components; references inside the copied hierarchy point to the copies. Fields are copied as
        // Unity serializes them: on project scripts the public and [SerializeField] ones (values,
        // strings, engine objects, arrays/lists of those, [Serializable] classes); on engine components
        // all value, string and object fields (their events and lists stay fresh, as Unity keeps no
        // runtime listeners). Awake/OnEnable run after the copy, when the copy is active.
        static Object Clone(Object original, Transform parent)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.m_GameObject;
            if (src is null)
            {
                // An object that is not a GameObject or component is copied shallowly here, so
                // list, array and class fields stay shared with the original; Unity instead copies
                // its serialized fields into new values.
                Object copy = (Object)original.MemberwiseClone();
                copy.m_InstanceID = Interlocked.Increment(ref s_NextId);
                copy.m_Destroyed = copy.m_Destroying = false;
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(src, map);
            foreach (KeyValuePair<Object, Object> p in map)
                if (p.Key is Component c && !(c is Transform)) CopyFields(c, p.Value, c.GetType(), map, 0);
            root.m_Name = src.m_Name + "(Clone)";
            if (parent is not null && !parent.m_Destroyed) parent.AddChild(root.m_Transform);
            else Engine.roots.Add(root);
            foreach (Object o in map.Values)
                if (o is Behaviour b) Engine.Register(b);
            Engine.RefreshTree(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject dst = new GameObject(src.m_Name, false) { m_ActiveSelf = src.m_ActiveSelf, layer = src.layer, tag = src.tag };
            map[src] = dst;
            map[src.m_Transform] = dst.m_Transform;
            dst.m_Transform.CopyFrom(src.m_Transform);
            foreach (Component c in src.m_Components)
            {
                if (c is Transform) continue;
                Component n = dst.CreateComponent(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
                map[c] = n;
            }
            foreach (Transform child in src.m_Transform.m_Children)
                dst.m_Transform.AddChild(CloneTree(child.m_GameObject, map).m_Transform);
            return dst;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (CopyValue(f.GetValue(src), f.FieldType, engine, map, depth, out object v)) f.SetValue(dst, v);
                }
            }
        }

        static bool CopyValue(object v, Type fieldType, bool engine, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            // A null field of a [Serializable] class type is not copied here, so the copy keeps
            // whatever value its own initializer gave; Unity's serializer does not keep such
            // fields null and gives them a new instance.
            if (v == null) return typeof(Object).IsAssignableFrom(fieldType) || fieldType == typeof(string);
            if (v is Object o)
            {
                if (map.TryGetValue(o, out Object mapped)) result = mapped;
                return true;
            }
            Type vt = v.GetType();
            if (vt.IsValueType || v is string) return true;
            if (engine || depth > 7 || v is Delegate) return false;
            if (v is Array a)
            {
                Type et = vt.GetElementType();
                Array n = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++)
                    if (CopyValue(a.GetValue(i), et, false, map, depth + 1, out object e)) n.SetValue(e, i);
                result = n;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = vt.GetGenericArguments()[0];
                IList n = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)v)
                    n.Add(CopyValue(item, et, false, map, depth + 1, out object e) ? e : null);
                result = n;
                return true;
            }
            if (!vt.IsDefined(typeof(SerializableAttribute), false) || vt.IsAbstract || vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return false;
            object copy = Activator.CreateInstance(vt, true);
            CopyFields(v, copy, vt, map, depth + 1);
            result = copy;
            return true;
        }
    }

    /// <summary>Unity's field attribute; src also puts it on classes, so it is allowed everywhere.</summary>
    public sealed class SerializeField : Attribute { }
}
