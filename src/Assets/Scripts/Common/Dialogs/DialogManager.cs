/*
 * Shows one dialog at a time over a darkened background under the main canvas. ShowNewDialog
 * displays a payload at once when no dialog is shown. Otherwise it puts the payload in one of
 * three FIFO queues by priority, dropping duplicates. CallNextDialog removes the current dialog
 * and shows the next payload, taking high before normal before low. Dialogs whose payload is not
 * destroyable are hidden instead of destroyed and reused by prefab name. A tap on the darkener or
 * the hardware back key closes the current dialog only if it reports itself dismissible.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Common.Dialogs
{
    public class DialogManager : MonoBehaviour
    {
        private static DialogManager _instance;

        /// <summary>
        /// Payloads wait here only while another dialog is on screen.
        /// </summary>
        private readonly Queue<BaseOpenDialogPayload> _lowPriorityDialogQueue = new Queue<BaseOpenDialogPayload>();
        private readonly Queue<BaseOpenDialogPayload> _normalPriorityDialogQueue = new Queue<BaseOpenDialogPayload>();
        private readonly Queue<BaseOpenDialogPayload> _highPriorityDialogQueue = new Queue<BaseOpenDialogPayload>();

        /// <summary>
        /// Black at 56 percent opacity.
        /// </summary>
        private Color backgroundColor = new Color(0, 0, 0, 0.56f);
        private GameObject _backgroundDarkener;
        private BaseDialog _currentDisplayedDialog;
        private BaseOpenDialogPayload _displayedDialogPayload;
        /// <summary>
        /// Hidden dialogs kept for reuse, keyed by prefab name. It is created in Awake.
        /// </summary>
        private Dictionary<string, GameObject> _undestroyableDialogs;

        /// <summary>
        /// Static and shared. InternalInstantiateDialog switches its input flags per payload, which
        /// also affects the darkener because it is a child.
        /// </summary>
        private static CanvasGroup _dialogCanvasGroup;

        /// <summary>
        /// Uses the cached instance first, then any DialogManager in the scene, and only then
        /// builds a new one under GameManager's main canvas.
        /// </summary>
        public static DialogManager Instance {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<DialogManager>();
                    if (_instance == null)
                    {
                        _instance = CreateDialogManager();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// The darkener is created on first use and then toggled rather than rebuilt.
        /// </summary>
        public GameObject BackgroundDarkener
        {
            get
            {
                if (_backgroundDarkener == null)
                {
                    _backgroundDarkener = CreateBackground();
                }
                return _backgroundDarkener;
            }
        }

        /// <summary>
        /// The CanvasGroup is added before the DialogManager component, so Awake, which runs inside
        /// AddComponent, finds it instead of adding a second one.
        /// </summary>
        private static DialogManager CreateDialogManager()
        {
            GameObject dialogManagerGameObject = new GameObject("DialogManager");

            RectTransform dialogTransform = dialogManagerGameObject.AddComponent<RectTransform>();

            GameObject canvas = GameManager.Instance.MainCanvas;

            dialogManagerGameObject.transform.SetParent(canvas.transform);
            // Local z of -10 places the manager in front of its siblings along the z axis.
            dialogManagerGameObject.transform.localPosition = new Vector3(
                                                                 dialogManagerGameObject.transform.localPosition.x,
                                                                 dialogManagerGameObject.transform.localPosition.y,
                                                                 -10
                                                             );

            _dialogCanvasGroup = dialogManagerGameObject.AddComponent<CanvasGroup>();

            _dialogCanvasGroup.interactable = true;
            _dialogCanvasGroup.blocksRaycasts = true;

            dialogTransform.sizeDelta = dialogTransform.parent.GetComponent<RectTransform>().rect.size;
            dialogTransform.anchorMin = Vector2.zero;
            dialogTransform.anchorMax = Vector2.one;
            dialogTransform.anchoredPosition = Vector2.zero;
            dialogTransform.localScale = Vector3.one;

            return dialogManagerGameObject.AddComponent<DialogManager>();
        }

        /// <summary>
        /// Builds a full-size, input-catching image. Its Button turns any tap outside the dialog
        /// into OnScreenClick.
        /// </summary>
        private GameObject CreateBackground()
        {
            GameObject result = new GameObject("BackgroundDarkener");

            RectTransform rectTransform = result.AddComponent<RectTransform>();

            result.AddComponent<CanvasRenderer>();

            Image image = result.AddComponent<Image>();
            Button button = result.AddComponent<Button>();

            image.sprite = null;
            image.color = this.backgroundColor;

            // No colour transition, so the overlay keeps its colour when pressed.
            button.transition = Selectable.Transition.None;
            button.onClick.AddListener(() => { OnScreenClick(); });
            
            result.transform.SetParent(transform);
            result.transform.localPosition = new Vector3(
                                                result.transform.localPosition.x,
                                                result.transform.localPosition.y,
                                                0
                                            );
            // Dialogs are added later as siblings, so keeping the darkener first draws it behind
            // all of them.
            result.transform.SetAsFirstSibling();
                
            rectTransform.sizeDelta = transform.GetComponent<RectTransform>().rect.size;
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.anchoredPosition = Vector2.zero;

            return result;
        }

        /// <summary>
        /// The first instance to wake becomes the singleton. Later ones destroy their own game
        /// object.
        /// </summary>
        protected void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
                // A manager placed in the scene gets the canvas group that CreateDialogManager adds.
                _dialogCanvasGroup = GetComponent<CanvasGroup>() != null ? GetComponent<CanvasGroup>() : gameObject.AddComponent<CanvasGroup>();
            }
            else if (this != _instance)
            {
                Destroy(gameObject);
            }
            _undestroyableDialogs = new Dictionary<string, GameObject>();
        }

        /// <summary>
        /// Gives the back key the same rule as a darkener tap.
        /// </summary>
        public void OnHardwareBackDismissDialog()
        {
            this.OnScreenClick();
        }

        private void OnScreenClick()
        {
            if (_currentDisplayedDialog == null)
            {
                return;
            }

            if (!_currentDisplayedDialog.IsDismissible())
            {
                return;
            }

            _currentDisplayedDialog.DismissDialog();
        }

        /// <summary>
        /// This expects _displayedDialogPayload to be set already, since it reads BlockRaycast and
        /// IsDestroyable from it. It returns null if the prefab under Resources/Prefabs cannot be
        /// loaded.
        /// </summary>
        private GameObject InternalInstantiateDialog(string dialogName)
        {
            LogMessage.Log("Showing dialog: " + dialogName, LogMessage.LogType.Info);
            this.BackgroundDarkener.SetActive(true);

            // With BlockRaycast false, the group passes input through, so neither the darkener nor
            // the dialog can be tapped.
            _dialogCanvasGroup.interactable = _displayedDialogPayload.BlockRaycast;
            _dialogCanvasGroup.blocksRaycasts = _displayedDialogPayload.BlockRaycast;

            // A kept dialog is only reused when the new payload is also non-destroyable. A
            // destroyable request for the same name makes a fresh instance.
            if (!_displayedDialogPayload.IsDestroyable && _undestroyableDialogs.Count > 0 && _undestroyableDialogs.ContainsKey(dialogName))
            {
                _undestroyableDialogs[dialogName].SetActive(true);
                return _undestroyableDialogs[dialogName];
            }

            GameObject dialogPrefab = Resources.Load<GameObject>("Prefabs/" + dialogName);
            if (dialogPrefab == null)
            {
                LogMessage.Log("Could not load prefab: " + dialogName, LogMessage.LogType.Error);
                return null;
            }

            GameObject instantiatedDialog = Instantiate(dialogPrefab);
            // Passing false keeps the prefab's local layout instead of its world position.
            instantiatedDialog.transform.SetParent(this.transform, false);
            instantiatedDialog.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

            if (!_displayedDialogPayload.IsDestroyable)
            {
                _undestroyableDialogs[dialogName] = instantiatedDialog;
            }

            return instantiatedDialog;
        }

        /// <summary>
        /// Each call shows at most one dialog. If the queues are empty, nothing is shown and the
        /// darkener stays off.
        /// </summary>
        public void CallNextDialog()
        {
            if (_currentDisplayedDialog != null)
            {
                // A non-destroyable dialog is only deactivated and stays in the cache for the next
                // request with its name.
                if (_displayedDialogPayload.IsDestroyable)
                {
                    this._currentDisplayedDialog.DestroyDialog();
                }
                else
                {
                    this._currentDisplayedDialog.gameObject.SetActive(false);
                }
                this.BackgroundDarkener.SetActive(false);
                _currentDisplayedDialog = null;
                _displayedDialogPayload = null;
            }

            if (_highPriorityDialogQueue.Count > 0)
            {
                // High
                this.ShowNewDialog(_highPriorityDialogQueue.Dequeue());
            }
            else if (_normalPriorityDialogQueue.Count > 0)
            {
                // Normal
                this.ShowNewDialog(_normalPriorityDialogQueue.Dequeue());
            }
            else if (_lowPriorityDialogQueue.Count > 0)
            {
                // Low
                this.ShowNewDialog(_lowPriorityDialogQueue.Dequeue());
            }
        }

        /// <summary>
        /// When a dialog is already shown, a payload is dropped if it is the displayed instance.
        /// Unless it is force-queued, it is also dropped when a payload of the same runtime type is
        /// displayed or waiting in any queue. For example, two GenericOpenDialogPayload requests
        /// for different prefabs share one type, so the second is dropped unless IsForceQueue is
        /// set. Otherwise it is queued.
        /// </summary>
        public void ShowNewDialog(BaseOpenDialogPayload openDialogPayload)
        {
            if (!this.IsPossibleToDisplay())
            {
                Type openDialogEventType = openDialogPayload.GetType();

                if (ReferenceEquals(openDialogPayload, _displayedDialogPayload))
                {
                    return;
                }

                if (!openDialogPayload.IsForceQueue)
                {
                    // Check if the queued or displayed payload if of the same type
                    if (_displayedDialogPayload != null && openDialogEventType == _displayedDialogPayload.GetType())
                    {
                        return;
                    }

                    foreach (BaseOpenDialogPayload baseOpenDialogPayload in _lowPriorityDialogQueue)
                    {
                        if (baseOpenDialogPayload.GetType() == openDialogEventType)
                        {
                            return;
                        }
                    }

                    foreach (BaseOpenDialogPayload baseOpenDialogPayload in _normalPriorityDialogQueue)
                    {
                        if (baseOpenDialogPayload.GetType() == openDialogEventType)
                        {
                            return;
                        }
                    }

                    foreach (BaseOpenDialogPayload baseOpenDialogPayload in _highPriorityDialogQueue)
                    {
                        if (baseOpenDialogPayload.GetType() == openDialogEventType)
                        {
                            return;
                        }
                    }
                }

                RegisterNewOpenDialogEvent(openDialogPayload);
            }
            else
            {
                // This must be set before InternalInstantiateDialog, which reads it.
                _displayedDialogPayload = openDialogPayload;

                GameObject nextDialog = this.InternalInstantiateDialog(this._displayedDialogPayload.DialogPrefabName);
                if (nextDialog == null)
                {
                    // On a failed load the overlay is hidden and nothing is displayed; the queues
                    // are left as they are.
                    this.BackgroundDarkener.SetActive(false);
                    _displayedDialogPayload = null;
                    return;
                }

                // The prefab root must carry a BaseDialog component. Initialize runs after that
                // component's Awake.
                this._currentDisplayedDialog = nextDialog.GetComponent<BaseDialog>();

                this._currentDisplayedDialog.Initialize(openDialogPayload);
            }
        }

        public bool IsDisplayingDialog()
        {
            return this._currentDisplayedDialog != null;
        }

        /// <summary>
        /// A priority other than these three is not queued.
        /// </summary>
        private void RegisterNewOpenDialogEvent(BaseOpenDialogPayload baseOpenDialogPayload)
        {
            switch (baseOpenDialogPayload.Priority)
            {
                case DialogPriority.Low:
                    this._lowPriorityDialogQueue.Enqueue(baseOpenDialogPayload);
                    break;
                case DialogPriority.Normal:
                    this._normalPriorityDialogQueue.Enqueue(baseOpenDialogPayload);
                    break;
                case DialogPriority.High:
                    this._highPriorityDialogQueue.Enqueue(baseOpenDialogPayload);
                    break;
            }
        }

        /// <summary>
        /// Only one dialog is on screen at a time.
        /// </summary>
        private bool IsPossibleToDisplay()
        {
            return this._currentDisplayedDialog == null;
        }
    }
}
