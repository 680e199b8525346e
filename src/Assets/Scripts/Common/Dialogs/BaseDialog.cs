/*
 * Base component for dialogs that DialogManager instantiates from prefabs. When a subclass reports
 * itself dismissible, Awake adds a close button built from a resource prefab picked by CloseType.
 * The button is placed either at a locator transform or near the top-right of the child named
 * Background. A click on it calls DismissDialog, which asks the manager to remove this dialog and
 * show the next queued one. Subclasses change the behaviour by overriding IsDismissible,
 * CloseType, Initialize and DismissDialog.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Common.Dialogs
{
    public class BaseDialog : MonoBehaviour
    {
        /// <summary>
        /// Selects which close button prefab LoadCloseButton loads.
        /// </summary>
        public enum CloseButtonType
        {
            Normal,
            Yellow
        }

        private const string CLOSE_BUTTON_NAME_NORMAL = "Prefabs/CloseButton";

        private const string CLOSE_BUTTON_NAME_YELLOW = "Prefabs/CloseButtonYellow";

        [SerializeField]
        private Transform _closeButtonLocatorTranform;

        private GameObject _closeButtonPrefab;
        private GameObject _closeButton;

        /// <summary>
        /// This runs during instantiation, before DialogManager calls Initialize, so an
        /// IsDismissible override must not depend on payload data.
        /// </summary>
        public virtual void Awake()
        {
            if (IsDismissible())
            {
                this.AddCloseButton();
            }
        }

        /// <summary>
        /// Called by DialogManager right after instantiation with the payload that opened this
        /// dialog; it does nothing by default.
        /// </summary>
        public virtual void Initialize(BaseOpenDialogPayload payload)
        {
        }

        public void DestroyDialog()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// False by default, which means no close button, and neither the darkener tap nor the
        /// hardware back key will close the dialog.
        /// </summary>
        public virtual bool IsDismissible()
        {
            return false;
        }

        public virtual CloseButtonType CloseType
        {
            get { return CloseButtonType.Normal; }
        }

        /// <summary>
        /// CallNextDialog destroys or hides the current dialog and shows the next queued one.
        /// Overrides that skip this call leave the dialog on screen.
        /// </summary>
        public virtual void DismissDialog()
        {
            DialogManager.Instance.CallNextDialog();
        }

        /// <summary>
        /// Coroutine that must be started with StartCoroutine. It waits for the end of the frame so
        /// layout has been built, then sets the first child Scrollbar to 1.
        /// </summary>
        public IEnumerator SetScrollbar()
        {
            Scrollbar bar = GetComponentInChildren<Scrollbar>();
            if (bar == null)
            {
                yield break;
            }

            yield return new WaitForEndOfFrame();

            bar.value = 1f;
        }

        /// <summary>
        /// The prefab is loaded once and cached. A CloseType outside the two cases leaves it null.
        /// </summary>
        private void LoadCloseButton()
        {
            if (this._closeButtonPrefab == null)
            {
                switch (this.CloseType)
                {
                    case CloseButtonType.Normal:
                        this._closeButtonPrefab =
                            (GameObject)Resources.Load(CLOSE_BUTTON_NAME_NORMAL);
                        break;
                    case CloseButtonType.Yellow:
                        this._closeButtonPrefab =
                            (GameObject)Resources.Load(CLOSE_BUTTON_NAME_YELLOW);
                        break;
                }
            }
        }

        private void AddCloseButton()
        {
            if (_closeButton != null)
            {
                // if there is already close button, discard the new close button creation
                return;
            }

            // A dialog without a direct child named Background gets no close button.
            Transform background = gameObject.transform.FindChild("Background");
            if (background == null)
            {
                return;
            }

            this.LoadCloseButton();
            this._closeButton = Instantiate(this._closeButtonPrefab);
            this._closeButton.transform.SetParent(transform);
            var closeButtonControl = this._closeButton.GetComponent<Button>();
            // Clicking the button runs the virtual DismissDialog, so any override is used.
            closeButtonControl.onClick.AddListener(this.DismissDialog);

            var closeButtonRect = this._closeButton.GetComponent<RectTransform>();
            var backgroundRect = background.GetComponent<RectTransform>();

            if (this._closeButtonLocatorTranform == null)
            {
                // Default placement adds half the background's size to its anchored position less
                // 7 on each axis. For example, a 600x400 background at (0,0) puts the button at
                // (293,193).
                var offset = new Vector2(backgroundRect.sizeDelta.x / 2, backgroundRect.sizeDelta.y / 2);
                var originLocation = new Vector2(backgroundRect.anchoredPosition.x - 7, backgroundRect.anchoredPosition.y - 7); // The 7 is offset that is added because value of default anchoredPosition of closeButton
                closeButtonRect.anchoredPosition = new Vector2(offset.x + originLocation.x, offset.y + originLocation.y);
            }
            else
            {
                // The locator's world position is copied, so the button follows the locator
                // wherever it sits in the hierarchy.
                closeButtonRect.transform.position = this._closeButtonLocatorTranform.position;
            }
        }
    }
}
