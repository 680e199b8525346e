/*
 * Builds Unity UI hierarchies from code through one lazily created component. Begin pushes a
 * container GameObject onto a parent stack and nests it under the current top. The container can
 * carry a horizontal, vertical or grid layout group. End pops that container or drops the whole
 * stack. CreateButtonObject and CreateTextObject attach new elements to an explicit parent or,
 * when none is given, to the stack top, so without a parent argument they need an earlier Begin.
 * Callbacks registered with CreateActionOnUpdate run every frame from Update until ClearContents
 * empties the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using cyreno.Unity.Infrastructure.Extensions;
using UnityEngine.Events;

namespace Assets.Scripts.Common.Tools
{

    class AdvancedLayout : MonoBehaviour
    {
        /// <summary>
        /// Stack of open containers, with the last entry being where new elements go by default. It
        /// is null until the first Begin and becomes null again after End(true).
        /// </summary>
        private List<GameObject> _parentObjects;
        private List<UnityAction> _actionsOnUpdate;

        /// <summary>
        /// Indexes the last entry directly, so it throws if the stack is null or empty; every
        /// method that falls back to it needs an open Begin.
        /// </summary>
        private GameObject CurrentParent { get { return _parentObjects[_parentObjects.Count - 1]; } }

        private Sprite _defaultButtonSprite;

        public enum LayoutType
        {
            /// <summary>
            /// None makes AddLayoutComponent add nothing, so the container only groups its
            /// children.
            /// </summary>
            None, Horizontal, Vertical, Grid
        }

        private static AdvancedLayout _instance;
        /// <summary>
        /// The null test uses Unity's overloaded equality, so an instance whose GameObject was
        /// destroyed counts as null and a new one is created.
        /// </summary>
        public static AdvancedLayout Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = CreateAdvancedLayout();
                }
                return _instance;
            }
        }

        private static AdvancedLayout CreateAdvancedLayout()
        {
            var gameObject = new GameObject("AdvancedLayout");
            return gameObject.AddComponent<AdvancedLayout>();
        }

        /// <summary>
        /// Runs each registered action once per frame, in the order they were added.
        /// </summary>
        protected void Update()
        {
            if (_actionsOnUpdate != null)
            {
                foreach (var action in _actionsOnUpdate)
                {
                    action.Invoke();
                }
            }
        }


        #region Public Methods

        /// <summary>
        /// If no parentObj is given, a new GameObject named after label is created. A passed-in
        /// object still receives the layout component for layoutType.
        /// </summary>
        public void Begin(LayoutType layoutType, string label = "Layout", GameObject parentObj = null)
        {
            if (parentObj == null)
            {
                parentObj = new GameObject { name = label };
            }

            AddLayoutComponent(parentObj, layoutType);

            if (_parentObjects == null)
            {
                _parentObjects = new List<GameObject>();
            }

            // The first container stays where it is, while later ones are parented to the current
            // top with worldPositionStays false, so they keep local rather than world coordinates.
            if (_parentObjects.Count > 0)
            {
                parentObj.transform.SetParent(CurrentParent.transform, false);
            }

            _parentObjects.Add(parentObj);
        }

        /// <summary>
        /// isFinal throws away the whole stack so the next Begin starts a new root; otherwise only
        /// the top is popped, which throws when the stack is null or empty.
        /// </summary>
        public void End(bool isFinal = false)
        {
            if (isFinal)
            {
                _parentObjects = null;
            }
            else
            {
                _parentObjects.RemoveAt(_parentObjects.Count - 1);
            }
        }

        public Button CreateButtonObject(string labelText = "", UnityAction action = null, GameObject parentObj = null, 
                                         bool bestFitLabel = true, Color normalColor = default(Color), Color highlightedColor = default(Color))
        {
            GameObject newObj = new GameObject { name = labelText };
            Image image = newObj.AddComponent<Image>();
            image.color = Color.grey;
            Button button = newObj.AddComponent<Button>();
            if (action != null)
            {
                button.onClick.AddListener(action);
            }
            // Built as a new struct, so fields not set here, such as fadeDuration, stay at zero
            // and colour changes between states are instant.
            var colorBlock = new ColorBlock
            {
                normalColor = Color.grey,
                highlightedColor = Color.grey,
                disabledColor = Color.black,
                pressedColor = Color.white,
                colorMultiplier = 1f
            };

            // default(Color) is transparent black (0,0,0,0) and stands for "not given", so that
            // exact colour cannot be requested for either state.
            if (!normalColor.Equals(default(Color)))
            {
                colorBlock.normalColor = normalColor;
            }

            if (!highlightedColor.Equals(default(Color)))
            {
                colorBlock.highlightedColor = highlightedColor;
            }

            button.colors = colorBlock;

            // Gives the button a 50 by 50 minimum size and its own horizontal layout group, which
            // arranges the label created next.
            LayoutElement layoutElement = newObj.AddComponent<LayoutElement>();
            layoutElement.minHeight = 50;
            layoutElement.minWidth = 50;
            newObj.AddComponent<HorizontalLayoutGroup>();

            // The button itself is passed as the parent, so the label never depends on the stack.
            CreateTextObject(labelText, newObj, TextAnchor.MiddleCenter, null, 30, bestFitLabel);

            // Without an explicit parent the button goes under the stack top.
            if (parentObj == null)
            {
                parentObj = CurrentParent;
            }

            newObj.transform.SetParent(parentObj.transform, false);

            // After parenting, the world z position is moved 10 units lower.
            Vector3 tempPos = newObj.transform.position;
            tempPos.z -= 10;
            newObj.transform.position = tempPos;

            return button;
        }

        public Text CreateTextObject(string labelText = "Text", GameObject parentObj = null,
                                     TextAnchor allignment = TextAnchor.MiddleCenter, GameObject scrollbar = null,
                                     int fontSize = 30, bool bestFit = true)
        {
            GameObject newObj = new GameObject { name = labelText };

            // An empty label still produces a GameObject named "Text", while the Text component
            // shows the empty string.
            if (labelText.IsNullOrEmpty())
            {
                newObj.name = "Text";
            }

            Text text = newObj.AddComponent<Text>();
            text.text = labelText;
            text.font = (Font)Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
            text.alignment = allignment;
            text.fontSize = fontSize;
            text.resizeTextForBestFit = bestFit;

            // Turning off raycast blocking lets clicks on a label reach the button underneath it.
            CanvasGroup canvasGroup = newObj.AddComponent<CanvasGroup>();
            canvasGroup.blocksRaycasts = false;
            canvasGroup.interactable = false;

            if (parentObj == null)
            {
                parentObj = CurrentParent;
            }

            // A scrollbar prefab turns the parent into a vertical scroll view. The text grows to
            // its preferred height and becomes the ScrollRect content. A copy of the prefab,
            // excluded from layout, becomes the vertical scrollbar. An Image and a Mask on the
            // parent clip the text.
            if (scrollbar != null)
            {
                ContentSizeFitter contentStizeFitter = newObj.AddComponent<ContentSizeFitter>();
                contentStizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                contentStizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

                ScrollRect scrollRect = parentObj.AddComponent<ScrollRect>();
                scrollRect.content = newObj.GetComponent<RectTransform>();
                scrollRect.horizontal = false;
                scrollRect.vertical = true;

                GameObject scrollBar = Instantiate(scrollbar);
                LayoutElement scrollBarLayout = scrollBar.AddComponent<LayoutElement>();
                scrollBarLayout.ignoreLayout = true;
                scrollBar.transform.SetParent(parentObj.transform, false);

                // Ends up null if the prefab copy has no Scrollbar component.
                scrollRect.verticalScrollbar = scrollBar.GetComponent<Scrollbar>();

                // The Mask needs a Graphic on the same object; the Image supplies it, and
                // showMaskGraphic false keeps it invisible.
                parentObj.AddComponent<Image>();
                var mask = parentObj.AddComponent<Mask>();
                mask.showMaskGraphic = false;
            }

            newObj.transform.SetParent(parentObj.transform, false);

            return text;
        }
        /// <summary>
        /// Actions are appended without any check for duplicates, so adding the same action twice
        /// runs it twice per frame.
        /// </summary>
        public void CreateActionOnUpdate(UnityAction action) 
        {
            if (_actionsOnUpdate == null)
            {
                _actionsOnUpdate = new List<UnityAction>();
            }
            _actionsOnUpdate.Add(action);
        }

        /// <summary>
        /// Layout groups are removed at once with DestroyImmediate, but children go through Destroy
        /// and remain until the end of the frame. All registered update actions are cleared, not
        /// only those tied to this container.
        /// </summary>
        public void ClearContents(GameObject container)
        {
            var horizontalGroup = container.GetComponent<HorizontalLayoutGroup>();
            if (horizontalGroup != null)
            {
                DestroyImmediate(horizontalGroup);
            }
            var verticalGroup = container.GetComponent<VerticalLayoutGroup>();

            if (verticalGroup != null)
            {
                DestroyImmediate(verticalGroup);
            }
            var gridtGroup = container.GetComponent<GridLayoutGroup>();

            if (gridtGroup != null)
            {
                DestroyImmediate(gridtGroup);
            }

            if (_actionsOnUpdate != null)
            {
                _actionsOnUpdate.Clear();
            }

            // Iterating the transform while calling Destroy works because Destroy is deferred and
            // does not detach children during the loop.
            if (container.transform.childCount > 0)
            {
                foreach (Transform child in container.transform)
                {
                    Destroy(child.gameObject);
                }
            }
        }

        #endregion

        #region Private helpers
        /// <summary>
        /// Defaults give 5 units of spacing and 10 units of padding on every side. The grid
        /// additionally uses fixed 220 by 100 cells and the same spacing on both axes.
        /// </summary>
        private void AddLayoutComponent(GameObject go, LayoutType layoutType, float spacing = 5, int padding = 10)
        {
            switch (layoutType)
            {
                case LayoutType.Horizontal:
                    HorizontalLayoutGroup horizontalLayoutGroup = go.AddComponent<HorizontalLayoutGroup>();
                    horizontalLayoutGroup.spacing = spacing;
                    horizontalLayoutGroup.padding.left = padding;
                    horizontalLayoutGroup.padding.right = padding;
                    horizontalLayoutGroup.padding.top = padding;
                    horizontalLayoutGroup.padding.bottom = padding;
                    break;
                case LayoutType.Vertical:
                    VerticalLayoutGroup verticalLayoutGroup = go.AddComponent<VerticalLayoutGroup>();
                    verticalLayoutGroup.spacing = spacing;
                    verticalLayoutGroup.padding.left = padding;
                    verticalLayoutGroup.padding.right = padding;
                    verticalLayoutGroup.padding.top = padding;
                    verticalLayoutGroup.padding.bottom = padding;
                    break;
                case LayoutType.Grid:
                    GridLayoutGroup gridLayoutGroup = go.AddComponent<GridLayoutGroup>();
                    gridLayoutGroup.cellSize = new Vector2(220, 100);
                    gridLayoutGroup.spacing = new Vector2(spacing, spacing);
                    gridLayoutGroup.padding.left = padding;
                    gridLayoutGroup.padding.right = padding;
                    gridLayoutGroup.padding.top = padding;
                    gridLayoutGroup.padding.bottom = padding;
                    break;
                default:
                    break;
            }
        }
        #endregion

    }
}
