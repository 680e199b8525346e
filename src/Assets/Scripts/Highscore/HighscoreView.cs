/*
 * Shows the stored high score as text and, when given a new value, counts the displayed number
 * from its old value to the new one over updateAnimDuration seconds. Start reads the score saved
 * under the "Highscore" player preference. UpdateValue sets the target, but it saves the value and
 * fires the animator's "Play" trigger only when the value beats the one now displayed. Update then
 * steps currentValue each frame and rewrites the text through SetTextValue.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Helpers;

namespace Assets.Scripts.Highscore
{
    public class HighscoreView : MonoBehaviour
    {
        float currentValue;
        float newValue;
        float prevValue;
        float animTimer = 0;

        public Animator animator;

        public Text text;

        public float updateAnimDuration = 0.5f;

        void Start()
        {
            if (animator != null)
            {
                animator.ResetTrigger("Play");
            }
            
            // get initial value from local storage
            newValue = currentValue = PlayerPrefs.GetInt("Highscore", 0);
            SetTextValue();
        }

        void Update()
        {
            if (newValue != currentValue)
            {
                animTimer += Time.deltaTime;

                if (animTimer >= updateAnimDuration)
                {
                    animTimer = updateAnimDuration;
                }

                // Example: prev 100, new 300, duration 0.5; after 0.25 s lerp is 0.5 and 200 is
                // shown.
                float lerp = animTimer / updateAnimDuration;

                currentValue = Mathf.Lerp(prevValue, newValue, lerp);

                SetTextValue();

                if (lerp == 1)
                {
                    animTimer = 0;
                }
            }
        }

        void SetTextValue()
        {
            text.text = StringFormatHelper.FormatMoneyOverThreshold((long)currentValue, 10000L);
        }

        public void Enable()
        {
            gameObject.SetActive(true);
        }

        public void Disable()
        {
            gameObject.SetActive(false);
        }

        internal void UpdateValue(double newValue)
        {
            prevValue = currentValue;
            this.newValue = (float)newValue;
            animTimer = 0;
            
            if (newValue > currentValue)
            {
                PlayerPrefs.SetInt("Highscore", (int)newValue);

                if (animator != null)
                {
                    animator.SetTrigger("Play");
                }
            }
        }
    }
}
