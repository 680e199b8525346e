/*
 * On start, scales this element uniformly so that it grows into the free space toward the canvas's
 * top-right corner, below the top bar. It then positions the tournament bar against the scaled
 * element. The order matters, because AlignTournamentBar reads the localScale that ApplyScale has
 * just set.
 */
namespace Assets.Scripts
{
    using Assets.Scripts.Managers;

    using UnityEngine;

    [RequireComponent(typeof(RectTransform))]
    public class CanvasElementScaler : MonoBehaviour
    {
        /// <summary>
        /// Gap in canvas units kept between the scaled element and the right edge.
        /// </summary>
        private const int PaddingFromRight = 12;

        public RectTransform TopBar;

        public RectTransform TournamentBar;

        public RectTransform Jackpot;

        protected void Start()
        {
            this.ApplyScale();
            this.AlignTournamentBar();
        }

        public void ApplyScale()
        {
            RectTransform rectTransform = (RectTransform)this.transform;
            Vector2 SizeOfCanvas = GameManager.Instance.MainCanvas.transform.GetComponent<RectTransform>().sizeDelta;
            // For a portrait canvas the usable height is cut to width squared over height. For
            // example, 1080x1920 gives 1080/1920*1080 = 607.5.
            if (SizeOfCanvas.y > SizeOfCanvas.x)
            {
                float usableHeight = (SizeOfCanvas.x / SizeOfCanvas.y) * SizeOfCanvas.x;
                SizeOfCanvas = new Vector2(SizeOfCanvas.x, usableHeight);
            }

            // This is the element's right (and, below, top) edge measured from the canvas origin,
            // built from its anchor share of the canvas plus the part of its size past the pivot
            // plus its offset.
            float posX = SizeOfCanvas.x * rectTransform.anchorMin.x + rectTransform.sizeDelta.x * (1 - rectTransform.pivot.x) + rectTransform.anchoredPosition.x;
            float posY = (SizeOfCanvas.y * rectTransform.anchorMin.y + rectTransform.sizeDelta.y * (1 - rectTransform.pivot.y) + rectTransform.anchoredPosition.y);

            Vector2 remainingDistanceTopRight = new Vector2(SizeOfCanvas.x - posX - PaddingFromRight,
                                                         SizeOfCanvas.y - posY - this.TopBar.sizeDelta.y);

            float newScale;
            // The smaller gap limits the growth so the element fits on both axes. For example, a
            // gap of 100 on a 200-wide element gives a scale of 1 + 100/200 = 1.5.
            if (remainingDistanceTopRight.x < remainingDistanceTopRight.y)
            {
                newScale = 1f + (remainingDistanceTopRight.x / rectTransform.sizeDelta.x);
            }
            else
            {
                newScale = 1f + (remainingDistanceTopRight.y / rectTransform.sizeDelta.y);
            }

            this.transform.localScale = new Vector3(newScale, newScale, this.transform.localScale.z);
        }

        private void AlignTournamentBar()
        {
            var rectTransform = (RectTransform)this.transform;

            float jackpotHeight, tournamentBarHeight, distance;
            jackpotHeight = this.Jackpot.transform.GetComponent<RectTransform>().sizeDelta.y;
            tournamentBarHeight = this.TournamentBar.transform.GetComponent<RectTransform>().sizeDelta.y;
            // This reduces to half the jackpot height.
            distance = ((jackpotHeight + tournamentBarHeight) / 2) - (tournamentBarHeight / 2);

            var anchoredPosition = this.TournamentBar.anchoredPosition;
            // Half the element's scaled height is added to its anchored y, which reaches its top
            // edge when the pivot is centred, and then half the jackpot height is taken off.
            anchoredPosition.y = rectTransform.anchoredPosition.y + rectTransform.sizeDelta.y * 0.5f * this.transform.localScale.y - distance;

            this.TournamentBar.anchoredPosition = anchoredPosition;
        }
    }
}
