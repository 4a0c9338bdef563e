// Stands in for UnityEngine.Component, Behaviour and MonoBehaviour: component access, enabled, coroutines, Invoke by name, print.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Component forwards tag, component lookup and SendMessage to its game object, and Behaviour's
    /// enabled setter passes each real change to Engine.Refresh. MonoBehaviour records each
    /// coroutine both in its own list and in the Engine's shared list, and runs each one at once to
    /// its first yield. Invoke queues a pending call on the Engine with a due time of the current
    /// game time plus the delay; CancelInvoke and IsInvoking find entries by matching the target
    /// reference.
    /// </summary>
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public Component() { m_GameObject = GameObject.s_Constructing; }

        internal override Object NameHolder => (Object)m_GameObject ?? this;

        public GameObject gameObject => m_GameObject;

        public Transform transform => m_GameObject?.m_Transform;

        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }

        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();

        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
            => m_GameObject.SendMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_Awoken;    // Awake has run
        internal bool m_OnState;   // OnEnable has run, without OnDisable since
        internal bool m_Started;   // Start has run

        /// <summary>Fires OnEnable/OnDisable when the object is active.</summary>
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.Refresh(this);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && m_GameObject is not null && m_GameObject.activeInHierarchy;
    }

    /// <summary>
    /// Coroutines stop when the object is deactivated or destroyed (not when the script is disabled);
    /// StartCoroutine on an inactive object logs Unity's error and starts nothing. StopCoroutine(string)
    /// stops only coroutines started by StartCoroutine(string), as in Unity. Invoke runs on game
    /// (scaled) time.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return Begin(routine, null);
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName, 1);
            object r = m != null ? Engine.Call(m, this, value)
                : (m = Engine.FindMethod(GetType(), methodName, 0)) != null ? Engine.Call(m, this) : null;
            if (m == null) Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return r is IEnumerator e ? Begin(e, methodName) : null;
        }

        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (m_GameObject is null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine, methodName);
            m_Coroutines.Add(c);
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine is not null && routine.m_Owner == this) routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
                if (c.m_Routine == routine) c.Stop();
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
                if (c.m_MethodName == methodName) c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_Coroutines.ToArray()) c.Stop();
        }

        /// <summary>Calls the parameterless method methodName (private too) after time seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            var m = Engine.FindMethod(GetType(), methodName, 0);
            if (m == null)
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
            else
                Engine.invokes.Add(new Engine.PendingInvoke { target = this, name = methodName, method = m, at = Time.s_Time + time });
        }

        public void CancelInvoke() => Engine.invokes.RemoveAll(i => ReferenceEquals(i.target, this));

        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => ReferenceEquals(i.target, this) && i.name == methodName);

        public bool IsInvoking() => Engine.invokes.Exists(i => ReferenceEquals(i.target, this));

        public bool IsInvoking(string methodName) => Engine.invokes.Exists(i => ReferenceEquals(i.target, this) && i.name == methodName);

        public static void print(object message) => Debug.Log(message);
    }
}
