// Stands in for UnityEngine.Transform and RectTransform: the hierarchy (lenient Find/GetChild make blank placeholders), local and world position/rotation/scale, UI rect values.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        protected Transform() { }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }

        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }

        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 localEulerAngles { get => Norm(m_LocalRotation).eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent is null ? Norm(m_LocalRotation) : m_Parent.rotation * Norm(m_LocalRotation);
            set => m_LocalRotation = m_Parent is null ? value : Inverse(m_Parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_LocalPosition + Norm(m_LocalRotation) * Vector3.Scale(m_LocalScale, p);
            return m_Parent is null ? v : m_Parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_Parent is not null) p = m_Parent.InverseTransformPoint(p);
            Vector3 v = Inverse(Norm(m_LocalRotation)) * (p - m_LocalPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        // A zero quaternion (src sets new Quaternion(0,0,0,0)) counts as no rotation.
        static Quaternion Norm(Quaternion q)
        {
            float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return n < 1e-6f ? Quaternion.identity : new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public Transform parent { get => m_Parent; set => SetParent(value, true); }

        public Transform root => m_Parent is null ? this : m_Parent.root;

        public int childCount => m_Children.Count;

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>Makes this the parent's last child (or a scene root); fires OnEnable/OnDisable when activeInHierarchy changes.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent is not null && parent.m_Destroyed) parent = null;
            if (ReferenceEquals(parent, m_Parent)) return;
            for (Transform a = parent; a is not null; a = a.m_Parent)
                if (ReferenceEquals(a, this))
                {
                    Debug.LogError("SetParent: " + name + " cannot be a child of itself or of its children.");
                    return;
                }
            GameObject go = m_GameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 p = position, s = lossyScale;
            Quaternion r = rotation;
            GameObject oldRoot = root.m_GameObject;
            Detach();
            if (parent is not null) parent.AddChild(this);
            else
            {
                go.m_IsAsset = oldRoot.m_IsAsset;
                go.m_Persistent = oldRoot.m_Persistent;
                Engine.roots.Add(go);
            }
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
                Vector3 ps = parent is null ? Vector3.one : parent.lossyScale;
                m_LocalScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
            }
            if (wasActive != go.activeInHierarchy) Engine.RefreshTree(go);
        }

        /// <summary>Makes every child a scene root.</summary>
        public void DetachChildren()
        {
            foreach (Transform child in m_Children.ToArray()) child.SetParent(null);
        }

        /// <summary>Links child as the last child, no messages (the caller sends them).</summary>
        internal void AddChild(Transform child)
        {
            child.m_Parent = this;
            m_Children.Add(child);
            child.m_GameObject.m_Persistent = false;
        }

        internal void Detach()
        {
            if (m_Parent is not null) m_Parent.m_Children.Remove(this);
            else Engine.roots.Remove(m_GameObject);
            m_Parent = null;
        }

        public int GetSiblingIndex() => m_Parent is not null ? m_Parent.m_Children.IndexOf(this) : Engine.roots.IndexOf(m_GameObject);

        public void SetSiblingIndex(int index)
        {
            if (m_Parent is not null) Move(m_Parent.m_Children, this, index);
            else Move(Engine.roots, m_GameObject, index);
        }

        static void Move<T>(List<T> list, T item, int index)
        {
            if (!list.Remove(item)) return;
            list.Insert(Math.Clamp(index, 0, list.Count), item);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>
        /// The object at a path of child names ("a/b/c"), inactive ones too. A missing part is made
        /// as a blank active child of that name, so windows wired by name work without prefabs.
        /// </summary>
        public Transform Find(string n)
        {
            if (n == null) throw new ArgumentNullException(nameof(n), "Name cannot be null");
            Transform t = this;
            string[] parts = n.Split('/');
            foreach (string part in parts)
            {
                if (part.Length == 0) continue;
                Transform c = t.m_Children.Find(x => x.m_GameObject.m_Name == part);
                if (c is null)
                {
                    // A single name that stands deeper down is a real miss: callers then search depth-first
                    // (UnityHelper.FindChildNode). A longer path names its place, so its missing parts are made.
                    if (parts.Length == 1 && t.HasDescendant(part)) return null;
                    // Unity's Transform.Find returns null whenever a part is missing; this stub
                    // instead creates the missing part as a new child and keeps walking. The new
                    // child gets the searched-for name and is placed with worldPositionStays
                    // false, so its local values stay at their defaults. As a result, a path of
                    // two or more parts never gives null here.
                    c = new GameObject(part).m_Transform;
                    c.SetParent(t, false);
                }
                t = c;
            }
            return t;
        }

        private bool HasDescendant(string n)
        {
            foreach (Transform c in m_Children)
                if (c.m_GameObject.m_Name == n || c.HasDescendant(n)) return true;
            return false;
        }

        /// <summary>Leniently, an index past the last child adds blank children (named by index) up to it.</summary>
        public Transform GetChild(int index)
        {
            // Only a negative index throws here, whereas Unity throws for any index outside
            // 0..childCount-1. An index at or past childCount instead adds blank children until
            // the index exists. For example, with 2 children, GetChild(4) adds children named "2",
            // "3" and "4" and returns the last one.
            if (index < 0) throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            while (m_Children.Count <= index) new GameObject(m_Children.Count.ToString()).m_Transform.SetParent(this, false);
            return m_Children[index];
        }

        /// <summary>Live by index, as in Unity: children moved away while enumerating are skipped.</summary>
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_Children.Count; i++) yield return m_Children[i];
        }

        internal virtual void CopyFrom(Transform src)
        {
            m_LocalPosition = src.m_LocalPosition;
            m_LocalRotation = src.m_LocalRotation;
            m_LocalScale = src.m_LocalScale;
        }
    }

    /// <summary>
    /// Layout is not computed: anchoredPosition is localPosition's x/y, and rect is sizeDelta (plus the
    /// parent's size times the anchor spread) around the pivot.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        public enum Axis { Horizontal = 0, Vertical = 1 }

        RectTransform() { }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }

        public Rect rect
        {
            get
            {
                Rect pr = m_Parent is RectTransform p ? p.rect : new Rect(0f, 0f, Screen.width, Screen.height);
                float w = pr.width * (anchorMax.x - anchorMin.x) + sizeDelta.x;
                float h = pr.height * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        }

        /// <summary>As Unity: anchors to that edge of the parent, size along its axis, inset from the edge.</summary>
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            bool vertical = edge == Edge.Top || edge == Edge.Bottom;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchor = end ? 1f : 0f;
            float piv = vertical ? pivot.y : pivot.x;
            float pos = end ? -inset - size * (1f - piv) : inset + size * piv;
            if (vertical)
            {
                anchorMin = new Vector2(anchorMin.x, anchor);
                anchorMax = new Vector2(anchorMax.x, anchor);
                sizeDelta = new Vector2(sizeDelta.x, size);
                anchoredPosition = new Vector2(anchoredPosition.x, pos);
            }
            else
            {
                anchorMin = new Vector2(anchor, anchorMin.y);
                anchorMax = new Vector2(anchor, anchorMax.y);
                sizeDelta = new Vector2(size, sizeDelta.y);
                anchoredPosition = new Vector2(pos, anchoredPosition.y);
            }
        }

        internal override void CopyFrom(Transform src)
        {
            base.CopyFrom(src);
            if (src is RectTransform r)
            {
                anchorMin = r.anchorMin;
                anchorMax = r.anchorMax;
                sizeDelta = r.sizeDelta;
                pivot = r.pivot;
            }
        }
    }
}
