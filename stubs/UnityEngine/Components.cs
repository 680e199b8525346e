// Unity engine stand-in: built-in components that remember what they were asked (Animator,
// AudioSource, ParticleSystem, Renderer, CanvasRenderer, CanvasGroup, Camera). Nothing is drawn or
// heard. The serialised fields below (defaultState, transitions, duration, ...) can be set by a
// prefab file (see Resources.cs).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly string _stateName;

        internal AnimatorStateInfo(string stateName)
        {
            this._stateName = stateName;
        }

        /// <summary>
        /// "State" or "Base Layer.State".
        /// </summary>
        public bool IsName(string name)
        {
            return name == this._stateName || name == "Base Layer." + this._stateName;
        }
    }

    /// <summary>
    /// A state machine of named states: entering defaultState whenever it is enabled, Play(state),
    /// and the transitions written as "From>To@seconds" (leaves From after that long) or
    /// "From>To#Trigger" (leaves From when the trigger is set).
    /// </summary>
    public class Animator : Behaviour
    {
        [SerializeField]
        private string defaultState = string.Empty;

        [SerializeField]
        private string[] transitions = new string[0];

        private readonly HashSet<string> _triggers = new HashSet<string>();
        private string _state = string.Empty;
        private float _stateStart;

        public void Play(string stateName)
        {
            this.Enter(stateName, Time.time);
        }

        public void SetTrigger(string name)
        {
            this._triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            this._triggers.Remove(name);
        }

        /// <summary>
        /// layerIndex is ignored and every layer reports the one state, where a Unity Animator
        /// tracks each layer separately.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            this.FollowTransitions();
            return new AnimatorStateInfo(this._state);
        }

        internal override void Enabled()
        {
            this.Enter(this.defaultState, Time.time);
        }

        private void Enter(string state, float start)
        {
            this._state = state ?? string.Empty;
            this._stateStart = start;
        }

        private void FollowTransitions()
        {
            // States change only when GetCurrentAnimatorStateInfo calls this, then catch up on
            // every transition due since, up to 32 in a row, each timed from when the previous one
            // fell due; a Unity Animator advances every frame instead. Example: A>B@1 and B>C@1
            // queried at time 2.5 give C, entered at 2.
            for (int step = 0; step < 32; step++)
            {
                bool moved = false;
                foreach (string transition in this.transitions)
                {
                    int arrow = transition.IndexOf('>');
                    int condition = transition.IndexOfAny(new[] { '@', '#' }, arrow + 1);
                    if (arrow < 0 || condition < 0 || transition.Substring(0, arrow) != this._state)
                    {
                        continue;
                    }
                    string target = transition.Substring(arrow + 1, condition - arrow - 1);
                    string value = transition.Substring(condition + 1);
                    if (transition[condition] == '@')
                    {
                        float seconds = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                        if (Time.time - this._stateStart >= seconds)
                        {
                            this.Enter(target, this._stateStart + seconds);
                            moved = true;
                            break;
                        }
                    }
                    else if (this._triggers.Remove(value))
                    {
                        this.Enter(target, Time.time);
                        moved = true;
                        break;
                    }
                }
                if (!moved)
                {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Plays a clip from Play until Stop (clips have no length here).
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip m_Clip;

        [SerializeField]
        private float m_Volume = 1f;

        [SerializeField]
        private bool m_PlayOnAwake = true;

        public AudioClip clip
        {
            get { return this.m_Clip; }
            set { this.m_Clip = value; }
        }

        public float volume
        {
            get { return this.m_Volume; }
            set { this.m_Volume = Mathf.Clamp01(value); }
        }

        public bool playOnAwake
        {
            get { return this.m_PlayOnAwake; }
            set { this.m_PlayOnAwake = value; }
        }

        public bool isPlaying { get; private set; }

        public void Play()
        {
            this.isPlaying = this.m_Clip != null;
        }

        public void Stop()
        {
            this.isPlaying = false;
        }

        internal override void Enabled()
        {
            if (this.m_PlayOnAwake)
            {
                this.Play();
            }
        }

        internal override void Disabled()
        {
            this.Stop();
        }
    }

    /// <summary>
    /// Plays for duration seconds (for ever with loop) from each activation when playOnAwake.
    /// </summary>
    [RequireComponent(typeof(Renderer))]
    public sealed class ParticleSystem : Component
    {
        [SerializeField]
        private float duration = 1f;

        [SerializeField]
        private bool loop;

        [SerializeField]
        private bool playOnAwake = true;

        private bool _playing;
        private float _started;

        public bool isPlaying
        {
            get { return this._playing && (this.loop || Time.time - this._started < this.duration); }
        }

        public void Play()
        {
            this._playing = true;
            this._started = Time.time;
        }

        public void Stop()
        {
            this._playing = false;
        }

        internal override void Enabled()
        {
            if (this.playOnAwake)
            {
                this.Play();
            }
        }

        internal override void Disabled()
        {
            this.Stop();
        }
    }

    public class Renderer : Component
    {
        [SerializeField]
        private string m_SortingLayerName = "Default";

        public string sortingLayerName
        {
            get { return this.m_SortingLayerName; }
            set { this.m_SortingLayerName = value; }
        }
    }

    public sealed class CanvasRenderer : Component
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        [SerializeField]
        private bool m_BlocksRaycasts = true;

        public bool interactable
        {
            get { return this.m_Interactable; }
            set { this.m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return this.m_BlocksRaycasts; }
            set { this.m_BlocksRaycasts = value; }
        }
    }

    /// <summary>
    /// An orthographic camera looking at the screen.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        [SerializeField]
        private float orthographicSize = 5f;

        /// <summary>
        /// The first active, enabled camera.
        /// </summary>
        public static Camera main
        {
            get
            {
                // Takes the first active, enabled camera in PlayerLoop.GameObjects order, whatever
                // its tag, where Unity returns the first enabled camera tagged MainCamera.
                foreach (GameObject gameObject in PlayerLoop.GameObjects)
                {
                    Camera camera = gameObject.activeInHierarchy ? gameObject.GetComponent<Camera>() : null;
                    if (camera != null && camera.enabled)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public float aspect
        {
            get { return Screen.width / (float)Screen.height; }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Treats the camera as unrotated and looking along +z, where Unity applies its full
            // transform. With orthographicSize 5, one pixel is 10/720 of a unit, so screen point
            // (1280, 360) lands about 8.89 units right of the camera.
            float unitsPerPixel = 2f * this.orthographicSize / Screen.height;
            Vector3 center = this.transform.position;
            return new Vector3(
                center.x + (position.x - Screen.width / 2f) * unitsPerPixel,
                center.y + (position.y - Screen.height / 2f) * unitsPerPixel,
                center.z + position.z);
        }
    }
}
