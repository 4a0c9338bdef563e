// Stands in for UnityEngine.GameObject: components, active state, tag/layer, Find (lenient: a missing path gives a blank placeholder), SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    /// <summary>
    /// Every GameObject's transform is a RectTransform (the UI needs one nearly everywhere, and a
    /// transform is never replaced). GetComponent of an engine component type (one declared in this
    /// assembly) that is not there adds it, as a prefab would hold it; a Rigidbody (the game adds its
    /// own where a body falls) and a project component are never added by themselves.
    /// </summary>
    public sealed class GameObject : Object
    {
        [ThreadStatic] internal static GameObject s_Constructing;   // the object a component being constructed goes on

        internal readonly List<Component> m_Components = new List<Component>();
        internal readonly Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;      // a root that is a loaded asset (Resources prefab): never active, no messages
        internal bool m_Persistent;   // a root kept by DontDestroyOnLoad

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }

        /// <summary>register: a new root of the scene; otherwise detached, in no scene (clones being built, assets,
        /// engine helpers that scene changes must not touch): still active unless m_IsAsset.</summary>
        internal GameObject(string name, bool register)
        {
            m_Name = name;
            m_Transform = (Transform)CreateComponent(typeof(RectTransform));
            if (register) Engine.roots.Add(this);
        }

        public Transform transform => m_Transform;

        public GameObject gameObject => this;

        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        public bool CompareTag(string tag) => this.tag == tag;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf || m_Destroyed) return false;
                Transform p = m_Transform.m_Parent;
                return p is not null ? p.m_GameObject.activeInHierarchy : !m_IsAsset;
            }
        }

        /// <summary>Fires Awake (first time), OnEnable and OnDisable on the objects whose activeInHierarchy changes.</summary>
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (was != activeInHierarchy) Engine.RefreshTree(this);
        }

        internal Component CreateComponent(Type type)
        {
            GameObject prev = s_Constructing;
            s_Constructing = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            finally { s_Constructing = prev; }
            c.m_GameObject = this;
            m_Components.Add(c);
            return c;
        }

        /// <summary>Awake and OnEnable run at once when the object is active.</summary>
        public Component AddComponent(Type componentType)
        {
            if (componentType == null || componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType)) return m_Transform;
            Component c = CreateComponent(componentType);
            if (c is Behaviour b)
            {
                Engine.Register(b);
                Engine.Refresh(b);
            }
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            return Engine.IsEngineComponent(type) && type != typeof(Rigidbody) ? AddComponent(type) : null;
        }

        public T GetComponent<T>() => GetComponent(typeof(T)) is T t ? t : default;

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        /// <summary>This object first, then its children depth-first; an engine component found nowhere is added here.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components)
                if (c is T t) list.Add(t);
            foreach (Transform child in go.m_Transform.m_Children) Collect(child.m_GameObject, includeInactive, list);
        }

        /// <summary>Calls methodName (with value when it takes one argument) on every script of this active object.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (Component c in m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                    var m = Engine.FindMethod(c.GetType(), methodName, 1);
                    if (m != null) Engine.Call(m, c, value);
                    else if ((m = Engine.FindMethod(c.GetType(), methodName, 0)) != null) Engine.Call(m, c);
                    received |= m != null;
                }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// An active object by name, or by path ("a/b/c", a leading '/' for a root). When there is none,
        /// a blank placeholder is made at that path (under the first active object named as the path's
        /// first part, else as a new root), so objects wired by name work without scenes.
        /// </summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rootOnly = name[0] == '/';
            string[] parts = name.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            foreach (GameObject r in Engine.roots.ToArray())
            {
                Transform hit = Search(r.m_Transform, parts, !rootOnly);
                if (hit is not null) return hit.m_GameObject;
            }
            GameObject first = null;
            foreach (GameObject r in Engine.roots.ToArray())
                if ((first = Search(r.m_Transform, new[] { parts[0] }, !rootOnly)?.m_GameObject) is not null) break;
            first ??= new GameObject(parts[0]);
            return parts.Length == 1 ? first : first.m_Transform.Find(string.Join("/", parts, 1, parts.Length - 1)).m_GameObject;
        }

        static Transform Search(Transform t, string[] parts, bool deep)
        {
            if (!t.m_GameObject.activeInHierarchy) return null;
            if (t.m_GameObject.m_Name == parts[0])
            {
                Transform c = t;
                for (int i = 1; i < parts.Length && c is not null; i++)
                    c = c.m_Children.Find(x => x.m_GameObject.m_Name == parts[i] && x.m_GameObject.activeInHierarchy);
                if (c is not null) return c;
            }
            if (deep)
                foreach (Transform child in t.m_Children)
                {
                    Transform hit = Search(child, parts, true);
                    if (hit is not null) return hit;
                }
            return null;
        }

        /// <summary>The first active object with the tag, or null.</summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject r in Engine.roots.ToArray()) CollectTagged(r, tag, list);
            return list.ToArray();
        }

        static void CollectTagged(GameObject go, string tag, List<GameObject> list)
        {
            if (!go.activeInHierarchy) return;
            if (go.tag == tag) list.Add(go);
            foreach (Transform child in go.m_Transform.m_Children) CollectTagged(child.m_GameObject, tag, list);
        }
    }
}
