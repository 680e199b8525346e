// Unity engine stand-in: the UI components (UnityEngine.UI), UnityEvent (UnityEngine.Events),
// UIBehaviour (UnityEngine.EventSystems) and the SceneManagement namespace. They keep the values the
// code sets and reads back; there is no rendering, no layout and no event system (a click is
// button.onClick.Invoke()).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Only position, colour and the first UV set are kept; Unity's UIVertex also has a normal, a
    /// tangent and further UV channels.
    /// </summary>
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Empty in this stub, unlike Unity's SceneManager, which loads and queries scenes through
    /// methods such as LoadScene and GetActiveScene.
    /// </summary>
    public static class SceneManager
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<UnityAction> listeners = new List<UnityAction>();

        public void RemoveAllListeners()
        {
            this.listeners.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            this.listeners.Add(call);
        }

        /// <summary>
        /// Calls the listeners in the order they were added.
        /// </summary>
        public void Invoke()
        {
            foreach (UnityAction listener in this.listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return this.isActiveAndEnabled;
        }

        protected virtual void OnDidApplyAnimationProperties()
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<UIVertex> _vertices = new List<UIVertex>();
        private readonly List<int> _indices = new List<int>();

        public int currentVertCount
        {
            get { return this._vertices.Count; }
        }

        public void Clear()
        {
            this._vertices.Clear();
            this._indices.Clear();
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = this._vertices[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            this._vertices[i] = vertex;
        }

        public void AddUIVertexStream(List<UIVertex> verts, List<int> indices)
        {
            int offset = this._vertices.Count;
            this._vertices.AddRange(verts);
            foreach (int index in indices)
            {
                this._indices.Add(index + offset);
            }
        }

        /// <summary>
        /// One vertex per triangle corner.
        /// </summary>
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int index in this._indices)
            {
                stream.Add(this._vertices[index]);
            }
        }
    }

    /// <summary>
    /// Nothing is drawn, so the engine never asks for a mesh; OnPopulateMesh runs only when code
    /// calls it.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return this.m_Color; }
            set { this.m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get { return this.GetComponent<RectTransform>(); }
        }

        /// <summary>
        /// An empty body here; in Unity this marks the graphic for a rebuild, after which its mesh
        /// is regenerated through OnPopulateMesh.
        /// </summary>
        public virtual void SetVerticesDirty()
        {
        }

        /// <summary>
        /// An empty body here, unlike Unity, where it builds the mesh by calling OnPopulateMesh and
        /// then each mesh effect's ModifyMesh.
        /// </summary>
        protected virtual void UpdateGeometry()
        {
        }

        /// <summary>
        /// The rect as a quad: bottom-left, top-left, top-right, bottom-right.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            List<UIVertex> quad = new List<UIVertex>();
            foreach (Vector3 corner in this.Corners())
            {
                // uv0 is left at zero here; Unity's default quad gives the corners UVs (0,0),
                // (0,1), (1,1) and (1,0) in the same order.
                quad.Add(new UIVertex { position = corner, color = this.color });
            }
            vh.AddUIVertexStream(quad, new List<int> { 0, 1, 2, 2, 3, 0 });
        }

        [Obsolete("Use OnPopulateMesh(VertexHelper vh) instead.")]
        protected virtual void OnPopulateMesh(Mesh m)
        {
            m.vertices = this.Corners();
            m.triangles = new[] { 0, 1, 2, 2, 3, 0 };
        }

        private Vector3[] Corners()
        {
            Rect r = this.rectTransform.rect;
            return new[]
            {
                new Vector3(r.x, r.y, 0f), new Vector3(r.x, r.y + r.height, 0f),
                new Vector3(r.x + r.width, r.y + r.height, 0f), new Vector3(r.x + r.width, r.y, 0f)
            };
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return this.m_Sprite; }
            set { this.m_Sprite = value; }
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string m_Text = string.Empty;

        [SerializeField]
        private Font m_Font;

        [SerializeField]
        private TextAnchor m_Alignment;

        [SerializeField]
        private int m_FontSize = 14;

        [SerializeField]
        private bool m_BestFit;

        public virtual string text
        {
            get { return this.m_Text; }
            set { this.m_Text = value ?? string.Empty; }
        }

        public Font font
        {
            get { return this.m_Font; }
            set { this.m_Font = value; }
        }

        public TextAnchor alignment
        {
            get { return this.m_Alignment; }
            set { this.m_Alignment = value; }
        }

        public int fontSize
        {
            get { return this.m_FontSize; }
            set { this.m_FontSize = value; }
        }

        public bool resizeTextForBestFit
        {
            get { return this.m_BestFit; }
            set { this.m_BestFit = value; }
        }
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }

        public Color highlightedColor { get; set; }

        public Color pressedColor { get; set; }

        public Color disabledColor { get; set; }

        public float colorMultiplier { get; set; }

        public float fadeDuration { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        [SerializeField]
        private bool m_Interactable = true;

        [SerializeField]
        private Transition m_Transition = Transition.ColorTint;

        [SerializeField]
        private ColorBlock m_Colors = new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
            pressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1f),
            disabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5019608f),
            colorMultiplier = 1f,
            fadeDuration = 0.1f
        };

        [SerializeField]
        private Graphic m_TargetGraphic;

        public bool interactable
        {
            get { return this.m_Interactable; }
            set { this.m_Interactable = value; }
        }

        public Transition transition
        {
            get { return this.m_Transition; }
            set { this.m_Transition = value; }
        }

        public ColorBlock colors
        {
            get { return this.m_Colors; }
            set { this.m_Colors = value; }
        }

        public Graphic targetGraphic
        {
            get { return this.m_TargetGraphic; }
            set { this.m_TargetGraphic = value; }
        }

        /// <summary>
        /// interactable, and no CanvasGroup above (up to one that ignores its parents) forbids it.
        /// </summary>
        public virtual bool IsInteractable()
        {
            if (!this.m_Interactable)
            {
                return false;
            }
            for (Transform t = this.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return this.m_OnClick; }
            set { this.m_OnClick = value; }
        }
    }

    public class Slider : Selectable
    {
        [SerializeField]
        private float m_Value;

        /// <summary>
        /// Kept within [0, 1].
        /// </summary>
        public virtual float value
        {
            get { return this.m_Value; }
            // Unity clamps to minValue..maxValue, which default to 0 and 1, and rounds when
            // wholeNumbers is set; this stub has neither setting and raises no onValueChanged
            // event when the value changes, unlike Unity.
            set { this.m_Value = Mathf.Clamp01(value); }
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField]
        private float m_Value;

        public float value
        {
            get { return this.m_Value; }
            // Unity's Scrollbar invokes onValueChanged when the value is set; this stub has no
            // such event and only stores the clamped value.
            set { this.m_Value = Mathf.Clamp01(value); }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField]
        private RectOffset m_Padding = new RectOffset();

        public RectOffset padding
        {
            get { return this.m_Padding; }
            set { this.m_Padding = value; }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField]
        private float m_Spacing;

        public float spacing
        {
            get { return this.m_Spacing; }
            set { this.m_Spacing = value; }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField]
        private Vector2 m_CellSize = new Vector2(100f, 100f);

        [SerializeField]
        private Vector2 m_Spacing;

        public Vector2 cellSize
        {
            get { return this.m_CellSize; }
            set { this.m_CellSize = value; }
        }

        public Vector2 spacing
        {
            get { return this.m_Spacing; }
            set { this.m_Spacing = value; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        [SerializeField]
        private bool m_IgnoreLayout;

        [SerializeField]
        private float m_MinWidth = -1f;

        [SerializeField]
        private float m_MinHeight = -1f;

        public bool ignoreLayout
        {
            get { return this.m_IgnoreLayout; }
            set { this.m_IgnoreLayout = value; }
        }

        public float minWidth
        {
            get { return this.m_MinWidth; }
            set { this.m_MinWidth = value; }
        }

        public float minHeight
        {
            get { return this.m_MinHeight; }
            set { this.m_MinHeight = value; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        [SerializeField]
        private FitMode m_HorizontalFit;

        [SerializeField]
        private FitMode m_VerticalFit;

        public FitMode horizontalFit
        {
            get { return this.m_HorizontalFit; }
            set { this.m_HorizontalFit = value; }
        }

        public FitMode verticalFit
        {
            get { return this.m_VerticalFit; }
            set { this.m_VerticalFit = value; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField]
        private RectTransform m_Content;

        [SerializeField]
        private bool m_Horizontal = true;

        [SerializeField]
        private bool m_Vertical = true;

        [SerializeField]
        private Scrollbar m_VerticalScrollbar;

        public RectTransform content
        {
            get { return this.m_Content; }
            set { this.m_Content = value; }
        }

        public bool horizontal
        {
            get { return this.m_Horizontal; }
            set { this.m_Horizontal = value; }
        }

        public bool vertical
        {
            get { return this.m_Vertical; }
            set { this.m_Vertical = value; }
        }

        public Scrollbar verticalScrollbar
        {
            get { return this.m_VerticalScrollbar; }
            set { this.m_VerticalScrollbar = value; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Mask : UIBehaviour
    {
        [SerializeField]
        private bool m_ShowMaskGraphic = true;

        public bool showMaskGraphic
        {
            get { return this.m_ShowMaskGraphic; }
            set { this.m_ShowMaskGraphic = value; }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic
        {
            get { return this.GetComponent<Graphic>(); }
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Only MiddleCenter is named here; Unity's TextAnchor has nine members, from UpperLeft = 0 to
    /// LowerRight = 8, so Text's default alignment of 0 is UpperLeft there.
    /// </summary>
    public enum TextAnchor
    {
        MiddleCenter = 4
    }
}
