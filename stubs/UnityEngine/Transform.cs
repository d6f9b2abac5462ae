// Stand-in for Unity's Transform and RectTransform: parents, children with sibling order, local and world
// position / rotation / scale. World position is the parents' positions and scales added up (rotation of a
// parent does not move its children); anchoredPosition is the local x and y. Nothing is laid out or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal RectTransform m_Parent;
        internal readonly List<RectTransform> m_Children = new List<RectTransform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];

        public Vector3 lossyScale => m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);
        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.position + Vector3.Scale(m_Parent.lossyScale, localPosition); }
            set
            {
                if (m_Parent == null) { localPosition = value; return; }
                Vector3 s = m_Parent.lossyScale, d = value - m_Parent.position;
                localPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        public Quaternion rotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            // an object can't go under its own child
            for (var q = parent; q != null; q = q.m_Parent) if (q == this) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            var wasActive = gameObject.activeInHierarchy;
            var before = Host.ActiveBehaviours(gameObject);
            // The casts let only a RectTransform be re-parented: a plain Transform throws
            // InvalidCastException here, while Unity accepts any Transform.
            if (m_Parent != null) m_Parent.m_Children.Remove((RectTransform)this);
            else Host.s_Roots.Remove((RectTransform)this);
            m_Parent = (RectTransform)parent;
            if (m_Parent != null) m_Parent.m_Children.Add((RectTransform)this);
            else if (!gameObject.m_Asset) Host.s_Roots.Add((RectTransform)this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (gameObject.m_Asset) return;
            if (!wasActive && gameObject.activeInHierarchy) Host.Wake(gameObject);
            else if (wasActive && !gameObject.activeInHierarchy) foreach (var b in before) Host.Disable(b);
        }

        List<RectTransform> Siblings => m_Parent != null ? m_Parent.m_Children : Host.s_Roots;
        public int GetSiblingIndex() => Siblings.IndexOf((RectTransform)this);
        public void SetSiblingIndex(int index)
        {
            var s = Siblings;
            s.Remove((RectTransform)this);
            s.Insert(System.Math.Max(0, System.Math.Min(index, s.Count)), (RectTransform)this);
        }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        /// <summary>
        /// The rect is always centred on the pivot and ignores anchors, unlike Unity, where it
        /// depends on the pivot and on the anchors.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
