/*
 * Sets a UI Button's label text or colour by finding a Text component on the button's object or
 * its children.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Extensions
{
    public static class ButtonExtension
    {
        public static void SetText(this Button button, string text)
        {
            // Only the first Text found is changed, so a button with several labels updates just
            // one of them.
            Text labelText = button.gameObject.GetComponentInChildren<Text>();
            labelText.text = text;
        }

        public static void SetTextColor(this Button button, Color color)
        {
            Text labelText = button.gameObject.GetComponentInChildren<Text>();
            labelText.color = color;
        }
    }
}
