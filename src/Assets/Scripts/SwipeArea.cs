/*
 * Turns a press-and-release gesture inside a rectangle into a swipe direction and fires one of
 * four UnityEvents. Update runs DetectSwipe every frame. Nothing is read while a dialog or the
 * admin panel is showing; otherwise the first touch is used when any touch exists, and the left
 * mouse button when none does. The start position is saved on press. On release, the normalized
 * drag vector is compared by dot product with the vectors in GetCardinalDirections to pick one of
 * eight directions, and InvokeEvent folds the diagonals into the up and down events. SwipeDir is
 * static, so the last detected direction is shared by every SwipeArea.
 */
using System;
using Assets.Scripts.Common.Dialogs;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Assets.Scripts
{
    // Inspiration taken from here: http://wiki.unity3d.com/index.php/Swipe_In_Any_Direction_-_Pro
    public class SwipeArea : MonoBehaviour
    {
        /// <summary>
        /// AreaWidth and AreaHight are in world units and centred on this object's position, as
        /// tested in IsWithinBounderies.
        /// </summary>
        public float AreaWidth;
        public float AreaHight;

        // Distance in pixels from the position of the mouse click to when the mouse has been released as being considered a swipe.
        public float MinSwipeLength = 5f;       

        /// <summary>
        /// Press and release positions in screen pixels, kept between frames so that a release can
        /// be compared with an earlier press.
        /// </summary>
        private Vector2 _firstPressPos;
        private Vector2 _secondPressPos;
        private Vector2 _currentSwipe;

        /// <summary>
        /// Static, so there is one value for all instances. The mouse path resets it to None on
        /// each in-bounds frame without a new press, so after a mouse swipe a direction usually
        /// lasts only for the release frame.
        /// </summary>
        public static SwipeDirection SwipeDir;

        [SerializeField]private UnityEvent _onSwipeUp = new UnityEvent();
        [SerializeField]private UnityEvent _onSwipeDown = new UnityEvent();
        [SerializeField]private UnityEvent _onSwipeLeft = new UnityEvent();
        [SerializeField]private UnityEvent _onSwipeRight = new UnityEvent();
       

        public UnityEvent OnSwipeUp
        {
            get { return _onSwipeUp; }
            set { _onSwipeUp = value; }
        }

        public UnityEvent OnSwipeDown
        {
            get { return _onSwipeDown; }
            set { _onSwipeDown = value; }
        }

        public UnityEvent OnSwipeLeft
        {
            get { return _onSwipeLeft; }
            set { _onSwipeLeft = value; }
        }

        public UnityEvent OnSwipeRight
        {
            get { return _onSwipeRight; }
            set { _onSwipeRight = value; }
        }

        // Update is called once per frame
        protected void Update()
        {
            DetectSwipe();
        }

        public void DetectSwipe()
        {
            // While blocked, both stored positions are zeroed and no input is read, so no event
            // can fire in this frame.
            if (IsSwipeAreaBlocked())
            {
                _firstPressPos = new Vector2();
                _secondPressPos = new Vector2();
                return;
            }

            // Touch input takes priority, and the mouse is read only on frames with no touches.
            if (Input.touches.Length > 0)
            {
                DetectTouchSwipe();
            }
            else
            {
                DetectMouseSwipe();
            }
        }

        /// <summary>
        /// Only the first touch is used. Both the began and ended phases are ignored when the
        /// finger is outside the area, so a drag that starts outside keeps the previous start
        /// position.
        /// </summary>
        private void DetectTouchSwipe()
        {
            Touch t = Input.GetTouch(0);

            if (!IsWithinBounderies(t.position))
            {
                return;
            }

            if (t.phase == TouchPhase.Began)
            {
                _firstPressPos = new Vector2(t.position.x, t.position.y);
            }

            if (t.phase == TouchPhase.Ended)
            {
                _secondPressPos = new Vector2(t.position.x, t.position.y);
                _currentSwipe = new Vector3(_secondPressPos.x - _firstPressPos.x, _secondPressPos.y - _firstPressPos.y);

                // The length is in screen pixels and is checked before normalizing, so short taps
                // produce None instead of a direction.
                if (_currentSwipe.magnitude < MinSwipeLength)
                {
                    SwipeDir = SwipeDirection.None;
                    return;
                }

                // A dot product above 0.906 with a unit cardinal vector means the swipe lies
                // within about 25 degrees of it. The cardinal tests run first. The diagonal
                // vectors have length about 1.414, so a swipe of (0.5, 0.866), 30 degrees right of
                // up, fails the up test at 0.866 but scores 1.366 against UpRight and becomes
                // UpRight.
                _currentSwipe.Normalize();

                // Writes the normalized vector to the Unity console on every touch swipe that
                // passes the length check.
                print(_currentSwipe);

                // Swipe up
                if (Vector2.Dot(_currentSwipe, GetCardinalDirections.Up) > 0.906f)
                {
                    SwipeDir = SwipeDirection.Up;
                    InvokeEvent();
                }
                // Swipe down
                else if (Vector2.Dot(_currentSwipe, GetCardinalDirections.Down) > 0.906f)
                {
                    SwipeDir = SwipeDirection.Down;
                    InvokeEvent();
                }
                // Swipe left
                else if (Vector2.Dot(_currentSwipe, GetCardinalDirections.Left) > 0.906f)
                {
                    SwipeDir = SwipeDirection.Left;
                    InvokeEvent();
                }
                // Swipe right
                else if (Vector2.Dot(_currentSwipe, GetCardinalDirections.Right) > 0.906f)
                {
                    SwipeDir = SwipeDirection.Right;
                    InvokeEvent();
                }
                // Swipe up right
                else if (Vector2.Dot(_currentSwipe, GetCardinalDirections.UpRight) > 0.906f)
                {
                    SwipeDir = SwipeDirection.UpRight;
                    InvokeEvent();
                }
                    // Swipe up left
                else if (Vector2.Dot(_currentSwipe, GetCardinalDirections.UpLeft) > 0.906f)
                {
                    SwipeDir = SwipeDirection.UpLeft;
                    InvokeEvent();
                }
                    // Swipe down left
                else if (Vector2.Dot(_currentSwipe, GetCardinalDirections.DownLeft) > 0.906f)
                {
                    SwipeDir = SwipeDirection.DownLeft;
                    InvokeEvent();
                }
                    // Swipe down right
                else if (Vector2.Dot(_currentSwipe, GetCardinalDirections.DownRight) > 0.906f)
                {
                    SwipeDir = SwipeDirection.DownRight;
                    InvokeEvent();
                }
            }
        }

        /// <summary>
        /// Left mouse button version of the detection, using looser dot thresholds and a different
        /// branch layout than the touch path.
        /// </summary>
        private void DetectMouseSwipe()
        {
            if (!IsWithinBounderies(Input.mousePosition))
            {
                return;
            }

            if (Input.GetMouseButtonDown(0))
            {
                _firstPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            }
            else
            {
                // Any in-bounds frame without a new press clears the direction, including the
                // release frame before the direction is set again below.
                SwipeDir = SwipeDirection.None;
            }

            if (Input.GetMouseButtonUp(0))
            {
                _secondPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                _currentSwipe = new Vector3(_secondPressPos.x - _firstPressPos.x, _secondPressPos.y - _firstPressPos.y);

                if (_currentSwipe.magnitude < MinSwipeLength)
                {
                    SwipeDir = SwipeDirection.None;
                    return;
                }

                // After normalizing, dot products with the unit cardinal vectors range from -1 to
                // 1.
                _currentSwipe.Normalize();

                // Swipe up
                if (Vector2.Dot(_currentSwipe, GetCardinalDirections.Up) > 0.5f)
                {
                    // Inside the up band (dot above 0.5, within 60 degrees of up), the diagonal
                    // tests use the unnormalized diagonals, so the dot equals x + y or y - x. For
                    // example, (0.6, 0.8) scores 0.8 for up and 1.4 for UpRight, so it is reported
                    // as UpRight, which still fires OnSwipeUp.
                    if (Vector2.Dot(_currentSwipe, GetCardinalDirections.UpRight) > 0.25f)
                    {
                        SwipeDir = SwipeDirection.UpRight;
                        InvokeEvent();
                    }
                    else if (Vector2.Dot(_currentSwipe, GetCardinalDirections.UpLeft) > 0.25f)
                    {
                        SwipeDir = SwipeDirection.UpLeft;
                        InvokeEvent();
                    }
                    else
                    {
                        SwipeDir = SwipeDirection.Up;
                        InvokeEvent();
                    }
                }
                // Swipe down
                else if (Vector2.Dot(_currentSwipe, GetCardinalDirections.Down) > 0.5f)
                {
                    // Same split as the up band, checking DownLeft before DownRight.
                    if (Vector2.Dot(_currentSwipe, GetCardinalDirections.DownLeft) > 0.25f)
                    {
                        SwipeDir = SwipeDirection.DownLeft;
                        InvokeEvent();
                    }
                    else if (Vector2.Dot(_currentSwipe, GetCardinalDirections.DownRight) > 0.25f)
                    {
                        SwipeDir = SwipeDirection.DownRight;
                        InvokeEvent();
                    }
                    else
                    {
                        SwipeDir = SwipeDirection.Down;
                        InvokeEvent();
                    }
                }
                // Swipe left
                else if (Vector2.Dot(_currentSwipe, GetCardinalDirections.Left) > 0.5f)
                {
                    // Left and right are reached only when the vertical component is at most 0.5
                    // in size, because larger values fall into the up or down bands first.
                    SwipeDir = SwipeDirection.Left;
                    InvokeEvent();
                }
                // Swipe right
                else if (Vector2.Dot(_currentSwipe, GetCardinalDirections.Right) > 0.5f)
                {
                    SwipeDir = SwipeDirection.Right;
                    InvokeEvent();
                }
            }
        }

        /// <summary>
        /// Converts the screen point to world space with Camera.main and tests it against an
        /// AreaWidth by AreaHight rectangle centred on this transform, with the edges counting as
        /// inside. Camera.main requires a camera tagged MainCamera.
        /// </summary>
        private bool IsWithinBounderies(Vector2 point)
        {
            Vector3 p = Camera.main.ScreenToWorldPoint(point);

            if (p.x <= transform.position.x + AreaWidth/2 &&
                p.x >= transform.position.x - AreaWidth/2 &&
                p.y <= transform.position.y + AreaHight/2 &&
                p.y >= transform.position.y - AreaHight/2)
            {
                return true;
            }

            return false;
        }

        private void InvokeEvent()
        {
            // None fires nothing, and each diagonal fires the event of its vertical half.
            switch (SwipeDir)
            {
                case SwipeDirection.Up:
                case SwipeDirection.UpRight:
                case SwipeDirection.UpLeft:
                    OnSwipeUp.Invoke();
                    break;
                case SwipeDirection.Down:
                case SwipeDirection.DownLeft:
                case SwipeDirection.DownRight:
                    OnSwipeDown.Invoke();
                    break;
                case SwipeDirection.Left:
                    OnSwipeLeft.Invoke();
                    break;
                case SwipeDirection.Right:
                    OnSwipeRight.Invoke();
                    break;
            }
        }

        /// <summary>
        /// Any exception while checking is logged and treated as not blocked, so swipe detection
        /// keeps running.
        /// </summary>
        private bool IsSwipeAreaBlocked()
        {
            try
            {
                var adminSettingsManager = GameManager.Instance.AdminSettings;

                return DialogManager.Instance.IsDisplayingDialog() ||
                       (adminSettingsManager != null &&
                        adminSettingsManager.AdminPanel != null &&
                        adminSettingsManager.AdminPanel.activeSelf);
            }
            catch (Exception ex)
            {
                LogMessage.LogCaughtException(ex.Message, ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// None marks frames where no swipe was recognised or the drag was shorter than
        /// MinSwipeLength.
        /// </summary>
        public enum SwipeDirection
        {
            None,
            Up,
            Down,
            Left,
            Right,
            UpLeft,
            UpRight,
            DownLeft,
            DownRight
        }
    }

    /// <summary>
    /// The diagonal entries are not unit length (about 1.414), so dot products against them reach
    /// about 1.414 and pass the same thresholds more easily than the cardinal ones.
    /// </summary>
    public static class GetCardinalDirections
    {
        public static readonly Vector2 Up = new Vector2(0.0f, 1.0f);
        public static readonly Vector2 Down = new Vector2(0.0f, -1.0f);
        public static readonly Vector2 Right = new Vector2(1.0f, 0.0f);
        public static readonly Vector2 Left = new Vector2(-1.0f, 0.0f);
        public static readonly Vector2 UpRight = new Vector2(1.0f, 1.0f);
        public static readonly Vector2 UpLeft = new Vector2(-1.0f, 1.0f);
        public static readonly Vector2 DownRight = new Vector2(1.0f, -1.0f);
        public static readonly Vector2 DownLeft = new Vector2(-1.0f, -1.0f);
    }
}
