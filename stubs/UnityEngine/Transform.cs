// Unity engine stand-in: Transform (parent and children, positions) and RectTransform (anchors, size,
// rect), without rotation and without a layout engine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;

        internal readonly List<Transform> children = new List<Transform>();

        [SerializeField]
        private Vector3 m_LocalPosition;

        [SerializeField]
        private Vector3 m_LocalScale = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return this.parentTransform; }
            set { this.SetParent(value); }
        }

        public int childCount
        {
            get { return this.children.Count; }
        }

        public virtual Vector3 localPosition
        {
            get { return this.m_LocalPosition; }
            set { this.m_LocalPosition = value; }
        }

        public Vector3 localScale
        {
            get { return this.m_LocalScale; }
            set { this.m_LocalScale = value; }
        }

        /// <summary>
        /// Internal in this stub, while Unity exposes lossyScale as a public read-only property.
        /// The value here is only the product of the local scales up the chain, since the stub has
        /// no rotation.
        /// </summary>
        internal Vector3 lossyScale
        {
            get
            {
                Vector3 scale = this.m_LocalScale;
                return (object)this.parentTransform == null ? scale : Vector3.Scale(this.parentTransform.lossyScale, scale);
            }
        }

        /// <summary>
        /// World position: the parent's position plus the local position scaled by the parents.
        /// </summary>
        public Vector3 position
        {
            get
            {
                if ((object)this.parentTransform == null)
                {
                    return this.localPosition;
                }
                return this.parentTransform.position + Vector3.Scale(this.parentTransform.lossyScale, this.localPosition);
            }
            set
            {
                if ((object)this.parentTransform == null)
                {
                    this.localPosition = value;
                    return;
                }
                Vector3 scale = this.parentTransform.lossyScale;
                Vector3 offset = value - this.parentTransform.position;
                this.localPosition = new Vector3(Divide(offset.x, scale.x), Divide(offset.y, scale.y), Divide(offset.z, scale.z));
            }
        }

        private static float Divide(float value, float by)
        {
            return by == 0f ? 0f : value / by;
        }

        public void SetParent(Transform parent)
        {
            this.SetParent(parent, true);
        }

        /// <summary>
        /// worldPositionStays keeps the world position and scale; otherwise the local values stay.
        /// The new child goes last; the active state of the moved hierarchy is brought up to date.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            for (Transform up = parent; (object)up != null; up = up.parentTransform)
            {
                if (ReferenceEquals(up, this))
                {
                    Debug.LogError("Cannot make a transform a child of itself or of its own children.");
                    return;
                }
            }
            Vector3 worldPosition = this.position;
            Vector3 worldScale = this.lossyScale;
            if ((object)this.parentTransform != null)
            {
                this.parentTransform.children.Remove(this);
            }
            this.parentTransform = parent;
            if ((object)parent != null)
            {
                parent.children.Add(this);
            }
            if (worldPositionStays)
            {
                Vector3 parentScale = (object)parent == null ? Vector3.one : parent.lossyScale;
                this.m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
                this.position = worldPosition;
            }
            PlayerLoop.Refresh(this.owner);
        }

        public Transform GetChild(int index)
        {
            return this.children[index];
        }

        /// <summary>
        /// A direct child by name, or a path of names such as "Content/Title".
        /// </summary>
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.owner.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public Transform FindChild(string name)
        {
            return this.Find(name);
        }

        public int GetSiblingIndex()
        {
            return (object)this.parentTransform == null ? 0 : this.parentTransform.children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            if ((object)this.parentTransform == null)
            {
                return;
            }
            List<Transform> siblings = this.parentTransform.children;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsFirstSibling()
        {
            this.SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            this.SetSiblingIndex(int.MaxValue);
        }

        /// <summary>
        /// The direct children, as they are when the loop starts.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // Unity's enumerator instead reads the live child list by index on each step, so
            // children added or removed during the loop change what it visits; this stub copies
            // the list first.
            return this.children.ToArray().GetEnumerator();
        }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField]
        private Vector2 m_AnchoredPosition;

        [SerializeField]
        private float m_PositionZ;

        [SerializeField]
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        [SerializeField]
        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);

        [SerializeField]
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);

        [SerializeField]
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return this.m_AnchoredPosition; }
            set { this.m_AnchoredPosition = value; }
        }

        public Vector2 sizeDelta
        {
            get { return this.m_SizeDelta; }
            set { this.m_SizeDelta = value; }
        }

        public Vector2 anchorMin
        {
            get { return this.m_AnchorMin; }
            set { this.m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return this.m_AnchorMax; }
            set { this.m_AnchorMax = value; }
        }

        public Vector2 pivot
        {
            get { return this.m_Pivot; }
            set { this.m_Pivot = value; }
        }

        /// <summary>
        /// Size is sizeDelta plus the parent's size times the anchor spread; the rect is placed
        /// around the pivot.
        /// </summary>
        public Rect rect
        {
            get
            {
                Vector2 parentSize = this.ParentRect().size;
                float width = this.m_SizeDelta.x + parentSize.x * (this.m_AnchorMax.x - this.m_AnchorMin.x);
                float height = this.m_SizeDelta.y + parentSize.y * (this.m_AnchorMax.y - this.m_AnchorMin.y);
                return new Rect(-this.m_Pivot.x * width, -this.m_Pivot.y * height, width, height);
            }
        }

        /// <summary>
        /// The local position is the anchored position moved to the anchor reference point inside
        /// the parent's rect.
        /// </summary>
        public override Vector3 localPosition
        {
            get
            {
                Vector2 reference = this.AnchorReference();
                return new Vector3(this.m_AnchoredPosition.x + reference.x, this.m_AnchoredPosition.y + reference.y, this.m_PositionZ);
            }
            set
            {
                Vector2 reference = this.AnchorReference();
                this.m_AnchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
                this.m_PositionZ = value.z;
            }
        }

        private Rect ParentRect()
        {
            RectTransform parentRect = this.parentTransform as RectTransform;
            return (object)parentRect == null ? new Rect(0f, 0f, 0f, 0f) : parentRect.rect;
        }

        private Vector2 AnchorReference()
        {
            Rect parentRect = this.ParentRect();
            return new Vector2(
                parentRect.x + parentRect.width * Mathf.Lerp(this.m_AnchorMin.x, this.m_AnchorMax.x, this.m_Pivot.x),
                parentRect.y + parentRect.height * Mathf.Lerp(this.m_AnchorMin.y, this.m_AnchorMax.y, this.m_Pivot.y));
        }
    }
}
